/*
 * Tube side choices. Double is zero and so the default, while None comes last at 4, so an unset
 * value means Double rather than None.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Enums
{
    public enum ElectraTubeSide
    {
        [Description(nameof(Language.albl_tube_double))]
        Double,
        [Description(nameof(Language.albl_tube_right))]
        Right,
        [Description(nameof(Language.albl_tube_left))]
        Left,
        [Description(nameof(Language.albl_tube_middle))]
        Middle,
        [Description(nameof(Language.albl_none))]
        None
    }
}
