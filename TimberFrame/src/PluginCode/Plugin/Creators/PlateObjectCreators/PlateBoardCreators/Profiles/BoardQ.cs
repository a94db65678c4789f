/*
 * Extends the frame beam profile with only a factory for the default board: an 18 by 191 section
 * in the Right plane at Middle depth, with part and assembly numbers of 1.
 */
using TimberFrame.PluginCode.Plugin.Profiles;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateBoardCreators.Profiles
{
    public class BoardQ : FrameBeamQ
    {
        public static BoardQ GetDefault()
        {
            return new BoardQ()
            {
                Width = 18,
                Height = 191,
                Name = "PLANK",
                Profile = "18*191",
                Material = "VUREN_C",
                Class = 2,
                PartNumber = 1,
                PartPrefix = "DL",
                AssemblyNumber = 1,
                AssemblyPrefix = "DLA",
                Plane = Framework.BaseObjects.Parts.Plane.Right,
                Depth = Framework.BaseObjects.Parts.Depth.Middle,
            };
        }
    }
}
