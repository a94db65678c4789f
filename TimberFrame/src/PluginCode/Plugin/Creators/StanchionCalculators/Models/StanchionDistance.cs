/*
 * Pairs a distance along a section with the kind of stanchion placed there, as produced by
 * StanchionCalculator.
 */
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Enums;

namespace TimberFrame.PluginCode.Plugin.Creators.StanchionCalculators.Models
{
    public class StanchionDistance
    {
        public StanchionPosition StanchionPosition { get; set; }
        public double Distance { get; set; }
    }
}
