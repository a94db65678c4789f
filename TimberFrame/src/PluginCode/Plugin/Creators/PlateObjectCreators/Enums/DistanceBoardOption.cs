/*
 * Board distance modes: by a start and a distance, or by distance with rest. ByStartAndDistance is
 * the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.Enums
{
    public enum DistanceBoardOption
    {
        [Description(nameof(Language.albl_by_start_and_distance))]
        ByStartAndDistance,
        [Description(nameof(Language.albl_by_distance_with_rest))]
        ByDistanceWithRest
    }
}
