using Avalonia;
using Avalonia.Styling;
using Markdowser.Utilities;

namespace Markdowser.Commands;

/// <summary>
/// Switches the application between the light and the dark theme.
/// </summary>
public class ChangeThemeCommand : CommandBase
{
	public override void Execute(object? parameter)
	{
		var app = Application.Current!;
		app.RequestedThemeVariant = app.ActualThemeVariant == ThemeVariant.Dark ? ThemeVariant.Light : ThemeVariant.Dark;
		GlobalState.InvokeThemeChanged();
	}
}
