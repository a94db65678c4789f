/*
 * Holds the settings for one opening's dummy plate: the plate profile to insert, the zone passed
 * when it is inserted, and extra per-edge offsets applied after the contour is reordered.
 */
using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.Creators.OpeningDummyCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Enums;

namespace TimberFrame.PluginCode.Plugin.Creators.OpeningDummyCreators.Models
{
    public class OpeningDummy
    {
        public Zone Zone { get; set; }


        public OpeningDummyQ OpeningDummyQ { get; set; }


        public List<double> Offsets { get; set; }


        public static OpeningDummy GetDefault()
        {
            // Starts with no extra offsets, so only the adjustment frame widths shape the dummy.
            return new OpeningDummy
            {
                Zone = Zone.Zero,
                OpeningDummyQ = OpeningDummyQ.GetDefault(),
                Offsets = new List<double>()
            };
        }
    }
}
