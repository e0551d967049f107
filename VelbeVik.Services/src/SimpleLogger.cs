/*
 * Appends timestamped, level-tagged lines to a per-day text file in a log folder, which it gets
 * from the IPathManager resolved at construction. Each public level method formats its text
 * through WriteFormattedLog and passes it to WriteLine. WriteLine opens, writes and closes the
 * file under a lock on every call. The constructor fixes the file path once and creates the file
 * with a first line if it does not exist yet. Write failures are swallowed, so logging does not
 * throw to callers.
 */
using System;
using System.IO;
using System.Text;
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.FileSystem;

namespace VelbeVik.Services
{
    public class SimpleLogger : ISimpleLogger
    {
        private const string FileExt = ".log";
        private readonly string _datetimeFormat;
        private readonly object _lockObject = new object();

        public SimpleLogger()
        {
            _datetimeFormat = "yyyy-MM-dd HH:mm:ss.fff";
            var path = Resolver.Resolve<IPathManager>().GetLogPath();
            // With no path, CurrentFileLogPath stays null, so every later StreamWriter
            // construction throws and WriteLine swallows it; nothing is written.
            if (string.IsNullOrEmpty(path))
                return;
            // The date is read once here, so an instance keeps writing to the same day's file
            // however long it lives.
            CurrentFileLogPath = path + @"\" + DateTime.Now.ToString("yyyy-MM-dd") + FileExt;
            var message = CurrentFileLogPath + " is created.";
            // The file is written with append set to false only when it does not yet exist, so the
            // constructor does not overwrite an existing day's log.
            if (!File.Exists(CurrentFileLogPath))
                WriteLine(DateTime.Now.ToString(_datetimeFormat) + " " + message, false);
        }

        public string CurrentFileLogPath { get; }

        /// <summary>
        /// Each level method only forwards its text with a fixed level; no level filtering happens,
        /// so every call is written.
        /// </summary>
        public void Debug(string text)
        {
            WriteFormattedLog(LogLevel.Debug, text);
        }

        public void Error(string text)
        {
            WriteFormattedLog(LogLevel.Error, text);
        }

        public void Fatal(string text)
        {
            WriteFormattedLog(LogLevel.Fatal, text);
        }

        public void Info(string text)
        {
            WriteFormattedLog(LogLevel.Info, text);
        }

        public void Trace(string text)
        {
            WriteFormattedLog(LogLevel.Trace, text);
        }

        public void Warning(string text)
        {
            WriteFormattedLog(LogLevel.Warning, text);
        }

        /// <summary>
        /// The lock belongs to this instance, so it orders writes from threads that share this
        /// logger but not from separate instances using the same file.
        /// </summary>
        private void WriteLine(string text, bool append = true)
        {
            try
            {
                lock (_lockObject)
                {
                    using (var writer = new StreamWriter(CurrentFileLogPath, append, Encoding.UTF8))
                    {
                        // Empty text still opens the file, creating it if it is missing, but adds
                        // no line.
                        if (!string.IsNullOrEmpty(text))
                            writer.WriteLine(text);
                    }
                }
            }
            catch (Exception)
            {
                //NOT WORRY
            }
        }

        /// <summary>
        /// Each label is padded to ten characters so message text starts in the same column for
        /// every level, for example "[INFO]    " and "[WARNING] ".
        /// </summary>
        private void WriteFormattedLog(LogLevel level, string text)
        {
            var levelLabel = "";
            switch (level)
            {
                case LogLevel.Trace:
                    levelLabel = DateTime.Now.ToString(_datetimeFormat) + " [TRACE]   ";
                    break;
                case LogLevel.Info:
                    levelLabel = DateTime.Now.ToString(_datetimeFormat) + " [INFO]    ";
                    break;
                case LogLevel.Debug:
                    levelLabel = DateTime.Now.ToString(_datetimeFormat) + " [DEBUG]   ";
                    break;
                case LogLevel.Warning:
                    levelLabel = DateTime.Now.ToString(_datetimeFormat) + " [WARNING] ";
                    break;
                case LogLevel.Error:
                    levelLabel = DateTime.Now.ToString(_datetimeFormat) + " [ERROR]   ";
                    break;
                case LogLevel.Fatal:
                    levelLabel = DateTime.Now.ToString(_datetimeFormat) + " [FATAL]   ";
                    break;
            }

            WriteLine(levelLabel + text);
        }

        [Flags]
        private enum LogLevel
        {
            Trace,
            Info,
            Debug,
            Warning,
            Error,
            Fatal
        }
    }
}
