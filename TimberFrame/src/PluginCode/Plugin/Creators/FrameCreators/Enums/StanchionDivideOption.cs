/*
 * Ways to divide stanchions: by a distance, by plates, or by a list of manual distances.
 * ByDistance is the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums
{
    public enum StanchionDivideOption
    {
        [Description(nameof(Language.albl_by_distance))]
        ByDistance,
        [Description(nameof(Language.albl_by_plates))]
        ByPlates,
        [Description(nameof(Language.albl_by_manual_distances))]
        ByManualDistances
    }
}
