/*
 * Frame sides for a detail line. Names and labels match the frame members of DetailLocation, but
 * the values differ; for example, FrameBottom is 0 here and 4 there.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Enums
{
    public enum DetailLineLocation
    {
        [Description(nameof(Language.albl_frame_bottom_q))]
        FrameBottom,
        [Description(nameof(Language.albl_frame_right_q))]
        FrameEnd,
        [Description(nameof(Language.albl_frame_top_q))]
        FrameTop,
        [Description(nameof(Language.albl_frame_left_q))]
        FrameStart
    }
}
