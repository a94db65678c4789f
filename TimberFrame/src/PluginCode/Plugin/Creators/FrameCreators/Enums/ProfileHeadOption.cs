/*
 * Profile head, either free or predefined; Free is zero, so it is the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums
{
    public enum ProfileHeadOption
    {
        [Description(nameof(Language.albl_profile_free))]
        Free,
        [Description(nameof(Language.albl_predefined))]
        PreDefined
    }
}
