/*
 * Front or back location; Front is zero and so the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums
{
    public enum EdgeQLocation
    {
        [Description(nameof(Language.albl_front))]
        Front,
        [Description(nameof(Language.albl_back))]
        Back
    }
}
