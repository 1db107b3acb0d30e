/*
 * Code-behind for a user control whose layout comes from its XAML.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Markdowser.Views;

public class RawHtmlView : UserControl
{
    public RawHtmlView()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Passing false leaves the control without its XAML content.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
