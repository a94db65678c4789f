/*
 * Inserts control points and control lines into the model to show geometry, converting common
 * geometry types to model points and line segments first.
 */
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ControlObjectExtensions
    {
        public static void MakeControlPoint(this Vector3 vector)
        {
            var point = vector.ToPoint();

            var controlPoint = new ControlPoint(point);

            controlPoint.Insert();
        }

        /// <summary>
        /// A null vector inserts nothing.
        /// </summary>
        public static void MakeControlPoint(this Vector3? vector)
        {
            if (vector.HasValue)
            {
                var point = vector.Value.ToPoint();
                var controlPoint = new ControlPoint(point);
                controlPoint.Insert();
            }
        }

        /// <summary>
        /// When no color is given, the line is yellow.
        /// </summary>
        public static void MakeControlLine(
            this Segment3 segment,
            ControlLine.ControlLineColorEnum color = ControlLine.ControlLineColorEnum.YELLOW)
        {
            var lineSegment3 = segment.ToLineSegment();

            var controlLine = new ControlLine(lineSegment3, false)
            {
                Color = color
            };

            controlLine.Insert();
        }
    }
}
