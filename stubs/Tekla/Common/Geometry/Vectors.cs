// Stand-in for Tekla.Common.Geometry (the geometry library of the Tekla Structures host): see README.
// Vectors, directions and angles with real math; conventions are read from the project's callers.
using System;
using System.Globalization;

namespace Tekla.Common.Geometry
{
    /// <summary>A direction or point in a plane.</summary>
    public struct Vector2
    {
        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}, {1})", X, Y);
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public static Vector3 Zero => new Vector3(0, 0, 0);

        public double Length() => Math.Sqrt(X * X + Y * Y + Z * Z);

        public double Dot(Vector3 other) => X * other.X + Y * other.Y + Z * other.Z;

        public Vector3 Cross(Vector3 other) =>
            new Vector3(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);

        public double DistanceTo(Vector3 other) => (this - other).Length();

        public double DistanceTo(Segment3 segment) => segment.DistanceTo(this);

        public UnitVector3 GetNormal() => new UnitVector3(X, Y, Z);

        public UnitVector3 GetNormalized() => GetNormal();

        /// <summary>False for a vector too short to have a direction (within the model tolerance).</summary>
        public bool TryGetNormalized(out UnitVector3 direction)
        {
            direction = new UnitVector3(X, Y, Z);
            return Length() > GeometryTolerance.Model.Distance;
        }

        public bool ZeroVector() => Length() <= GeometryTolerance.Model.Distance;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Vector3 operator *(Vector3 a, double d) => new Vector3(a.X * d, a.Y * d, a.Z * d);

        public static Vector3 operator *(double d, Vector3 a) => a * d;

        public static Vector3 operator /(Vector3 a, double d) => new Vector3(a.X / d, a.Y / d, a.Z / d);

        public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);

        public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);

        public bool Equals(Vector3 other) => X == other.X && Y == other.Y && Z == other.Z;

        public override bool Equals(object obj) => obj is Vector3 other && Equals(other);

        public override int GetHashCode() => (X, Y, Z).GetHashCode();

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###})", X, Y, Z);
    }

    /// <summary>A direction of length one; a zero vector gives the zero direction.</summary>
    public struct UnitVector3 : IEquatable<UnitVector3>
    {
        public UnitVector3(double x, double y, double z)
        {
            var length = Math.Sqrt(x * x + y * y + z * z);
            if (length > 0)
            {
                x /= length;
                y /= length;
                z /= length;
            }

            X = x;
            Y = y;
            Z = z;
        }

        public UnitVector3(Vector3 vector) : this(vector.X, vector.Y, vector.Z)
        {
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static UnitVector3 UnitX => new UnitVector3(1, 0, 0);

        public static UnitVector3 UnitY => new UnitVector3(0, 1, 0);

        public static UnitVector3 UnitZ => new UnitVector3(0, 0, 1);

        public double Dot(Vector3 other) => ((Vector3)this).Dot(other);

        public Vector3 Cross(Vector3 other) => ((Vector3)this).Cross(other);

        public UnitVector3 UnitCross(Vector3 other) => new UnitVector3(Cross(other));

        /// <summary>The direction across both; false (and the zero direction) when they are parallel.</summary>
        public bool TryGetUnitCross(Vector3 other, out UnitVector3 unitCross)
        {
            var cross = Cross(other);
            unitCross = cross.ZeroVector() ? default : new UnitVector3(cross);
            return !cross.ZeroVector();
        }

        /// <summary>The angle between the directions, from 0 to a half circle.</summary>
        public Angle AngleTo(UnitVector3 other)
        {
            var cos = Math.Max(-1.0, Math.Min(1.0, Dot(other)));
            return Angle.FromRadians(Math.Acos(cos));
        }

        /// <summary>The angle turned counter-clockwise around <paramref name="normal"/>, from 0 to a full circle.</summary>
        public Angle AngleTo(UnitVector3 other, UnitVector3 normal)
        {
            var angle = Math.Atan2(normal.Dot(Cross(other)), Dot(other));
            return Angle.FromRadians(angle < 0 ? angle + 2 * Math.PI : angle);
        }

        public bool Equivalent(UnitVector3 other) => Equivalent(other, GeometryTolerance.Model);

        public bool Equivalent(UnitVector3 other, GeometryTolerance tolerance) =>
            AngleTo(other).Degrees <= tolerance.Angle;

        /// <summary>Equivalent, and with <paramref name="allowOpposite"/> also when pointing the other way.</summary>
        public bool Equivalent(UnitVector3 other, bool allowOpposite) => Equivalent(other, allowOpposite, GeometryTolerance.Model);

        public bool Equivalent(UnitVector3 other, bool allowOpposite, GeometryTolerance tolerance) =>
            allowOpposite ? ParallelTo(other, tolerance) : Equivalent(other, tolerance);

        public bool ParallelTo(UnitVector3 other) => ParallelTo(other, GeometryTolerance.Model);

        public bool ParallelTo(UnitVector3 other, GeometryTolerance tolerance) =>
            Equivalent(other, tolerance) || Equivalent(-other, tolerance);

        public static implicit operator Vector3(UnitVector3 u) => new Vector3(u.X, u.Y, u.Z);

        public static UnitVector3 operator -(UnitVector3 u) => new UnitVector3(-u.X, -u.Y, -u.Z);

        public static Vector3 operator *(UnitVector3 u, double d) => (Vector3)u * d;

        public static Vector3 operator *(double d, UnitVector3 u) => (Vector3)u * d;

        public bool Equals(UnitVector3 other) => X == other.X && Y == other.Y && Z == other.Z;

        public override bool Equals(object obj) => obj is UnitVector3 other && Equals(other);

        public override int GetHashCode() => (X, Y, Z).GetHashCode();
    }

    /// <summary>An angle, kept in radians.</summary>
    public struct Angle
    {
        private Angle(double radians)
        {
            Radians = radians;
        }

        public double Radians { get; }

        public double Degrees => Radians * 180.0 / Math.PI;

        public static Angle Zero => new Angle(0);

        public static Angle Quadrant => new Angle(Math.PI / 2);

        public static Angle HalfCircle => new Angle(Math.PI);

        public static Angle FullCircle => new Angle(2 * Math.PI);

        public static Angle FromRadians(double radians) => new Angle(radians);

        public bool Equivalent(Angle other, GeometryTolerance tolerance) =>
            Math.Abs(Degrees - other.Degrees) <= tolerance.Angle;

        public bool ZeroAngle(GeometryTolerance tolerance) => Equivalent(Zero, tolerance);

        public static Angle operator +(Angle a, Angle b) => new Angle(a.Radians + b.Radians);

        public static Angle operator -(Angle a, Angle b) => new Angle(a.Radians - b.Radians);

        public static bool operator <(Angle a, Angle b) => a.Radians < b.Radians;

        public static bool operator >(Angle a, Angle b) => a.Radians > b.Radians;
    }

    /// <summary>How close two values must be to count as equal: distance in mm, angle in degrees.</summary>
    public class GeometryTolerance
    {
        public GeometryTolerance(double distance, double angle)
        {
            Distance = distance;
            Angle = angle;
        }

        public double Distance { get; }

        public double Angle { get; }

        /// <summary>Tolerance of what is drawn and picked.</summary>
        public static GeometryTolerance Graphics { get; } = new GeometryTolerance(0.1, 0.1);

        /// <summary>Tolerance of the model's own geometry.</summary>
        public static GeometryTolerance Model { get; } = new GeometryTolerance(0.001, 0.001);
    }
}

namespace Tekla.Common.Geometry
{
    /// <summary>A placement: origin and axes.</summary>
    public class AffineTransform3
    {
        public AffineTransform3(UnitVector3 axisX, UnitVector3 axisY, UnitVector3 axisZ) : this(axisX, axisY, axisZ, Vector3.Zero)
        {
        }

        public AffineTransform3(UnitVector3 axisX, UnitVector3 axisY, UnitVector3 axisZ, Vector3 origin)
        {
            AxisX = axisX;
            AxisY = axisY;
            AxisZ = axisZ;
            Origin = origin;
        }

        public UnitVector3 AxisX { get; }

        public UnitVector3 AxisY { get; }

        public UnitVector3 AxisZ { get; }

        public Vector3 Origin { get; }

        public static AffineTransform3 Identity => new AffineTransform3(UnitVector3.UnitX, UnitVector3.UnitY, UnitVector3.UnitZ);

        /// <summary>This placement applied after the other one.</summary>
        public AffineTransform3 Transform(AffineTransform3 other) =>
            new AffineTransform3(Turn(other.AxisX).GetNormal(), Turn(other.AxisY).GetNormal(), Turn(other.AxisZ).GetNormal(), Turn(other.Origin) + Origin);

        private Vector3 Turn(Vector3 v) => v.X * AxisX + v.Y * AxisY + v.Z * AxisZ;
    }

    public static class Transform3Factory
    {
        public static AffineTransform3 CreateTranslate(Vector3 offset) =>
            new AffineTransform3(UnitVector3.UnitX, UnitVector3.UnitY, UnitVector3.UnitZ, offset);
    }
}
