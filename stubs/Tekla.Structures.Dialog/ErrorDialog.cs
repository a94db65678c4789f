// Stand-in for Tekla.Structures.Dialog (the dialog library of the Tekla Structures host): see README.
using System.Collections.Generic;
using System.Diagnostics;

namespace Tekla.Structures.Dialog
{
    /// <summary>An error message for the user: recorded (last first) and written to the trace.</summary>
    public static class ErrorDialog
    {
        public enum Severity
        {
            INFO,
            WARNING,
            ERROR
        }

        public static List<string> Shown { get; } = new List<string>();

        public static void Show(string title, string message, Severity severity)
        {
            Shown.Insert(0, $"{severity}: {title}: {message}");
            Trace.WriteLine(Shown[0]);
        }
    }
}
