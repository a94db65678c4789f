/*
 * Anchor spacing modes: by number, exact spacing, target spacing, by number with a fixed start and
 * end, and absolute exact spacing. ByNumber is zero and therefore the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Enums
{
    public enum AnchorSpacingType
    {
        [Description(nameof(Language.albl_anchor_by_number))]
        ByNumber,
        [Description(nameof(Language.albl_anchor_exact_spacing))]
        ExactSpacing,
        [Description(nameof(Language.albl_anchor_target_spacing))]
        TargetSpacing,
        [Description(nameof(Language.albl_anchor_by_number_with_start_end))]
        ByNumberWithFixedStartEnd,
        [Description(nameof(Language.albl_anchor_exact_spacing_absolute))]
        ExactSpacingAbsolute
    }
}
