/*
 * Holds an HTML StringBuilder given by the caller and returns that same reference through Html.
 */
using System.Text;

namespace Markdowser.ViewModels;

public class RawHtmlViewModel : ViewModelBase
{
    private readonly StringBuilder _html;
	
	public RawHtmlViewModel(StringBuilder html)
    {
        _html = html;
    }
	
    public StringBuilder Html => _html;
}
