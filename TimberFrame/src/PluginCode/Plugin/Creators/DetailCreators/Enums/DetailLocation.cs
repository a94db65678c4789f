/*
 * Detail placement on an opening side, on a frame side, or free. Opening members use Right and
 * Left, while frame members use End and Start. Both pairs nevertheless point to right and left
 * labels.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Enums
{
    public enum DetailLocation
    {
        [Description(nameof(Language.albl_opening_bottom_q))]
        OpeningBottom,
        [Description(nameof(Language.albl_opening_right_q))]
        OpeningRight,
        [Description(nameof(Language.albl_opening_top_q))]
        OpeningTop,
        [Description(nameof(Language.albl_opening_left_q))]
        OpeningLeft,
        /// <summary>
        /// The frame members start at 4 here. Converting a DetailLineLocation by its integer value
        /// would therefore pick the wrong member: FrameTop is 2 there and 6 here, so map by name.
        /// </summary>
        [Description(nameof(Language.albl_frame_bottom_q))]
        FrameBottom,
        [Description(nameof(Language.albl_frame_right_q))]
        FrameEnd,
        [Description(nameof(Language.albl_frame_top_q))]
        FrameTop,
        [Description(nameof(Language.albl_frame_left_q))]
        FrameStart,
        [Description(nameof(Language.albl_free))]
        Free
    }
}
