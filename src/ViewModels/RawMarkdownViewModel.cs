/*
 * Exposes Markdown text produced on demand by a delegate supplied at construction.
 */
using System;
using System.Text;

namespace Markdowser.ViewModels;

public class RawMarkdownViewModel : ViewModelBase
{
    private readonly Func<StringBuilder> _markdownProvider;
	
	public RawMarkdownViewModel(Func<StringBuilder> markdownProvider)
    {
        _markdownProvider = markdownProvider;
    }
	
    /// <summary>
    /// The provider runs on every read, so each access can return a different builder.
    /// </summary>
    public StringBuilder Markdown => _markdownProvider();
}
