/*
 * Converts Tekla affine transforms into model coordinate systems and classifies a view plane by
 * how its axes line up with a reference plane. GetView tests fixed axis patterns one after another
 * and returns the first that matches.
 */
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using TimberDimensions.Framework.BaseExtensions.Enums;
using Matrix = Tekla.Structures.Geometry3d.Matrix;

namespace TimberDimensions.Framework.BaseExtensions
{
    public static class ExtendAffineTransform3
    {
        /// <summary>
        /// Only the origin, X axis and Y axis are passed to the coordinate system; plane.AxisZ is
        /// not read.
        /// </summary>
        public static CoordinateSystem GetCoordinateSystem(this AffineTransform3 plane)
        {
            var origin = plane.Origin.ToPoint();
            var axisX = plane.AxisX.ToVector();
            var axisY = plane.AxisY.ToVector();

            return new CoordinateSystem(origin, axisX, axisY);
        }

        /// <summary>
        /// Order matters: the four views that keep X equal to the reference X are tried first, then
        /// the two section cases, which compare only Y and Z and leave the view's X unchecked.
        /// Example: equal X, view Y equal to reference -Z and view Z equal to reference Y gives
        /// TopView.
        /// </summary>
        public static ViewName GetView(this AffineTransform3 viewPlane, AffineTransform3 referencePlane)
        {
            if (viewPlane.AxisX.Equivalent(referencePlane.AxisX)
                && viewPlane.AxisY.Equivalent(referencePlane.AxisY)
                && viewPlane.AxisZ.Equivalent(referencePlane.AxisZ))
            {
                return ViewName.FrontView;
            }

            if (viewPlane.AxisX.Equivalent(referencePlane.AxisX)
                && viewPlane.AxisY.Equivalent(-referencePlane.AxisY)
                && viewPlane.AxisZ.Equivalent(-referencePlane.AxisZ))
            {
                return ViewName.BackView;
            }

            if (viewPlane.AxisX.Equivalent(referencePlane.AxisX)
                && viewPlane.AxisY.Equivalent(-referencePlane.AxisZ)
                && viewPlane.AxisZ.Equivalent(referencePlane.AxisY))
            {
                return ViewName.TopView;
            }

            if (viewPlane.AxisX.Equivalent(referencePlane.AxisX)
                && viewPlane.AxisY.Equivalent(referencePlane.AxisZ)
                && viewPlane.AxisZ.Equivalent(-referencePlane.AxisY))
            {
                return ViewName.BottomView;
            }

            if (viewPlane.AxisY.Equivalent(referencePlane.AxisY)
                && viewPlane.AxisZ.Equivalent(referencePlane.AxisX))
            {
                return ViewName.PositiveSection;
            }

            if (viewPlane.AxisY.Equivalent(referencePlane.AxisY)
                && viewPlane.AxisZ.Equivalent(-referencePlane.AxisX))
            {
                return ViewName.NegativeSection;
            }

            // Reached when no axis pattern above matched.
            return ViewName.NotDefined;
        }
    }
}
