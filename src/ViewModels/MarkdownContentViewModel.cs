/*
 * A content page made of a title and its markdown text.
 */
namespace Markdowser.ViewModels;

public class MarkdownContentViewModel(string title, string markdown) : ContentViewModelBase(title)
{
    public string Markdown { get; } = markdown;
}
