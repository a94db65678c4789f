/*
 * Standalone comparer with the same rule as SegmentCounter's own: equal when Segment origins lie
 * within 0.01, with a constant hash so every pair reaches Equals.
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper
{
    public class SegmentCounterComparer : IEqualityComparer<SegmentCounter>
    {
        public bool Equals(SegmentCounter x, SegmentCounter y)
        {
            double distance = DistanceVector3.DistanceTo(x.Segment.Origin, y.Segment.Origin);

            if (distance < 0.01) return true;

            return false;
        }

        public int GetHashCode(SegmentCounter obj)
        {
            return 0;
        }
    }
}
