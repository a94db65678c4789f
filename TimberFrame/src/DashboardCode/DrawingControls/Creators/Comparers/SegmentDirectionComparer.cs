/*
 * Equality comparers for Segment3. The first treats segments with equivalent directions, within
 * graphics tolerance, as equal; the second treats segments whose origins lie less than 0.01 apart
 * as equal.
 */
using System.Collections.Generic;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;

namespace TimberFrame.DashboardCode.DrawingControls.Creators.Comparers
{
    public class SegmentDirectionComparer : IEqualityComparer<Segment3>
    {
        public bool Equals(Segment3 x, Segment3 y)
        {
            return x.Direction.Equivalent(y.Direction, GeometryTolerance.Graphics);
        }

        /// <summary>
        /// Every segment hashes to 0, so GroupBy and hashed collections fall through to Equals for
        /// each comparison.
        /// </summary>
        public int GetHashCode(Segment3 obj)
        {
            return 0;
        }
    }
    public class SegmentComparer : IEqualityComparer<Segment3>
    {
        public bool Equals(Segment3 x, Segment3 y)
        {
            var a = x.Origin.DistanceTo(y.Origin);
            if (a < 0.01)
            {
                return true;
            }
            return false;
        }

        public int GetHashCode(Segment3 obj)
        {
            return 0;
        }
    }
}
