/*
 * Treats two segments as equal when their origins lie within 0.01 of each other and their
 * directions are equivalent; only origin and direction are compared.
 */
using System.Collections.Generic;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper
{
    public class SegmentComparer : IEqualityComparer<Segment3>
    {
        public bool Equals(Segment3 x, Segment3 y)
        {
            double distance = DistanceVector3.DistanceTo(x.Origin, y.Origin);
            bool equal = x.Direction.Equivalent(y.Direction);

            if (distance < 0.01 & equal) return true;

            return false;
        }

        public int GetHashCode(Segment3 obj)
        {
            // A constant hash sends every pair to Equals, so tolerance matches are not split by
            // differing hashes.
            return 0;
        }
    }
}
