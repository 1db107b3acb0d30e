using Avalonia;

namespace Markdowser.Utilities;

/// <summary>
/// IsVisible for a grid column: a hidden column is collapsed and gives its width back to the others.
/// </summary>
public class ColumnDefinition
{
    public static readonly AttachedProperty<bool> IsVisibleProperty =
        AvaloniaProperty.RegisterAttached<ColumnDefinition, Avalonia.Controls.ColumnDefinition, bool>("IsVisible", true);

    static ColumnDefinition()
    {
        IsVisibleProperty.Changed.AddClassHandler<Avalonia.Controls.ColumnDefinition>((column, _) =>
            column.MaxWidth = GetIsVisible(column) ? double.PositiveInfinity : 0);
    }

    public static bool GetIsVisible(Avalonia.Controls.ColumnDefinition column) => column.GetValue(IsVisibleProperty);

    public static void SetIsVisible(Avalonia.Controls.ColumnDefinition column, bool value) => column.SetValue(IsVisibleProperty, value);
}
