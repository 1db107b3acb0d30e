/*
 * Base for content view models, carrying a fixed title, raw content, a cacheable flag and the
 * shared global logger.
 */
using CuteUtils.Logging;
using Markdowser.Utilities;

namespace Markdowser.ViewModels;

public abstract class ContentViewModelBase
{
    protected ContentViewModelBase(string title)
    {
        Title = title;

        // These are defaults for init-only properties, which derived constructors or object
        // initializers can override.
        RawContent = string.Empty;
        Cacheable = true;
    }

    public string Title { get; }

    public string RawContent { get; init; }

    public bool Cacheable { get; init; }

    public Logger Logger => GlobalState.Logger;
}
