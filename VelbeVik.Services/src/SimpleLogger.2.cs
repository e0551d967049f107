/*
 * Appends timestamped, level-tagged lines to one UTF-8 log file per day under the path manager's
 * log folder. The file name is fixed from the date when the logger is constructed, so an instance
 * keeps writing to the same file after midnight. Each public level method builds a prefix and
 * passes the line to WriteLine, which opens, writes and closes the file under a lock. Write
 * failures are swallowed and do not reach callers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.FileSystem;

public class SimpleLogger
{
    private const string FILE_EXT = ".log";

    private readonly string datetimeFormat;
    private readonly object _lockObject = new object();

    [Flags]
    private enum LogLevel
    {
        TRACE,
        INFO,
        DEBUG,
        WARNING,
        ERROR,
        FATAL
    }

    public string CurrentFileLogPath { get; }

    public SimpleLogger()
    {
        datetimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        var path = Resolver.Resolve<IPathManager>().GetLogPath();
        // Without a log path, CurrentFileLogPath stays null; later writes then fail inside
        // WriteLine and are silently dropped.
        if (string.IsNullOrEmpty(path))
            return;

        // Joined with a backslash, e.g. folder logs gives logs\ followed by the date and .log.
        CurrentFileLogPath = path + "\\" + DateTime.Now.ToString("yyyy-MM-dd") + FILE_EXT;

        var noticeText = CurrentFileLogPath + " is created.";

        // Only a file that does not exist yet gets the creation notice; append false makes
        // WriteLine create it.
        if (!File.Exists(CurrentFileLogPath))
        {
            WriteLine(DateTime.Now.ToString(datetimeFormat) + " " + noticeText, false);
        }
    }

    public void Debug(string text)
    {
        WriteFormattedLog(LogLevel.DEBUG, text);
    }

    public void Error(string text)
    {
        WriteFormattedLog(LogLevel.ERROR, text);
    }

    public void Fatal(string text)
    {
        WriteFormattedLog(LogLevel.FATAL, text);
    }

    public void Info(string text)
    {
        WriteFormattedLog(LogLevel.INFO, text);
    }

    public void Trace(string text)
    {
        WriteFormattedLog(LogLevel.TRACE, text);
    }

    public void Warning(string text)
    {
        WriteFormattedLog(LogLevel.WARNING, text);
    }

    private void WriteLine(string text, bool append = true)
    {
        try
        {
            // The lock orders writes only within this instance; each write reopens the file in
            // append mode.
            lock (_lockObject)
            {
                using (var writer = new StreamWriter(CurrentFileLogPath, append, Encoding.UTF8))
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        writer.WriteLine(text);
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    private void WriteFormattedLog(LogLevel level, string text)
    {
        string pretext;
        switch (level)
        {
            case LogLevel.TRACE:
                // Level tags are padded to ten characters with the trailing spaces, so message
                // text starts in the same column on every line.
                pretext = DateTime.Now.ToString(datetimeFormat) + " [TRACE]   ";
                break;
            case LogLevel.INFO:
                pretext = DateTime.Now.ToString(datetimeFormat) + " [INFO]    ";
                break;
            case LogLevel.DEBUG:
                pretext = DateTime.Now.ToString(datetimeFormat) + " [DEBUG]   ";
                break;
            case LogLevel.WARNING:
                pretext = DateTime.Now.ToString(datetimeFormat) + " [WARNING] ";
                break;
            case LogLevel.ERROR:
                pretext = DateTime.Now.ToString(datetimeFormat) + " [ERROR]   ";
                break;
            case LogLevel.FATAL:
                pretext = DateTime.Now.ToString(datetimeFormat) + " [FATAL]   ";
                break;
            default:
                pretext = "";
                break;
        }
        WriteLine(pretext + text);
    }
}
