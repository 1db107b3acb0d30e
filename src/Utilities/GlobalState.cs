/*
 * Holds app-wide static state: an event for theme changes that any code can raise, the tab state
 * the editor is using, and one shared logger. The logger sends debug entries to the debug output
 * and info, warn, error and fatal entries to the file at Configuration.LogFilePath.
 */
using System;

namespace Markdowser.Utilities;

internal static class GlobalState
{
    #region App
    /// <summary>
    /// Occurs when the app theme changes.
    /// </summary>
    public static event EventHandler? ThemeChanged;

    /// <summary>
    /// Raises ThemeChanged with a null sender and empty arguments, so handlers cannot tell which
    /// caller triggered it; with no handlers attached, nothing happens.
    /// </summary>
    public static void InvokeThemeChanged()
    {
        ThemeChanged?.Invoke(null, EventArgs.Empty);
    }
    #endregion

    #region Editor
    /// <summary>
    /// Starts as a new TabState, and only code in this assembly can replace it.
    /// </summary>
    public static Models.TabState CurrentTabState { get; internal set; } = new();
    #endregion

    #region Logger
    /// <summary>
    /// Both formats are the same: date-time, severity, then file path, member name and line number
    /// joined by colons, with the message on the next line.
    /// </summary>
    public static CuteUtils.Logging.Logger Logger { get; } = new()
    {
        Config = new()
        {
            DebugConfig = new()
            {
                LogTarget = CuteUtils.Logging.LogTarget.Debug
            },
            InfoConfig = new()
            {
                LogTarget = CuteUtils.Logging.LogTarget.File,
                FilePath = Configuration.LogFilePath
            },
            WarnConfig = new()
            {
                LogTarget = CuteUtils.Logging.LogTarget.File,
                FilePath = Configuration.LogFilePath
            },
            ErrorConfig = new()
            {
                LogTarget = CuteUtils.Logging.LogTarget.File,
                FilePath = Configuration.LogFilePath
            },
            FatalConfig = new()
            {
                LogTarget = CuteUtils.Logging.LogTarget.File,
                FilePath = Configuration.LogFilePath
            },
            FormatConfig = new()
            {
                DebugConsoleFormat = new CuteUtils.Logging.LogFormatBuilder()
                    .DateTime("", 0)
                    .Text(" ")
                    .LogSeverity("", -6)
                    .FilePath("", 0)
                    .Text(":")
                    .MemberName("", 0)
                    .Text(":")
                    .LineNumber("", 0)
                    .Text(Environment.NewLine)
                    .Message("", 0),
                FileFormat = new CuteUtils.Logging.LogFormatBuilder()
                    .DateTime("", 0)
                    .Text(" ")
                    .LogSeverity("", -6)
                    .FilePath("", 0)
                    .Text(":")
                    .MemberName("", 0)
                    .Text(":")
                    .LineNumber("", 0)
                    .Text(Environment.NewLine)
                    .Message("", 0)
            }
        }
    };
    #endregion
}
