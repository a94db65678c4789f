/*
 * One corner of the merged outline: its point, whether it was judged an Inside or Outside corner,
 * and the edges arriving at it and leaving it.
 */
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Merger.MergerEnums;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Merger.MergerModels
{
    public class MergerVectorX
    {
        public Vector3 Point { get; set; }
        public MergeCornerType CornerType { get; set; }
        public Segment3 PreviousSegment { get; set; }
        public Segment3 NextSegment { get; set; }
    }
}
