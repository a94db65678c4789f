/*
 * Plate split based on flags or on openings; FlagBased is the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums
{
    public enum PlateSplitType
    {
        [Description(nameof(Language.albl_flag))]
        FlagBased,
        [Description(nameof(Language.albl_opening))]
        OpeningBased
    }
}
