using Markdowser.Utilities;

namespace Markdowser.Commands;

/// <summary>
/// Shows the start page in the current tab, as a step of its history.
/// </summary>
public class HomeCommand : CommandBase
{
	public override void Execute(object? parameter) => _ = GlobalState.CurrentTabState.NavigateAsync(string.Empty);
}
