/*
 * Headless Avalonia tests of browsing and of the main window. BrowsingTests serve fixed pages from
 * an HttpListener on a free loopback port, keyed by path and query. They drive a fresh
 * MainWindowViewModel through its commands and count requests to check the caching. WindowTests
 * show a real MainWindow and inspect its visual tree. Parallel runs are off because the tests
 * share GlobalState, the application theme and the log file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Notifications;
using Avalonia.Headless.XUnit;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Markdowser.Commands;
using Markdowser.Utilities;
using Markdowser.ViewModels;
using Markdowser.Views;
using Markdowser.Views.Content;
using Xunit;

[assembly: Avalonia.Headless.AvaloniaTestApplication(typeof(Markdowser.App))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Markdowser.Tests;

public class BrowsingTests : IDisposable
{
	private readonly HttpListener _server = new();
	/// <summary>
	/// The type "redirect" makes the handler redirect to the path in the body; other types are sent
	/// as the content type.
	/// </summary>
	private readonly Dictionary<string, (string Type, string Body)> _pages = new()
	{
		["/a"] = ("text/html", "<title>Page A</title><h1>Hello</h1>"),
		["/b"] = ("text/plain", "# Plain"),
		["/old"] = ("redirect", "/a"),
		["/i.png"] = ("image/png", "PNG")
	};
	private readonly MainWindowViewModel _viewModel = new();
	private readonly string _root;
	/// <summary>
	/// Counts every request, images included, to show when a page came from the cache.
	/// </summary>
	private int _requests;

	public BrowsingTests()
	{
		// Port 0 picks a free port; the probe stops so the HttpListener can take it.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		_root = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
		probe.Stop();
		_server.Prefixes.Add(_root);
		_server.Start();
		// Serves requests one at a time until the listener is closed.
		Task.Run(async () =>
		{
			while (true)
			{
				var context = await _server.GetContextAsync();
				_requests++;
				var found = _pages.TryGetValue(context.Request.Url!.PathAndQuery, out var page);
				// An unknown path gives 404 with a default tuple, so the body is empty and the
				// content type null.
				context.Response.StatusCode = found ? 200 : 404;
				context.Response.ContentType = page.Type;
				if (page.Type == "redirect")
				{
					// Sends a 302 with Location; HttpClient follows it, so /old ends at /a.
					context.Response.Redirect(page.Body);
				}
				context.Response.Close(Encoding.UTF8.GetBytes(page.Body ?? ""), false);
			}
		});
	}

	private ContentViewModelBase Page => _viewModel.CurrentTab.NavigationCommand;

	private string Markdown => ((MarkdownContentViewModel)Page).Markdown;

	public void Dispose() => _server.Close();

	/// <summary>
	/// Goes through NavigateCommand, as the address box does.
	/// </summary>
	private Task Open(string path)
	{
		_viewModel.CurrentAddress = _root + path;
		return _viewModel.NavigateCommand.ExecuteAsync(null);
	}

	[AvaloniaFact]
	public async Task AddressLoadsByMediaTypeWhileTheWindowIsBusy()
	{
		var busy = new List<bool>();
		// Records the busy flag on every change, to show that it was true during the load and
		// false at the end.
		_viewModel.PropertyChanged += (_, _) => busy.Add(_viewModel.IsHomePageVisible);
		await Open("old");
		var tab = _viewModel.CurrentTab;
		// The redirect target reaches the address box, the title comes from the HTML, and the raw
		// HTML stays in HtmlContent.
		Assert.Equal(("Page A", _root + "a", "# Hello", _pages["/a"].Body), (Page.Title, _viewModel.CurrentAddress, Markdown, tab.HtmlContent));
		// The server sends a Content-Length, so progress reaches ProgressMax and FrameCompleted
		// turns false.
		Assert.Equal((true, false, tab.ProgressMax, false), (busy.Contains(true), busy[^1], tab.Progress, tab.FrameCompleted));
		await Open("b");
		Assert.Equal(("# Plain", _root + "b"), (Markdown, Page.Title));
		await Open("i.png");
		// PNG is not a text type, so the error page names the unsupported type.
		Assert.Contains("image/png", Markdown);
	}

	[AvaloniaFact]
	public async Task TextThatIsNoAddressIsSearched()
	{
		// The escaped search text, with the space as %20.
		_pages["/s?q=two%20words"] = ("text/plain", "found");
		_viewModel.MarkdownSettings.SearchAddress = _root + "s?q={0}";
		_viewModel.CurrentAddress = "two words";
		await _viewModel.NavigateCommand.ExecuteAsync(null);
		Assert.Equal("found", Markdown);
	}

	[AvaloniaFact]
	public async Task LinksLoadInTheCurrentTabRelativeToThePage()
	{
		await Open("a");
		// The relative "b" resolves against the address of page a.
		new HyperlinkCommand().Execute("b");
		// IsLoading is set before the first await, so the loop cannot see an idle tab before the
		// load starts.
		while (_viewModel.IsHomePageVisible)
		{
			await Task.Delay(10);
		}
		// A mailto link is neither http nor https, so it is logged and the page stays at b.
		new HyperlinkCommand().Execute("mailto:someone@localhost");
		Assert.Equal(("# Plain", _root + "b"), (Markdown, _viewModel.CurrentAddress));
	}

	[AvaloniaFact]
	public async Task ImagesLoadRelativeToThePageAndFailuresGiveNone()
	{
		await Open("a");
		// "i.png" resolves against the address of page a.
		Assert.Equal("PNG", new StreamReader((await new HttpPathResolver().ResolveImageResource("i.png")!)!).ReadToEnd());
		// The server's 404 makes the download throw, and the resolver turns that into null.
		Assert.Null(await new HttpPathResolver().ResolveImageResource("missing.png")!);
	}

	[AvaloniaFact]
	public async Task FailuresGiveAnErrorPageANotificationAndALogLine()
	{
		// The window is shown and its queued jobs run before the load, so the failure's
		// notification card can be found in its visual tree.
		var window = new MainWindow { DataContext = _viewModel };
		window.Show();
		Dispatcher.UIThread.RunJobs();
		await Open("missing");
		Assert.Equal((false, true), (Page.Cacheable, Markdown.Contains("404")));
		// The error is the last line of the log file.
		Assert.EndsWith($"{_root}missing: Response status code does not indicate success: 404 (Not Found).", File.ReadLines(Configuration.LogFilePath).Last());
		Dispatcher.UIThread.RunJobs();
		Assert.Single(window.GetVisualDescendants().OfType<NotificationCard>());
		// With the listener closed, the connection fails and the error page carries that message.
		_server.Close();
		await Open("a");
		Assert.Contains("refused", Markdown);
		// An empty address box still navigates, to the start page.
		_viewModel.CurrentAddress = "";
		await _viewModel.NavigateCommand.ExecuteAsync(null);
		Assert.Equal("Start Page", Page.Title);
	}

	[AvaloniaFact]
	public async Task BackAndForwardFollowTheTabsHistory()
	{
		var tab = _viewModel.CurrentTab;
		Assert.False(tab.CanNavigateBack || tab.CanNavigateForward);
		await Open("a");
		await Open("b");
		await _viewModel.BackCommand.ExecuteAsync(null);
		// Back stays possible because the start page's empty address is still on the back stack,
		// and b now waits ahead.
		Assert.Equal((_root + "a", true, true), (_viewModel.CurrentAddress, tab.CanNavigateBack, tab.CanNavigateForward));
		await _viewModel.ForwardCommand.ExecuteAsync(null);
		// Forward empties the forward stack.
		Assert.Equal((_root + "b", false), (_viewModel.CurrentAddress, tab.CanNavigateForward));
	}

	[AvaloniaFact]
	public async Task ReloadFetchesThePageAgain()
	{
		await Open("b");
		_pages["/b"] = ("text/plain", "changed");
		// Reload skips the cache and shows the changed body.
		await _viewModel.ReloadCommand.ExecuteAsync(null);
		Assert.Equal("changed", Markdown);
	}

	[AvaloniaFact]
	public async Task CacheablePagesShowAgainWithoutARequest()
	{
		await Open("a");
		await Open("b");
		await _viewModel.BackCommand.ExecuteAsync(null);
		await Open("b");
		// Back and the second visit to b come from the cache, so only the first two loads reached
		// the server.
		Assert.Equal((2, "# Plain"), (_requests, Markdown));
		await Open("missing");
		await Open("missing");
		// Error pages are not cached, so each load of a missing page makes a request.
		Assert.Equal(4, _requests);
	}

	[AvaloniaFact]
	public async Task HomeShowsTheStartPageAsAStepOfHistory()
	{
		await Open("a");
		// The start page loads with no await, so the change is visible at once.
		new HomeCommand().Execute(null);
		Assert.Equal(("Start Page", ""), (Page.Title, _viewModel.CurrentAddress));
		// The start page was a step of the history, so Back returns to a.
		await _viewModel.BackCommand.ExecuteAsync(null);
		Assert.Equal(_root + "a", _viewModel.CurrentAddress);
	}

	[AvaloniaFact]
	public async Task TabsKeepTheirOwnPagesAndTheLastStaysOpen()
	{
		var first = _viewModel.CurrentTab;
		await Open("a");
		_viewModel.CreateNewTabCommand.Execute(null);
		// A new tab opens on the start page and becomes current, also in GlobalState.
		Assert.Equal((2, "Start Page", "", _viewModel.CurrentTab), (_viewModel.Tabs.Count, Page.Title, _viewModel.CurrentAddress, GlobalState.CurrentTabState));
		_viewModel.CurrentTab = first;
		Assert.Equal((_root + "a", first), (_viewModel.CurrentAddress, GlobalState.CurrentTabState));
		// Closing the first tab moves to the second; the next close is refused because only one
		// tab is left.
		_viewModel.CloseTabCommand.Execute(null);
		_viewModel.CloseTabCommand.Execute(null);
		Assert.NotSame(first, Assert.Single(_viewModel.Tabs));
	}
}

public class WindowTests
{
	private readonly MainWindowViewModel _viewModel = new();
	private readonly MainWindow _window;

	public WindowTests()
	{
		_window = new MainWindow { DataContext = _viewModel };
		_window.Show();
	}

	[AvaloniaFact]
	public void StartShowsTheStartPageInOneTab()
	{
		var strip = _window.GetVisualDescendants().OfType<TabControl>().First();
		Assert.Equal(("Markdowser", true), (_window.Title, _window.Icon is not null));
		Assert.Equal("Start Page", Assert.Single(strip.GetVisualDescendants().OfType<TextBlock>()).Text);
		Assert.Single(_window.GetVisualDescendants().OfType<MarkdownContentView>());
	}

	[AvaloniaFact]
	public void SplitViewShowsAndHidesTheSideColumnWithTheSettings()
	{
		// The side column is the star-sized third column of a three-column grid; it has no width
		// until the split view opens.
		var side = _window.GetVisualDescendants().OfType<Grid>().Select(grid => grid.ColumnDefinitions).Single(columns => columns.Count == 3 && columns[2].Width.IsStar)[2];
		Assert.Equal(0, side.ActualWidth);
		_viewModel.OpenSplitViewCommand.Execute(null);
		// Lays the window out again, so the new width can be read at once.
		_window.UpdateLayout();
		Assert.True(side.ActualWidth > 0);
		Assert.Single(_window.GetVisualDescendants().OfType<SettingsView>());
	}

	[AvaloniaFact]
	public void ChangeThemeSwitchesTheVariantAndTheIcon()
	{
		var icon = _window.Icon;
		new ChangeThemeCommand().Execute(null);
		// Icon builds a new WindowIcon on each read, so the window's icon after the switch is a
		// different object.
		Assert.Equal((ThemeVariant.Dark, false), (Application.Current!.ActualThemeVariant, icon == _window.Icon));
		new ChangeThemeCommand().Execute(null);
		Assert.Equal(ThemeVariant.Light, Application.Current.ActualThemeVariant);
	}

	[AvaloniaFact]
	public void ToggleWindowStateSwitchesFullScreen()
	{
		_viewModel.ToggleWindowStateCommand.Execute(null);
		Assert.Equal(WindowState.FullScreen, _window.WindowState);
		_viewModel.ToggleWindowStateCommand.Execute(null);
		Assert.Equal(WindowState.Normal, _window.WindowState);
	}

	[AvaloniaFact]
	public void LoggerAppendsInfoToTheLogFileAndDebugElsewhere()
	{
		var marker = Guid.NewGuid().ToString();
		// The regex expects the info header, with the caller's path, member and line filled in by
		// the caller attributes, on the line before the message; the debug entry must not reach
		// the file.
		GlobalState.Logger.Debug("debug " + marker);
		GlobalState.Logger.Info(marker);
		var lines = File.ReadAllLines(Configuration.LogFilePath);
		Assert.Matches(@" INFO  /.*/Tests\.cs:LoggerAppendsInfoToTheLogFileAndDebugElsewhere:\d+$", lines[^2]);
		Assert.Equal(marker, lines[^1]);
		Assert.DoesNotContain("debug " + marker, lines);
	}

	[AvaloniaFact]
	public void RawViewsShowTheirViewModelsText()
	{
		var panel = new StackPanel();
		panel.Children.Add(new ContentControl { Content = new RawHtmlViewModel(new StringBuilder("<b>raw</b>")) });
		panel.Children.Add(new ContentControl { Content = new RawMarkdownViewModel(() => new StringBuilder("**raw**")) });
		new Window { Content = panel }.Show();
		// Each raw view model's text must appear in a selectable text block, in the order of the
		// panel's children.
		Assert.Equal(["<b>raw</b>", "**raw**"], panel.GetVisualDescendants().OfType<SelectableTextBlock>().Select(text => text.Text));
	}
}
