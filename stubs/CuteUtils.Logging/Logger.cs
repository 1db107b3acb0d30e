// Stand-in for CuteUtils.Logging, which NuGet does not serve here, written from Markdowser's calls: it formats
// each entry by its target's builder and writes it to the debugger output or appends it to the file.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace CuteUtils.Logging;

public enum LogTarget
{
	Debug,
	File
}

public class LogConfig
{
	public LogTarget LogTarget { get; init; }

	public string? FilePath { get; init; }
}

public class FormatConfig
{
	public LogFormatBuilder DebugConsoleFormat { get; init; } = new();

	public LogFormatBuilder FileFormat { get; init; } = new();
}

public class LoggerConfig
{
	public LogConfig DebugConfig { get; init; } = new();
	public LogConfig InfoConfig { get; init; } = new();
	public LogConfig WarnConfig { get; init; } = new();
	public LogConfig ErrorConfig { get; init; } = new();
	public LogConfig FatalConfig { get; init; } = new();
	public FormatConfig FormatConfig { get; init; } = new();
}

/// <summary>
/// Builds a string.Format template of the time, severity, file path, member name, line number and message:
/// each part takes a format string and a padding, as {0,padding:format}.
/// </summary>
public class LogFormatBuilder
{
	private readonly StringBuilder _template = new();

	public LogFormatBuilder Text(string text) => Add(text.Replace("{", "{{").Replace("}", "}}"));
	public LogFormatBuilder DateTime(string format, int padding) => Add(0, format, padding);
	public LogFormatBuilder LogSeverity(string format, int padding) => Add(1, format, padding);
	public LogFormatBuilder FilePath(string format, int padding) => Add(2, format, padding);
	public LogFormatBuilder MemberName(string format, int padding) => Add(3, format, padding);
	public LogFormatBuilder LineNumber(string format, int padding) => Add(4, format, padding);
	public LogFormatBuilder Message(string format, int padding) => Add(5, format, padding);

	public string Format(params object[] values) => string.Format(_template.ToString(), values);

	private LogFormatBuilder Add(int index, string format, int padding) => Add($"{{{index},{padding}:{format}}}");

	private LogFormatBuilder Add(string part)
	{
		_template.Append(part);
		return this;
	}
}

public class Logger
{
	public LoggerConfig Config { get; init; } = new();

	public void Debug(string message, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0) =>
		Write(Config.DebugConfig, "DEBUG", message, file, member, line);
	public void Info(string message, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0) =>
		Write(Config.InfoConfig, "INFO", message, file, member, line);
	public void Warn(string message, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0) =>
		Write(Config.WarnConfig, "WARN", message, file, member, line);
	public void Error(string message, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0) =>
		Write(Config.ErrorConfig, "ERROR", message, file, member, line);

	private void Write(LogConfig config, string severity, string message, string file, string member, int line)
	{
		var format = config.LogTarget == LogTarget.File ? Config.FormatConfig.FileFormat : Config.FormatConfig.DebugConsoleFormat;
		var text = format.Format(System.DateTime.Now, severity, file, member, line, message);
		if (config.LogTarget == LogTarget.Debug)
		{
			System.Diagnostics.Debug.WriteLine(text);
			return;
		}
		lock (this)
		{
			File.AppendAllText(config.FilePath!, text + Environment.NewLine);
		}
	}
}
