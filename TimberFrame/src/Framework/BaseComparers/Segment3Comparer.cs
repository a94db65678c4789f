/*
 * Compares segments by origin and direction only: they are equal when the rounded distance between
 * their origins is below 1 and their directions are parallel within graphics tolerance, whatever
 * their lengths.
 */
using System.Collections.Generic;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.Framework.BaseComparers;

public class Segment3Comparer : IEqualityComparer<Segment3>
{
    public bool Equals(Segment3 x, Segment3 y)
    {
        var length = x.Origin.DistanceTo(y.Origin).Round(0);
        var parallel = x.Direction.ParallelTo(y.Direction, GeometryTolerance.Graphics);
        if (length < 1)
        {
            if (parallel)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Every segment hashes to 0, so Equals alone decides matches.
    /// </summary>
    public int GetHashCode(Segment3 obj)
    {
        return 0;
    }
}
