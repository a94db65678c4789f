/*
 * Defines a batten profile that inherits FrameBeamQ. GetDefault returns a fresh 28 by 45 section
 * with preset name, material, class, part and assembly numbering, and Right/Middle placement.
 */
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Profiles;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators.Profiles
{
    public class BattenQ : FrameBeamQ
    {
        public static BattenQ GetDefault()
        {
            // Width and Height repeat the numbers in the Profile text, so a change to one must be
            // made to both.
            BattenQ battenQ = new BattenQ
            {
                Width = 28,
                Height = 45,
                Name = "PANLAT",
                Profile = "28*45",
                Material = "VUREN_C",
                Class = 2,
                PartNumber = 1,
                PartPrefix = "DL",
                AssemblyNumber = 1,
                AssemblyPrefix = "DLA",
                Plane = Plane.Right,
                Depth = Depth.Middle,
            };
            return battenQ;
        }
    }
}
