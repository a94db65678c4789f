/*
 * Holds the settings for laying out battens: the batten profile, offsets at the start and end, a
 * list of spacings, a spacing option, a target spacing and the insulation to use. GetDefault
 * returns a new instance with the same preset values on every call, building each nested default
 * through its own GetDefault.
 */
using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.Creators.InsulationCreators.Models;
using Profiles = TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators.Profiles;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators.Models
{
    public class OutsideProfile
    {
        public Profiles.BattenQ BattenQ { get; set; }
        public double StartOffset { get; set; }
        public double EndOffset { get; set; }
        public List<double> Distances { get; set; }
        public Enums.DistanceOption DistanceOption { get; set; }
        public double TargetDistance { get; set; }
        public Insulation Insulation { get; set; }

        public static OutsideProfile GetDefault()
        {
            // DistanceOption is not set here, so it keeps its enum's default (zero) value.
            // Distances starts as seven 600 entries, matching TargetDistance.
            OutsideProfile outsideProfile = new OutsideProfile
            {
                BattenQ = Profiles.BattenQ.GetDefault(),
                StartOffset = 200,
                EndOffset = 200,
                Distances = new List<double>() { 600, 600, 600, 600, 600, 600, 600  },
                TargetDistance = 600,
                Insulation = Insulation.GetDefaultForProfile(),
            };
            return outsideProfile;
        }
    }
}
