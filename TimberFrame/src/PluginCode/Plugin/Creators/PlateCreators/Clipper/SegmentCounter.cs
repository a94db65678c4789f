/*
 * Pairs a segment with an outside segment, a type and a count. Instances compare by origin alone:
 * two are equal when their Segment origins lie within 0.01, whatever their directions, types or
 * counts.
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper
{
    public class SegmentCounter : IEqualityComparer<SegmentCounter>
    {
        public Segment3 Segment { get; set; }
        public Segment3 OutsideSegment { get; set; }
        public SegmentType Type { get; set; }
        public int Counter { get; set; }

        public override string ToString()
        {
            return $"{Type} - {Counter} - {Segment.Origin}";
        }

        public bool Equals(SegmentCounter x, SegmentCounter y)
        {
            double distance = DistanceVector3.DistanceTo(x.Segment.Origin, y.Segment.Origin);

            if (distance < 0.01) return true;

            return false;
        }

        /// <summary>
        /// A constant hash makes hash-based lookups compare every pair through the tolerant Equals.
        /// </summary>
        public int GetHashCode(SegmentCounter obj)
        {
            return 0;
        }
    }
}
