/*
 * Distance modes: by stanchions, by distances, by distance with rest, or by target distance.
 * ByDistanceWithRest shares its label with DistanceBoardOption, but its value is 2 here and 1
 * there.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.Enums
{
    public enum DistanceOption
    {
        [Description(nameof(Language.albl_by_stanchions))]
        ByStanchions,
        [Description(nameof(Language.albl_by_distances))]
        ByDistances,
        [Description(nameof(Language.albl_by_distance_with_rest))]
        ByDistanceWithRest,
        [Description(nameof(Language.albl_by_target_distance))]
        ByTargetDistance
    }
}
