/*
 * Ending length, long or short, either plain or for a connection. Long is zero and so the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Enums
{
    public enum WallEndingLength
    {
        [Description(nameof(Language.albl_long))]
        Long,
        [Description(nameof(Language.albl_short))]
        Short,
        [Description(nameof(Language.albl_connection_long))]
        ConnectionLong,
        [Description(nameof(Language.albl_connection_short))]
        ConnectionShort
    }
}
