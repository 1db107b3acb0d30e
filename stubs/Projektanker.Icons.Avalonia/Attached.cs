// Stand-in for Projektanker.Icons.Avalonia, which NuGet does not serve here: with no icon font to be had,
// Attached.Icon puts a plain glyph for each icon name the main window uses into the control.
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Metadata;

[assembly: XmlnsDefinition("https://github.com/projektanker/icons.avalonia", "Projektanker.Icons.Avalonia")]

namespace Projektanker.Icons.Avalonia;

public class Attached
{
	public static readonly AttachedProperty<string> IconProperty =
		AvaloniaProperty.RegisterAttached<Attached, ContentControl, string>("Icon");

	private static readonly Dictionary<string, string> Glyphs = new()
	{
		["fa-solid fa-xmark"] = "✕",
		["fa-solid fa-plus"] = "+",
		["fa-solid fa-caret-left"] = "◀",
		["fa-solid fa-caret-right"] = "▶",
		["fa-solid fa-rotate-right"] = "↻",
		["fa-solid fa-house"] = "⌂",
		["fa-solid fa-table-columns"] = "◫"
	};

	static Attached()
	{
		IconProperty.Changed.AddClassHandler<ContentControl>((control, _) =>
			control.Content = Glyphs.GetValueOrDefault(GetIcon(control)));
	}

	public static string GetIcon(ContentControl control) => control.GetValue(IconProperty);

	public static void SetIcon(ContentControl control, string value) => control.SetValue(IconProperty, value);
}
