/*
 * Appends one timestamped, levelled line per call to a log file in the personal folder; Error and
 * Fatal differ only in the level text. A static lock shared by all instances keeps lines from
 * concurrent callers whole.
 */
using System;
using System.IO;

namespace Selvenor.Smartscan.Utilities
{
    /// <summary>
    /// Appends errors to the log file in the app's personal folder, from where Settings exports it.
    /// </summary>
    public class Logger
    {
        private static readonly object Sync = new object();

        public static string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal), ViewModels.SessionViewModel.LogFilename);

        public void Error(string message = null, Exception exception = null) => Write("ERROR", message, exception);

        public void Error(Exception ex) => Write("ERROR", null, ex);

        public void Fatal(string message, Exception exception) => Write("FATAL", message, exception);

        private static void Write(string level, string message, Exception exception)
        {
            // Local time; a null message or exception just leaves an empty gap in the line.
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {message} {exception}{Environment.NewLine}";
            lock (Sync)
            {
                File.AppendAllText(FilePath, line);
            }
        }
    }
}
