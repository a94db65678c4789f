using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Britemex.Logger.BaseLogger
{
    /// <summary>
    /// Appends one line per entry (time, level, source, message and exception) to the log file of
    /// the active plug-in and to the trace.
    /// </summary>
    public static class Logger
    {
        private static readonly object Lock = new object();

        /// <summary>Name of the plug-in or feature that writes; it names the log file.</summary>
        internal static string Name { get; set; } = "Britemex";

        /// <summary>Folder of the log files; BRITEMEX_LOG_DIR overrides the temporary folder.</summary>
        internal static string Folder =>
            Environment.GetEnvironmentVariable("BRITEMEX_LOG_DIR") ?? Path.Combine(Path.GetTempPath(), "Britemex");

        public static string FilePath => Path.Combine(Folder, Name + ".log");

        internal static void Write(string level, object source, string message, Exception exception = null)
        {
            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}\t{3}{4}",
                DateTime.Now, level, source?.GetType().FullName ?? "-", message,
                exception == null ? string.Empty : "\t" + exception.ToString().Replace(Environment.NewLine, " | "));
            Trace.WriteLine(line);
            try
            {
                lock (Lock)
                {
                    Directory.CreateDirectory(Folder);
                    File.AppendAllText(FilePath, line + Environment.NewLine);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // The trace keeps the line when the file cannot be written.
            }
        }
    }
}
