/*
 * Six axis directions: positive X, Y and Z take values 0 to 2, then negative X, Y and Z take 3 to
 * 5. CopyDirection lists the same six one value higher, because it starts with None.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Enums
{
    public enum PlacingDirection
    {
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
