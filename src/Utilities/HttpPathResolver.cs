/*
 * Implements Markdown.Avalonia's IPathResolver by resolving each image path against the current
 * tab's address and downloading it into memory with the shared HttpClient. Any failure, such as a
 * 404 or a relative path on the start page's empty address, is logged and yields null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Markdown.Avalonia.Utils;
using Markdowser.Models;

namespace Markdowser.Utilities;

/// <summary>
/// Loads a page's images over HTTP; a relative path resolves against the current tab's address.
/// </summary>
public class HttpPathResolver : IPathResolver
{
    /// <summary>
    /// Both setters ignore their values, so paths resolve only against the tab address.
    /// </summary>
    public string? AssetPathRoot { set { } }

    public IEnumerable<string>? CallerAssemblyNames { set { } }

    public async Task<Stream?>? ResolveImageResource(string relativeOrAbsolutePath)
    {
        try
        {
            var uri = new Uri(new Uri(GlobalState.CurrentTabState.Address), relativeOrAbsolutePath);
            GlobalState.Logger.Debug($"Image {uri}");
            return new MemoryStream(await TabState.Client.GetByteArrayAsync(uri));
        }
        catch (Exception e)
        {
            GlobalState.Logger.Warn($"Image {relativeOrAbsolutePath} not loaded: {e.Message}");
            return null;
        }
    }
}
