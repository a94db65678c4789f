// Stand-in for Tekla.Structures.Dialog (the dialog library of the Tekla Structures host): see README.
// Dialog settings and the host's own translations. The settings are read from environment variables
// TEKLA_SETTING_<NAME> (the language defaults to "enu"); the host holds no translations here, so a
// text is returned as it is.
using System;

namespace Tekla.Structures.Dialog
{
    public static class Dialogs
    {
        public static bool SetSettings(string settings) => true;
    }

    public static class Settings
    {
        public static object GetValue(string name) =>
            Environment.GetEnvironmentVariable("TEKLA_SETTING_" + name.ToUpperInvariant()) ?? (name == "language" ? "enu" : null);
    }
}

namespace Tekla.Structures.Dialog.UIControls.LocalizeForm
{
    public static class Localization
    {
        public static string GetText(string text) => text;
    }
}
