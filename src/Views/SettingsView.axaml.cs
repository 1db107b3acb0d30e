/*
 * The settings panel, whose content is loaded from its XAML.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Markdowser.Views;

public class SettingsView : UserControl
{
    public SettingsView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
