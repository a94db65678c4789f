/*
 * Anchor placement. Bottom through Start follow the same order as in SegmentLocation but sit one
 * lower, because SegmentLocation starts with Undefined; for example, Top is 2 here and 3 there.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Enums
{
    public enum AnchorPlacing
    {
        [Description(nameof(Language.albl_bottom))]
        Bottom,
        [Description(nameof(Language.albl_end))]
        End,
        [Description(nameof(Language.albl_top))]
        Top,
        [Description(nameof(Language.albl_start))]
        Start,
        [Description(nameof(Language.albl_free))]
        Free
    }
}
