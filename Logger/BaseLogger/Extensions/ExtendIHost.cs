using System;
using System.IO;
using System.Runtime.CompilerServices;
using Britemex.Logger.Windows.MessageWindows.Models;
using Fusion;

namespace Britemex.Logger.BaseLogger.Extensions
{
    /// <summary>
    /// Logging on any object (the source of the entry) and on Fusion's host.
    /// </summary>
    public static class ExtendIHost
    {
        /// <summary>Sends the entries of this host's features to the log file of <paramref name="name"/>.</summary>
        public static void ActivateLogger(this IHost host, string name)
        {
            Logger.Name = name;
            Logger.Write("INFO", host, $"Logger activated for {name}");
        }

        public static void LogError(this object source, string methodName, Exception exception = null)
            => Logger.Write("ERROR", source, methodName, exception);

        public static void LogWarning(this object source, string message, Exception exception = null)
            => Logger.Write("WARNING", source, message, exception);

        public static void LogInfo(this object source, string message, Exception exception = null)
            => Logger.Write("INFO", source, message, exception);

        /// <summary>
        /// A message meant for the user: its title and text are logged, then shown in a message box.
        /// Where WPF cannot be loaded (Mono) the box is not shown: the log keeps the message and why.
        /// </summary>
        public static void LogMessageWindow(this object source, MessageWindowInput input)
        {
            Logger.Write("MESSAGE", source, $"{input.Title}: {input.Message}");
            try
            {
                ShowMessageBox(input);
            }
            catch (Exception e) when (e is FileNotFoundException || e is FileLoadException || e is TypeLoadException)
            {
                Logger.Write("WARNING", source, "The message box could not be shown", e);
            }
        }

        /// <summary>Kept apart, so that only calling it needs WPF.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowMessageBox(MessageWindowInput input)
            => System.Windows.MessageBox.Show(input.Message, input.Title);
    }
}
