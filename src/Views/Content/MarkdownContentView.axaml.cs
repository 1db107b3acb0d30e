/*
 * Code-behind for a user control whose XAML markup is loaded when it is constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Markdowser.Views.Content;

public class MarkdownContentView : UserControl
{
    public MarkdownContentView()
    {
        // Uses the default argument, so the XAML is loaded here; passing false would skip it.
        InitializeComponent();
    }

    // ReSharper disable once MemberCanBeMadeStatic.Global
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
