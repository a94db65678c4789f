/*
 * Supplies the default part settings for the label parts the detail creator inserts on opening
 * profiles: a fixed name, profile, material and class, plus DL and DLA numbering prefixes.
 */
using TimberFrame.PluginCode.Plugin.Profiles;

namespace TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Profiles
{
    public class DetailQ : FrameBeamQ
    {
        public static DetailQ GetDefault()
        {
            return new DetailQ
            {
                Name = "DETAILLABEL",
                Profile = "2*2",
                Material = "Misc_Undefined",
                Class = 2,
                PartNumber = 1,
                PartPrefix = "DL",
                AssemblyNumber = 1,
                AssemblyPrefix = "DLA"
            };
        }
    }
}
