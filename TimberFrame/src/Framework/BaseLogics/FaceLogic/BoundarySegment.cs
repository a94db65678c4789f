/*
 * Holds one edge of a face outline, the direction from the face's centroid out to that edge, and
 * the plane through the edge with that direction as its normal.
 */
using Tekla.Common.Geometry;

namespace TimberFrame.Framework.BaseLogics.FaceLogic
{
    public class BoundarySegment
    {
        public Segment3 Segment { get; set; }
        public UnitVector3 OutsideDirection { get; set; }
        public Plane3 Plane { get; set; }
    }
}
