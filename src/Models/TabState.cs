/*
 * Keeps one browser tab's state and loads its pages. NavigateAsync, BackAsync and ForwardAsync
 * move addresses between the two history stacks, and they and ReloadAsync go through ShowAsync,
 * which picks the start page, a cached page or a fresh load. LoadAsync fetches over the shared
 * HttpClient, reports byte progress and turns HTML into markdown and other text into a markdown
 * page. On any exception it raises LoadFailed and returns an error page that is never cached.
 * Address, IsLoading and NavigationCommand are observable, so bound views follow each step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Markdowser.Utilities;
using Markdowser.ViewModels;

namespace Markdowser.Models;

/// <summary>
/// One tab: its page, its address, its back and forward history and its cache of pages by address.
/// The empty address is the start page.
/// </summary>
public partial class TabState : ObservableObject
{
	/// <summary>
	/// Shared by every tab and by HttpPathResolver for images.
	/// </summary>
	internal static readonly HttpClient Client = new();

	/// <summary>
	/// One instance for all tabs; it never enters the cache, because ShowAsync handles the empty
	/// address before the cache lookup.
	/// </summary>
	private static readonly ContentViewModelBase StartPage = new MarkdownContentViewModel("Start Page",
		"# Markdowser\n\nType an address or a search in the box below and press Enter.");

	private readonly Stack<string> _back = new();
	private readonly Stack<string> _forward = new();
	/// <summary>
	/// Keyed by the address after any redirect, as LoadAsync leaves it in Address.
	/// </summary>
	private readonly Dictionary<string, ContentViewModelBase> _cache = new();

	/// <summary>
	/// The page that the tab shows.
	/// </summary>
	[ObservableProperty, NotifyPropertyChangedFor(nameof(HtmlContent))]
	private ContentViewModelBase _navigationCommand = StartPage;

	[ObservableProperty] private string _address = string.Empty;
	[ObservableProperty] private bool _isLoading;
	[ObservableProperty] private double _progress;
	[ObservableProperty] private double _progressMax;

	/// <summary>
	/// True while the length of the page that loads is not known.
	/// </summary>
	[ObservableProperty] private bool _frameCompleted;

	public event EventHandler<string>? LoadFailed;

	public string HtmlContent => NavigationCommand.RawContent;

	/// <summary>
	/// The first navigation pushes the start page's empty address, so Back is possible from then
	/// on.
	/// </summary>
	public bool CanNavigateBack => _back.Count > 0;

	public bool CanNavigateForward => _forward.Count > 0;

	/// <summary>
	/// Only absolute http or https URIs count; "example.com" is not absolute, so the main view
	/// model searches for it.
	/// </summary>
	public static bool IsWebAddress(string text) =>
		Uri.TryCreate(text, UriKind.Absolute, out var uri) && uri.Scheme is "http" or "https";

	public Task NavigateAsync(string address)
	{
		// The page being left is pushed, even the start page, and the forward history is dropped
		// because a new step branches the history.
		_back.Push(Address);
		_forward.Clear();
		return ShowAsync(address, true);
	}

	public Task BackAsync() => StepAsync(_back, _forward);

	public Task ForwardAsync() => StepAsync(_forward, _back);

	/// <summary>
	/// Skips the cache so the page is fetched again, then overwrites its cache entry if it is
	/// cacheable; the stacks stay as they are.
	/// </summary>
	public Task ReloadAsync() => ShowAsync(Address, false);

	private Task StepAsync(Stack<string> from, Stack<string> to)
	{
		// An empty source stack leaves the tab unchanged.
		if (from.Count == 0)
		{
			return Task.CompletedTask;
		}
		// The current address goes onto the opposite stack first, so Back then Forward returns to
		// the same page.
		to.Push(Address);
		return ShowAsync(from.Pop(), true);
	}

	private async Task ShowAsync(string address, bool useCache)
	{
		// These two properties have no generated notification, so they are raised here, after the
		// caller has changed the stacks.
		OnPropertyChanged(nameof(CanNavigateBack));
		OnPropertyChanged(nameof(CanNavigateForward));
		Address = address;
		if (address.Length == 0)
		{
			NavigationCommand = StartPage;
		}
		else if (useCache && _cache.TryGetValue(address, out var cached))
		{
			NavigationCommand = cached;
		}
		else
		{
			IsLoading = true;
			NavigationCommand = await LoadAsync(address);
			if (NavigationCommand.Cacheable)
			{
				// Stored under Address, not address, because LoadAsync may have replaced it with
				// the redirect target.
				_cache[Address] = NavigationCommand;
			}
			IsLoading = false;
		}
	}

	private async Task<ContentViewModelBase> LoadAsync(string address)
	{
		try
		{
			// Until the headers arrive, progress is zero and FrameCompleted marks the length as
			// unknown.
			Progress = ProgressMax = 0;
			FrameCompleted = true;
			// Returns once the headers arrive, so the body can be read in chunks with progress.
			using var response = await Client.GetAsync(address, HttpCompletionOption.ResponseHeadersRead);
			response.EnsureSuccessStatusCode();
			// HttpClient follows redirects, so this is the final address; in the tests /old
			// becomes /a.
			Address = response.RequestMessage!.RequestUri!.AbsoluteUri;
			ProgressMax = response.Content.Headers.ContentLength ?? 0;
			// With no Content-Length, ProgressMax stays 0 and FrameCompleted stays true for the
			// whole read.
			FrameCompleted = ProgressMax == 0;
			await using var stream = await response.Content.ReadAsStreamAsync();
			var bytes = new MemoryStream();
			var buffer = new byte[16384];
			// Progress is set after each 16 KiB chunk, so it ends at the body length, which equals
			// ProgressMax when the length was sent.
			for (int read; (read = await stream.ReadAsync(buffer)) > 0; Progress = bytes.Length)
			{
				bytes.Write(buffer, 0, read);
			}
			// The body is decoded as UTF-8 whatever charset the headers name.
			var text = Encoding.UTF8.GetString(bytes.ToArray());
			var type = response.Content.Headers.ContentType?.MediaType;
			GlobalState.Logger.Info($"Loaded {Address} ({type}, {bytes.Length} bytes)");
			if (type == "text/html")
			{
				// Taken from the raw HTML before conversion; the first title element wins, and a
				// page without one is titled by its address.
				var title = Regex.Match(text, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				var markdown = await Task.Run(() => new ReverseMarkdown.Converter().Convert(text));
				return new MarkdownContentViewModel(title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value.Trim()) : Address, markdown) { RawContent = text };
			}
			// Other text types are shown as markdown unchanged; any other type, or none, throws
			// into the catch and ends as an error page.
			return type?.StartsWith("text/") == true
				? new MarkdownContentViewModel(Address, text) { RawContent = text }
				: throw new NotSupportedException($"Unsupported content type: {type}");
		}
		catch (Exception e)
		{
			GlobalState.Logger.Error($"{address}: {e.Message}");
			LoadFailed?.Invoke(this, e.Message);
			// Not cacheable, so the next visit to the same address requests it again.
			return new MarkdownContentViewModel("Error", $"# Error\n\n{address}\n\n{e.Message}") { Cacheable = false };
		}
	}
}
