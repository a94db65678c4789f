/*
 * Opening kind, window or door; Window is zero and the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums
{
    public enum WindowType
    {
        [Description(nameof(Language.albl_window))]
        Window,
        [Description(nameof(Language.albl_door))]
        Door
    }
}
