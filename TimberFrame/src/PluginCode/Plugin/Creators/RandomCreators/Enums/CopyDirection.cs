/*
 * Copy direction along an axis, or None. None is zero, so an unset direction means None. The six
 * axis members run from 1 to 6 in the same order as PlacingDirection, one above its values.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums
{
    public enum CopyDirection
    {
        [Description(nameof(Language.albl_none))]
        None,
        [Description(nameof(Language.albl_positive_x))]
        PositiveX,
        [Description(nameof(Language.albl_positive_y))]
        PositiveY,
        [Description(nameof(Language.albl_positive_z))]
        PositiveZ,
        [Description(nameof(Language.albl_negative_x))]
        NegativeX,
        [Description(nameof(Language.albl_negative_y))]
        NegativeY,
        [Description(nameof(Language.albl_negative_z))]
        NegativeZ
    }
}
