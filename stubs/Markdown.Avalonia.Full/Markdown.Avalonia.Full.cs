// Stand-in for Markdown.Avalonia.Full, which NuGet does not serve here: the viewer and plug-ins of
// Markdown.Avalonia.Tight under the names and assembly that the markdown content view uses.
using System;

namespace Markdown.Avalonia.Full;

public class MarkdownScrollViewer : global::Markdown.Avalonia.MarkdownScrollViewer
{
	protected override Type StyleKeyOverride => typeof(global::Markdown.Avalonia.MarkdownScrollViewer);
}

public class MdAvPlugins : global::Markdown.Avalonia.MdAvPlugins;
