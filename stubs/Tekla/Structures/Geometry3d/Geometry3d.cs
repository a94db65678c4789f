// Stand-in for Tekla.Structures.Geometry3d (the model geometry of the Tekla Structures host): see README.
// Points, vectors, coordinate systems and matrices with real math, and the conversions to and from
// Tekla.Common.Geometry that the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;

namespace Tekla.Structures.Geometry3d
{
    public class Point
    {
        public Point()
        {
        }

        public Point(double x, double y, double z = 0)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point(Point point) : this(point.X, point.Y, point.Z)
        {
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public static Point operator +(Point a, Point b) => new Point(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Vector operator -(Point a, Point b) => new Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public override bool Equals(object obj) => obj is Point p && p.X == X && p.Y == Y && p.Z == Z;

        public override int GetHashCode() => (X, Y, Z).GetHashCode();

        public override string ToString() => this.ToVector3().ToString();
    }

    public class Vector : Point
    {
        public Vector(double x, double y, double z) : base(x, y, z)
        {
        }

        public Vector(Point point) : base(point)
        {
        }

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);

        /// <summary>Scales this vector to length one; returns the old length.</summary>
        public double Normalize()
        {
            var length = GetLength();
            if (length > 0)
            {
                X /= length;
                Y /= length;
                Z /= length;
            }

            return length;
        }

        /// <summary>Sets the length to <paramref name="length"/>; returns the new length.</summary>
        public double Normalize(double length)
        {
            Normalize();
            X *= length;
            Y *= length;
            Z *= length;
            return GetLength();
        }

        /// <summary>A copy of length one.</summary>
        public Vector GetNormal()
        {
            var copy = new Vector(this);
            copy.Normalize();
            return copy;
        }

        public Vector Cross(Vector other) =>
            new Vector(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);

        public static Vector operator *(Vector v, double d) => new Vector(v.X * d, v.Y * d, v.Z * d);

        public static Vector operator *(double d, Vector v) => v * d;

        public static Vector operator -(Vector v) => new Vector(-v.X, -v.Y, -v.Z);
    }

    public class CoordinateSystem
    {
        public CoordinateSystem() : this(new Point(), new Vector(1, 0, 0), new Vector(0, 1, 0))
        {
        }

        public CoordinateSystem(Point origin, Vector axisX, Vector axisY)
        {
            Origin = origin;
            AxisX = axisX;
            AxisY = axisY;
        }

        public Point Origin { get; set; }

        public Vector AxisX { get; set; }

        public Vector AxisY { get; set; }
    }

    public class LineSegment
    {
        public LineSegment(Point point1, Point point2)
        {
            Point1 = point1;
            Point2 = point2;
        }

        public Point Point1 { get; set; }

        public Point Point2 { get; set; }
    }

    /// <summary>A 4x3 matrix: rotation rows 0-2 and translation row 3 (points are row vectors).</summary>
    public class Matrix
    {
        private readonly double[,] _m = new double[4, 3];

        public double this[int row, int column]
        {
            get => _m[row, column];
            set => _m[row, column] = value;
        }

        public Point Transform(Point p) => new Point(
            p.X * _m[0, 0] + p.Y * _m[1, 0] + p.Z * _m[2, 0] + _m[3, 0],
            p.X * _m[0, 1] + p.Y * _m[1, 1] + p.Z * _m[2, 1] + _m[3, 1],
            p.X * _m[0, 2] + p.Y * _m[1, 2] + p.Z * _m[2, 2] + _m[3, 2]);
    }

    public static class MatrixFactory
    {
        /// <summary>Takes global coordinates into the local coordinates of <paramref name="cs"/>.</summary>
        public static Matrix ToCoordinateSystem(CoordinateSystem cs)
        {
            var m = new Matrix();
            var axes = Axes(cs);
            for (var j = 0; j < 3; j++)
            {
                m[0, j] = axes[j].X;
                m[1, j] = axes[j].Y;
                m[2, j] = axes[j].Z;
                m[3, j] = -(axes[j].X * cs.Origin.X + axes[j].Y * cs.Origin.Y + axes[j].Z * cs.Origin.Z);
            }

            return m;
        }

        /// <summary>Takes local coordinates of <paramref name="cs"/> into global coordinates.</summary>
        public static Matrix FromCoordinateSystem(CoordinateSystem cs)
        {
            var m = new Matrix();
            var axes = Axes(cs);
            for (var i = 0; i < 3; i++)
            {
                m[i, 0] = axes[i].X;
                m[i, 1] = axes[i].Y;
                m[i, 2] = axes[i].Z;
            }

            m[3, 0] = cs.Origin.X;
            m[3, 1] = cs.Origin.Y;
            m[3, 2] = cs.Origin.Z;
            return m;
        }

        /// <summary>The unit axes X, Y, Z of the right-handed system that <paramref name="cs"/> spans.</summary>
        private static UnitVector3[] Axes(CoordinateSystem cs)
        {
            var system = cs.ToCoordinateSystem3();
            return new[] { system.UnitX, system.UnitY, system.UnitZ };
        }
    }

    /// <summary>An axis-aligned box.</summary>
    public class AABB
    {
        public AABB(Point minPoint, Point maxPoint)
        {
            MinPoint = new Point(Math.Min(minPoint.X, maxPoint.X), Math.Min(minPoint.Y, maxPoint.Y), Math.Min(minPoint.Z, maxPoint.Z));
            MaxPoint = new Point(Math.Max(minPoint.X, maxPoint.X), Math.Max(minPoint.Y, maxPoint.Y), Math.Max(minPoint.Z, maxPoint.Z));
        }

        public Point MinPoint { get; set; }

        public Point MaxPoint { get; set; }

        /// <summary>Whether the boxes overlap or touch.</summary>
        public bool Collide(AABB other) =>
            MinPoint.X <= other.MaxPoint.X && other.MinPoint.X <= MaxPoint.X &&
            MinPoint.Y <= other.MaxPoint.Y && other.MinPoint.Y <= MaxPoint.Y &&
            MinPoint.Z <= other.MaxPoint.Z && other.MinPoint.Z <= MaxPoint.Z;
    }

    /// <summary>Conversions between the model geometry and Tekla.Common.Geometry.</summary>
    public static class VectorConversions
    {
        public static Point ToPoint(this Vector3 v) => new Point(v.X, v.Y, v.Z);

        public static Vector3 ToVector3(this Point p) => new Vector3(p.X, p.Y, p.Z);

        public static Vector ToVector(this UnitVector3 u) => new Vector(u.X, u.Y, u.Z);

        public static UnitVector3 ToUnitVector3(this Vector v) => new UnitVector3(v.X, v.Y, v.Z);

        public static List<Vector3> ToVector3List(this IEnumerable<Point> points) => points.Select(ToVector3).ToList();

        public static List<Vector3> ToVector3List(this ArrayList points) => points.Cast<Point>().ToVector3List();

        public static ArrayList ToPointArrayList(this IEnumerable<Vector3> points) => new ArrayList(points.Select(ToPoint).ToList());

        public static List<Point> ToPointList(this IEnumerable<Vector3> points) => points.Select(ToPoint).ToList();

        public static LineSegment ToLineSegment(this Segment3 segment) => new LineSegment(segment.NegativeEnd.ToPoint(), segment.PositiveEnd.ToPoint());
    }

    public static class CoordinateSystemConversions
    {
        public static CoordinateSystem3 ToCoordinateSystem3(this CoordinateSystem cs) =>
            new CoordinateSystem3(cs.Origin.ToVector3(), cs.AxisX.ToUnitVector3(), cs.AxisY.ToUnitVector3());

        public static CoordinateSystem ToCoordinateSystem(this CoordinateSystem3 cs) =>
            new CoordinateSystem(cs.Origin.ToPoint(), cs.UnitX.ToVector(), cs.UnitY.ToVector());
    }
}
