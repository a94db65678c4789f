/*
 * Holds the preset for a fixed electrical tube: a D19 PVC polybeam named E-buis in class 2, with
 * ED part and assembly prefixes, rotated to the top and centred in plane and depth with no depth
 * offset.
 */
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Profiles;
using Tekla.Structures.Catalogs;
using TimberFrame.Framework;

namespace TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles
{
    public class ElectraTubeQ : FramePolyBeamQ
    {
        public static ElectraTubeQ GetDefault()
        {
            return new ElectraTubeQ
            {
                Name = "E-buis",
                Profile = "D19",
                Rotation = Rotation.Top,
                Class = 2,
                Material = "PVC",
                PartPrefix = "ED",
                AssemblyPrefix = "ED",

                Plane = Plane.Middle,
                Depth = Depth.Middle,
                DepthOffset = 0
            };
        }
    }
}
