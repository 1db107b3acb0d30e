using System;
using System.IO;

namespace Markdowser.Utilities;

internal static class Configuration
{
    /// <summary>
    /// Markdowser.log in the Markdowser folder of the user's application data; the folder is made when missing.
    /// </summary>
    public static string LogFilePath { get; } = Path.Combine(
        Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Markdowser")).FullName,
        "Markdowser.log");
}
