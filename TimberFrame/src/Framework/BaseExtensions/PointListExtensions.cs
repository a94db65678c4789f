/*
 * Helpers on polygon point lists: reorder the points so the polygon's normal points toward +Z, and
 * build a coordinate system from the first point and its two adjoining edges.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Structures.Geometry3d;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class PointListExtensions
    {
        /// <summary>
        /// Checks if the points are in a counter-clockwise direction, if not, will change the points so they will be.
        /// </summary>
        public static List<Point> ToCounterClockWiseDirection(this List<Point> points)
        {
            var face = new Face3(points.ToVector3List());

            // Only the sign of the normal's Z component decides the order, as seen from above; a
            // vertical polygon, with Z exactly 0, is left as it is.
            var normal = face.Normal.Z;

            if(normal<0)
            {
                // Reversing keeps the first point and appends the rest backwards: A, B, C, D
                // becomes A, D, C, B.
                var list = new List<Tekla.Common.Geometry.Vector3>
                {
                    face.Points.First()
                };

                for (int i = face.Points.Count-1; i >0; i--)
                {
                    list.Add(face.Points[i]);
                }

                // The reordered points are rebuilt from face.Points, and the caller's list object
                // is not modified.
                points = list.ToPointList();
            }

            return points;
        }
        public static CoordinateSystem ToCoordinateSystem(this List<Point> points)
        {
            // X runs along the first edge (point 0 to point 1) and Y along the closing edge (point
            // 0 to the last point), so the axes are perpendicular only at a right-angled corner;
            // with fewer than two points the indexing throws.
            var axisX = new Vector(points[1] - points[0]);
            var axisY = new Vector(points[points.Count - 1] - points[0]);
            var origin = points[0];

            var coordinateSystem = new CoordinateSystem()
            {
                Origin = origin,
                AxisX = axisX,
                AxisY = axisY

            };
            return coordinateSystem;
        }
    }
}
