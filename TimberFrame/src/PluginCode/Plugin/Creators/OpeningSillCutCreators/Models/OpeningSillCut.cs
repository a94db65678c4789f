/*
 * Holds the settings for a housing cut made by an opening and supplies its defaults. The default
 * is a 17 by 51 beam description with material ANTIMATERIAL, and it is switched off until
 * something sets Create to true.
 */
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.Framework.BaseObjects.Parts;

namespace TimberFrame.PluginCode.Plugin.Creators.OpeningSillCutCreators.Models
{
    public class OpeningSillCut
    {
        public FrameBeamQ CutQ { get; set; }

        public static OpeningSillCut GetDefault()
        {
            var sillCut = new OpeningSillCut { CutQ = GetDefaultQ() };
            return sillCut;
        }
        /// <summary>
        /// Each call builds a new default description, so callers that change the result don't
        /// affect later defaults.
        /// </summary>
        public static FrameBeamQ GetDefaultQ()
        {
            var q = new FrameBeamQ
            {
                Create = false,
                Name = "HOUSING",
                Material = "ANTIMATERIAL",
                Width = 17,
                Height = 51,
                Profile = "17*51",
                Depth = Depth.Behind,
                Rotation = Rotation.Top,
                Plane = Plane.Left
            };
            return q;
        }
    }
}
