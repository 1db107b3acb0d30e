using System;
using Markdowser.Utilities;

namespace Markdowser.Commands;

/// <summary>
/// Loads a clicked link in the current tab; a relative link resolves against the page's address.
/// </summary>
public class HyperlinkCommand : CommandBase
{
	public override void Execute(object? parameter)
	{
		var tab = GlobalState.CurrentTabState;
		GlobalState.Logger.Info($"Link clicked: {parameter}");
		Uri.TryCreate(tab.Address, UriKind.Absolute, out var page);
		if (Uri.TryCreate(page, $"{parameter}", out var link) && Models.TabState.IsWebAddress(link.AbsoluteUri))
		{
			_ = tab.NavigateAsync(link.AbsoluteUri);
		}
		else
		{
			GlobalState.Logger.Warn($"Link not opened: {parameter}");
		}
	}
}
