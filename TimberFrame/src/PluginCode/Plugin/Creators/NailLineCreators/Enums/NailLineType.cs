/*
 * No nail line or a single one; No is zero and the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Enums
{
    public enum NailLineType
    {
        [Description(nameof(Language.albl_nail_line_none))]
        No,
        [Description(nameof(Language.albl_nail_line_single))]
        Single
    }
}
