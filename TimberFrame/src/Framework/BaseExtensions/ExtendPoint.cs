/*
 * Point helpers that convert Tekla model points to Vector3 for distance and center-point math,
 * plus rounding of each coordinate.
 */
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Vector = Tekla.Common.Geometry.Vector3;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendPoint
    {
        public static double DistanceTo(this Point point, Point otherPoint)
        {
            return point.ToVector3().DistanceTo(otherPoint.ToVector3());

        }

        public static Vector GetCenterPoint(this Point firstVector, Point secondVector)
		{

			var segment = new Segment3(firstVector.ToVector3(), secondVector.ToVector3());

			return segment.Origin;
		}

        public static Point Round(this Point v3, int decimals = 0)
        {
            // Uses ExtendDouble.Round, so midpoints round to even: 2.5 becomes 2 and 3.5 becomes
            // 4.
            return new Point(v3.X.Round(decimals), v3.Y.Round(decimals), v3.Z.Round(decimals));
        }


    }
}
