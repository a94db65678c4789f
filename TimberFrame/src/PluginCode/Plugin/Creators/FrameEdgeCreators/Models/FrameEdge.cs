/*
 * Holds the frame edge settings that FrameEdgeCreator reads, and supplies their defaults.
 */
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Enums;
using TimberFrame.PluginCode.Plugin.Profiles;

namespace TimberFrame.PluginCode.Plugin.Creators.FrameEdgeCreators.Models
{
    public class FrameEdge
    {
        /// <summary>
        /// When false, FrameEdgeCreator.Create builds nothing.
        /// </summary>
        public bool Create { get; set; }
        /// <summary>
        /// Base drop below the offset top line; the edge beams' widths are added to it.
        /// </summary>
        public double Height { get; set; }
        /// <summary>
        /// Width of the cutter profile, and the Height given to edge beams that were not changed by
        /// hand.
        /// </summary>
        public double Width { get; set; }
        public double ProfileWidth { get; set; }
        /// <summary>
        /// Name given to the temporary cutter beam.
        /// </summary>
        public string CutName { get; set; }

        public FrameBeamQ FrameEdgeTopBeamQ { get; set; }
        public FrameBeamQ FrameSecondEdgeTopBeamQ { get; set; }

        /// <summary>
        /// The defaults leave Create off, so nothing is built until it is switched on.
        /// </summary>
        public static FrameEdge GetDefault()
        {
            return new FrameEdge()
            {
                Create = false,
                Height = 200,
                Width = 100,
                ProfileWidth = 38,
                FrameEdgeTopBeamQ = GetDefaultTop(),
                FrameSecondEdgeTopBeamQ = GetDefaultTop(),
                CutName = "LAP",
            };
        }

        /// <summary>
        /// Returns a new instance on each call, so callers may change it freely; FrameEdgeCreator
        /// also uses it as the cutter template.
        /// </summary>
        public static FrameBeamQ GetDefaultTop()
        {
            return new FrameBeamQ()
            {
                Width = 38,
                Height = 80,
                Name = "REGEL",
                Profile = "38*80",
                Material = "VUREN-C",
                Class = 13,
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Framework.BaseObjects.Parts.Plane.Left,
                Rotation = Framework.BaseObjects.Parts.Rotation.Top,
                Depth = Framework.BaseObjects.Parts.Depth.Front,
                NailLineType = NailLineType.No,
            };
        }
    }
}
