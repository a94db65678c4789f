// Stand-in for Tekla.Common.Geometry (the geometry library of the Tekla Structures host): see README.
// Segments, planes, distances and intersections with real math.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tekla.Common.Geometry
{
    /// <summary>A segment from NegativeEnd to PositiveEnd; its Origin is the midpoint.</summary>
    public struct Segment3
    {
        public Segment3(Vector3 negativeEnd, Vector3 positiveEnd)
        {
            NegativeEnd = negativeEnd;
            PositiveEnd = positiveEnd;
        }

        /// <summary>A segment along <paramref name="direction"/> reaching <paramref name="extent"/> to both sides of <paramref name="origin"/>.</summary>
        public Segment3(Vector3 origin, UnitVector3 direction, double extent)
            : this(origin - extent * direction, origin + extent * direction)
        {
        }

        public Vector3 NegativeEnd { get; set; }

        public Vector3 PositiveEnd { get; set; }

        public Vector3 Origin => 0.5 * (NegativeEnd + PositiveEnd);

        public UnitVector3 Direction => new UnitVector3(PositiveEnd - NegativeEnd);

        public double Length() => NegativeEnd.DistanceTo(PositiveEnd);

        /// <summary>Longer by <paramref name="distance"/> at both ends.</summary>
        public Segment3 Extend(double distance) =>
            new Segment3(NegativeEnd - distance * Direction, PositiveEnd + distance * Direction);

        public Segment3 Translate(Vector3 offset) => new Segment3(NegativeEnd + offset, PositiveEnd + offset);

        public Segment3 Translate(UnitVector3 direction, double distance) => Translate(distance * direction);

        /// <summary>The negative end stays; the segment gets <paramref name="length"/>.</summary>
        public Segment3 ResizeFromStartPoint(double length) => new Segment3(NegativeEnd, NegativeEnd + length * Direction);

        /// <summary>The positive end stays; the segment gets <paramref name="length"/>.</summary>
        public Segment3 ResizeFromEndPoint(double length) => new Segment3(PositiveEnd - length * Direction, PositiveEnd);

        /// <summary>The midpoint stays; the segment gets <paramref name="length"/>.</summary>
        public Segment3 ResizeFromOrigin(double length) => new Segment3(Origin, Direction, 0.5 * length);

        public Vector3 ClosestPointTo(Vector3 point)
        {
            var length = Length();
            if (length <= 0)
            {
                return NegativeEnd;
            }

            var t = Math.Max(0, Math.Min(length, Direction.Dot(point - NegativeEnd)));
            return NegativeEnd + t * Direction;
        }

        public double DistanceTo(Vector3 point) => ClosestPointTo(point).DistanceTo(point);

        /// <summary>The shortest distance between the two segments.</summary>
        public double DistanceTo(Segment3 other)
        {
            if (IntersectionWith(other).HasValue)
            {
                return 0;
            }

            return new[]
            {
                DistanceTo(other.NegativeEnd), DistanceTo(other.PositiveEnd),
                other.DistanceTo(NegativeEnd), other.DistanceTo(PositiveEnd)
            }.Min();
        }

        /// <summary>The same ends, in either order.</summary>
        public bool Equivalent(Segment3 other)
        {
            var d = GeometryTolerance.Model.Distance;
            return (NegativeEnd.DistanceTo(other.NegativeEnd) <= d && PositiveEnd.DistanceTo(other.PositiveEnd) <= d)
                   || (NegativeEnd.DistanceTo(other.PositiveEnd) <= d && PositiveEnd.DistanceTo(other.NegativeEnd) <= d);
        }

        public Vector3? IntersectionWith(Segment3 other) => IntersectionWith(other, false, GeometryTolerance.Model);

        /// <summary>
        /// The point where the two meet within the tolerance; with <paramref name="includeOutsideSegmentPoints"/> both
        /// are taken as endless lines. Parallel segments give null.
        /// </summary>
        public Vector3? IntersectionWith(Segment3 other, bool includeOutsideSegmentPoints, GeometryTolerance tolerance)
        {
            var d1 = PositiveEnd - NegativeEnd;
            var d2 = other.PositiveEnd - other.NegativeEnd;
            var r = NegativeEnd - other.NegativeEnd;
            var a = d1.Dot(d1);
            var e = d2.Dot(d2);
            var b = d1.Dot(d2);
            var denominator = a * e - b * b;
            if (a <= 0 || e <= 0 || Math.Abs(denominator) <= 1e-12 * a * e)
            {
                return null;
            }

            var c = d1.Dot(r);
            var f = d2.Dot(r);
            var s = (b * f - c * e) / denominator;
            var t = (a * f - b * c) / denominator;
            var p1 = NegativeEnd + s * d1;
            var p2 = other.NegativeEnd + t * d2;
            if (p1.DistanceTo(p2) > tolerance.Distance)
            {
                return null;
            }

            if (!includeOutsideSegmentPoints)
            {
                var s1 = tolerance.Distance / Math.Sqrt(a);
                var t1 = tolerance.Distance / Math.Sqrt(e);
                if (s < -s1 || s > 1 + s1 || t < -t1 || t > 1 + t1)
                {
                    return null;
                }
            }

            return 0.5 * (p1 + p2);
        }

        /// <summary>The point where the segment passes through the plane, or null.</summary>
        public Vector3? IntersectionWith(Plane3 plane) => IntersectionPlane3.IntersectionWith(plane, this);

        public IEnumerable<Vector3> IntersectionPointsWith(IEnumerable<Segment3> segments) =>
            IntersectionPointsWith(segments, false, GeometryTolerance.Model);

        public IEnumerable<Vector3> IntersectionPointsWith(IEnumerable<Segment3> segments, bool includeOutsideSegmentPoints) =>
            IntersectionPointsWith(segments, includeOutsideSegmentPoints, GeometryTolerance.Model);

        /// <summary>The distinct points where this segment meets any of <paramref name="segments"/>.</summary>
        public IEnumerable<Vector3> IntersectionPointsWith(IEnumerable<Segment3> segments, bool includeOutsideSegmentPoints, GeometryTolerance tolerance)
        {
            var points = new List<Vector3>();
            foreach (var segment in segments)
            {
                var point = IntersectionWith(segment, includeOutsideSegmentPoints, tolerance);
                if (point.HasValue && points.All(p => p.DistanceTo(point.Value) > tolerance.Distance))
                {
                    points.Add(point.Value);
                }
            }

            return points;
        }

        /// <summary>The infinite line the segment lies on.</summary>
        public Line3 AsLine3() => new Line3(NegativeEnd, Direction);
    }

    /// <summary>An infinite line through Origin along Direction.</summary>
    public struct Line3
    {
        public Line3(Vector3 origin, UnitVector3 direction)
        {
            Origin = origin;
            Direction = direction;
        }

        public Vector3 Origin { get; }

        public UnitVector3 Direction { get; }
    }

    /// <summary>A plane through Origin with the unit Normal.</summary>
    public struct Plane3
    {
        public Plane3(UnitVector3 normal, Vector3 origin)
        {
            Normal = normal;
            Origin = origin;
        }

        public UnitVector3 Normal { get; }

        public Vector3 Origin { get; }

        public double SignedDistanceTo(Vector3 point) => Normal.Dot(point - Origin);

        public double DistanceTo(Vector3 point) => Math.Abs(SignedDistanceTo(point));

        public Vector3 ClosestPointTo(Vector3 point) => point - SignedDistanceTo(point) * Normal;

        public Vector3? IntersectionWith(Segment3 segment) => IntersectionPlane3.IntersectionWith(this, segment);
    }

    public static class DistanceVector3
    {
        public static double DistanceTo(Vector3 a, Vector3 b) => a.DistanceTo(b);
    }

    public static class DistanceSegment3
    {
        public static double DistanceTo(Segment3 segment, Vector3 point) => segment.DistanceTo(point);

        public static double DistanceTo(Segment3 a, Segment3 b) => a.DistanceTo(b);

        public static Vector3 ClosestPointTo(Segment3 segment, Vector3 point) => segment.ClosestPointTo(point);
    }

    public static class DistancePlane3
    {
        public static double DistanceTo(Plane3 plane, Vector3 point) => plane.DistanceTo(point);

        public static double SignedDistanceTo(Plane3 plane, Vector3 point) => plane.SignedDistanceTo(point);

        public static Vector3 ClosestPointTo(Plane3 plane, Vector3 point) => plane.ClosestPointTo(point);
    }

    public static class IntersectionPlane3
    {
        /// <summary>The point of the segment (ends included) that lies in the plane; null when it does not reach it or lies in it.</summary>
        public static Vector3? IntersectionWith(Plane3 plane, Segment3 segment)
        {
            var d0 = plane.SignedDistanceTo(segment.NegativeEnd);
            var d1 = plane.SignedDistanceTo(segment.PositiveEnd);
            var tolerance = GeometryTolerance.Model.Distance;
            if (Math.Abs(d0 - d1) <= 1e-12 || (d0 > tolerance && d1 > tolerance) || (d0 < -tolerance && d1 < -tolerance))
            {
                return null;
            }

            var t = d0 / (d0 - d1);
            return segment.NegativeEnd + t * (segment.PositiveEnd - segment.NegativeEnd);
        }
    }

    public static class ParallelUnitVector3
    {
        public static bool ParallelTo(UnitVector3 a, UnitVector3 b) => a.ParallelTo(b);
    }
}
