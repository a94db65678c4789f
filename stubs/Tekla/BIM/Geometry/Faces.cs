// Stand-in for Tekla.BIM.Geometry (the geometry library of the Tekla Structures host): see README.
// Faces, coordinate systems and point-list helpers with real math.
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;

namespace Tekla.BIM.Geometry
{
    /// <summary>A flat polygon (its points in order) with holes (its cuts).</summary>
    public class Face3
    {
        public Face3(IEnumerable<Vector3> points) : this(points, null)
        {
        }

        public Face3(IEnumerable<Vector3> points, IEnumerable<Face3> cuts)
        {
            Points = points.ToList();
            Cuts = cuts?.ToList() ?? new List<Face3>();
        }

        public List<Vector3> Points { get; }

        public List<Face3> Cuts { get; }

        /// <summary>Normal by Newell's method: counter-clockwise points give a normal towards the viewer.</summary>
        public UnitVector3 Normal
        {
            get
            {
                var n = Vector3.Zero;
                for (var i = 0; i < Points.Count; i++)
                {
                    var a = Points[i];
                    var b = Points[(i + 1) % Points.Count];
                    n += new Vector3((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
                }

                return new UnitVector3(n);
            }
        }

        /// <summary>At least three points that span an area.</summary>
        public bool IsValid => Points.Count >= 3 && Area() > GeometryTolerance.Model.Distance;

        public Plane3 Plane => new Plane3(Normal, Points.Count > 0 ? Points[0] : Vector3.Zero);

        public List<Segment3> GetEdgeSegments() => Points.ToLinkedSegmentList(true, true);

        public List<Segment3> GetCutEdgeSegments() => Cuts.SelectMany(cut => cut.GetEdgeSegments()).ToList();

        /// <summary>Area of the outline, holes not subtracted.</summary>
        public double Area()
        {
            var n = Vector3.Zero;
            for (var i = 0; i < Points.Count; i++)
            {
                n += Points[i].Cross(Points[(i + 1) % Points.Count]);
            }

            return 0.5 * Math.Abs(Normal.Dot(n));
        }

        public Face3 Translate(Vector3 offset) =>
            new Face3(Points.Select(p => p + offset), Cuts.Select(cut => cut.Translate(offset)));

        public Vector3 ClosestCornerTo(Vector3 point) => Points.OrderBy(p => p.DistanceTo(point)).First();

        /// <summary>The point of the face nearest to <paramref name="point"/>.</summary>
        public Vector3 ClosestPointTo(Vector3 point)
        {
            var projected = Plane.ClosestPointTo(point);
            if (Contains(projected))
            {
                return projected;
            }

            return GetEdgeSegments().Concat(GetCutEdgeSegments()).Select(e => e.ClosestPointTo(point)).OrderBy(p => p.DistanceTo(point)).First();
        }

        public Segment3 ClosestEdgeTo(Vector3 point) =>
            GetEdgeSegments().OrderBy(edge => edge.DistanceTo(point)).First();

        /// <summary>Distance from the point to the face: to the plane above the face, else to the nearest edge.</summary>
        public double DistanceTo(Vector3 point) => ClosestPointTo(point).DistanceTo(point);

        /// <summary>Whether the direction runs along the face (it is square to the normal).</summary>
        public bool ParallelTo(UnitVector3 direction) => Math.Abs(Normal.Dot(direction)) <= Math.Sin(GeometryTolerance.Model.Angle * Math.PI / 180);

        /// <summary>The point where the segment (or, with <paramref name="asLine"/>, its line) passes through the face.</summary>
        public Vector3? IntersectionWith(Segment3 segment, bool asLine, GeometryTolerance tolerance)
        {
            var plane = Plane;
            var line = asLine ? segment.Extend(1e9) : segment;
            var point = IntersectionPlane3.IntersectionWith(plane, line);
            if (!point.HasValue)
            {
                return null;
            }

            return Contains(point.Value, tolerance.Distance) ? point : null;
        }

        /// <summary>Whether a point of the face's plane lies on the face (holes excluded).</summary>
        public bool Contains(Vector3 point, double tolerance = 0.001)
        {
            if (GetEdgeSegments().Any(edge => edge.DistanceTo(point) <= tolerance))
            {
                return true;
            }

            return InsidePolygon(Points, point) && !Cuts.Any(cut => InsidePolygon(cut.Points, point) && cut.GetEdgeSegments().All(e => e.DistanceTo(point) > tolerance));
        }

        private bool InsidePolygon(IList<Vector3> polygon, Vector3 point)
        {
            var normal = Normal;
            var axisX = polygon.Count > 1 ? new UnitVector3(polygon[1] - polygon[0]) : UnitVector3.UnitX;
            var axisY = normal.UnitCross(axisX);
            Func<Vector3, (double x, double y)> local = p => (axisX.Dot(p - polygon[0]), axisY.Dot(p - polygon[0]));
            var q = local(point);
            var inside = false;
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                var pi = local(polygon[i]);
                var pj = local(polygon[j]);
                if ((pi.y > q.y) != (pj.y > q.y) && q.x < (pj.x - pi.x) * (q.y - pi.y) / (pj.y - pi.y) + pi.x)
                {
                    inside = !inside;
                }
            }

            return inside;
        }
    }

    public static class DistanceFace3
    {
        public static double DistanceTo(Face3 face, Vector3 point) => face.DistanceTo(point);
    }

    /// <summary>A right-handed system: origin and unit axes.</summary>
    public class CoordinateSystem3
    {
        public CoordinateSystem3(Vector3 origin, UnitVector3 unitX, UnitVector3 unitY)
        {
            Origin = origin;
            UnitX = unitX;
            UnitY = new UnitVector3(unitX.UnitCross(unitY).Cross(unitX));
        }

        public Vector3 Origin { get; }

        public UnitVector3 UnitX { get; }

        public UnitVector3 UnitY { get; }

        public UnitVector3 UnitZ => UnitX.UnitCross(UnitY);

        /// <summary>The global system.</summary>
        public static CoordinateSystem3 WorkPlane => new CoordinateSystem3(Vector3.Zero, UnitVector3.UnitX, UnitVector3.UnitY);

        /// <summary>Takes a point given in this system to the same point given in <paramref name="target"/>.</summary>
        public Vector3 Transform(Vector3 point, CoordinateSystem3 target)
        {
            var global = Origin + point.X * UnitX + point.Y * UnitY + point.Z * UnitZ;
            var d = global - target.Origin;
            return new Vector3(target.UnitX.Dot(d), target.UnitY.Dot(d), target.UnitZ.Dot(d));
        }
    }

    public static class Vector3Extensions
    {
        public static Vector3 GetCentroid(this IEnumerable<Vector3> points)
        {
            var list = points.ToList();
            return list.Count == 0 ? Vector3.Zero : list.Aggregate(Vector3.Zero, (sum, p) => sum + p) / list.Count;
        }

        /// <summary>A system at <paramref name="origin"/> whose Z axis is <paramref name="normal"/>.</summary>
        public static CoordinateSystem3 GetLocalCoordinateSystem(this UnitVector3 normal, Vector3 origin)
        {
            var axisX = normal.UnitCross(Math.Abs(normal.Z) < 0.9 ? UnitVector3.UnitZ : UnitVector3.UnitX);
            return new CoordinateSystem3(origin, axisX, normal.UnitCross(axisX));
        }

        /// <summary>The outline moved outward by <paramref name="distance"/> (inward when negative), in its own plane.</summary>
        public static List<Vector3> GetOffsetPoints(this IList<Vector3> points, double distance)
        {
            var face = new Face3(points);
            var normal = face.Normal;
            var edges = face.GetEdgeSegments().Select(e => e.Translate(distance * e.Direction.UnitCross(normal))).ToList();
            var result = new List<Vector3>();
            for (var i = 0; i < edges.Count; i++)
            {
                var previous = edges[(i + edges.Count - 1) % edges.Count];
                result.Add(previous.IntersectionWith(edges[i], true, GeometryTolerance.Graphics) ?? edges[i].NegativeEnd);
            }

            return result;
        }

        /// <summary>Removes each point that repeats an earlier one (within the tolerance); returns how many went.</summary>
        public static int RemoveDuplicates(this IList<Vector3> points, GeometryTolerance tolerance = null)
        {
            var distance = (tolerance ?? GeometryTolerance.Model).Distance;
            var removed = 0;
            for (var i = points.Count - 1; i > 0; i--)
            {
                var point = points[i];
                if (Enumerable.Range(0, i).Any(j => point.DistanceTo(points[j]) <= distance))
                {
                    points.RemoveAt(i);
                    removed++;
                }
            }

            return removed;
        }

        /// <summary>
        /// Segments between consecutive points, and from the last back to the first when
        /// <paramref name="closed"/> and the points enclose an area (points on one line give no
        /// closing segment).
        /// </summary>
        public static List<Segment3> ToLinkedSegmentList(this IEnumerable<Vector3> pointList, bool closed = true, bool skipZeroLength = false)
        {
            var points = pointList as IList<Vector3> ?? pointList.ToList();
            var segments = new List<Segment3>();
            var count = closed && new Face3(points).Area() > GeometryTolerance.Model.Distance ? points.Count : points.Count - 1;
            for (var i = 0; i < count; i++)
            {
                var segment = new Segment3(points[i], points[(i + 1) % points.Count]);
                if (!skipZeroLength || segment.Length() > GeometryTolerance.Model.Distance)
                {
                    segments.Add(segment);
                }
            }

            return segments;
        }

        /// <summary>The plane of the points, when they span one.</summary>
        public static bool TryGetPlane(this IList<Vector3> points, out Plane3 plane)
        {
            plane = default;
            if (points.Count < 3)
            {
                return false;
            }

            var normal = new Face3(points).Normal;
            if (normal.X == 0 && normal.Y == 0 && normal.Z == 0)
            {
                return false;
            }

            plane = new Plane3(normal, points[0]);
            return true;
        }
    }

    public static class AngleExtensions
    {
        public static bool Zero(this Angle angle, GeometryTolerance tolerance) => angle.ZeroAngle(tolerance);
    }

    public static class DoubleExtensions
    {
        public static bool ZeroLength(this double length) => System.Math.Abs(length) <= GeometryTolerance.Model.Distance;
    }

    public static class Segment3Extensions
    {
        public static double Length(Segment3 segment) => segment.Length();

        public static Vector3? IntersectionWith(Segment3 a, Segment3 b, bool asLines) => a.IntersectionWith(b, asLines, GeometryTolerance.Model);
    }
}
