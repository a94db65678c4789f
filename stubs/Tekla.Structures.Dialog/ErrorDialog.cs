// Stand-in for Tekla.Structures.Dialog (the dialog library of the Tekla Structures host): see README.
using System.Diagnostics;

namespace Tekla.Structures.Dialog
{
    /// <summary>An error message for the user: written to the trace.</summary>
    public static class ErrorDialog
    {
        public enum Severity
        {
            ERROR
        }

        public static void Show(string title, string message, Severity severity) =>
            Trace.WriteLine($"{severity}: {title}: {message}");
    }
}
