/*
 * Holds one nail line ready for insertion: its two end points, its own copy of the offsets and
 * profile, and the zone it is inserted into. SingleNailLineCreator undoes the group's offsets on
 * the end points and applies these per-line values instead.
 */
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Enums;

namespace TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Models
{
    public class SingleNailLine
    {
        public System.Guid Guid { get; set; }
        public Vector3 NegativeEnd { get; set; }
        public Vector3 PositiveEnd { get; set; }
        public double HorizontalLineStartOffset { get; set; }
        public double HorizontalLineEndOffset { get; set; }
        public double HorizontalLinePerpendicularOffset { get; set; }
        public double VerticalLineStartOffset { get; set; }
        public double VerticalLineEndOffset { get; set; }
        public double VerticalLinePerpendicularOffset { get; set; }
        public NailLineQ NailLineQ { get; set; }
        public Zone Zone { get; set; }
    }
}
