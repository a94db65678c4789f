/*
 * Bearing choice with NoneBearing as zero, so an unset value means non-bearing.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums
{
    public enum BearingType
    {
        [Description(nameof(Language.albl_none_bearing))]
        NoneBearing,
        [Description(nameof(Language.albl_bearing))]
        Bearing
    }
}
