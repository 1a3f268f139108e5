/*
 * Static helpers that append exception and debug entries to two text files on the user's desktop;
 * each call opens the file, writes a timestamped entry ending in a dashed separator, and closes
 * it.
 */
using System;
using System.IO;

namespace AlriTra.Core;

public static class Logger
{
    /// <summary>
    /// Resolved once at type initialization; the desktop folder belongs to the current user.
    /// </summary>
    static readonly string _desktopPath =  Environment.GetFolderPath (Environment.SpecialFolder.Desktop);
    static readonly string _logFileExceptionPath = Path.Combine (_desktopPath, "ExceptionLog.txt");
    static readonly string _logFileDebugMessagePath = Path.Combine (_desktopPath, "DebugMessageLog.txt");

    public static void LogException(Exception ex, string? location = null)
    {
        // AppendText creates the file when it is missing.
        using (StreamWriter writer = File.AppendText (_logFileExceptionPath)) {
            writer.WriteLine ($"[DateTime: {DateTime.Now}] Client Exception Message: {ex.Message}. Location: {location}");
            // Only the first inner exception's message is written; deeper nesting and the inner
            // stack trace are not.
            if (ex.InnerException != null) {
                writer.WriteLine ("Inner Exception: " + ex.InnerException.Message);
            }

            writer.WriteLine ("Stack Trace: " + ex.StackTrace);
            writer.WriteLine ("-----------------------------------------------------------");
        }
    }

    public static void LogMessage(string message, string? location = null)
    {
        using (StreamWriter writer = File.AppendText (_logFileDebugMessagePath)) {
            writer.WriteLine ($"[DateTime: {DateTime.Now}] Message: {message}.  Location: {location}");
            writer.WriteLine ("-----------------------------------------------------------");
        }
    }
}
