/*
 * Comparisons for UnitVector3: an angle between two directions measured around an up axis, and an
 * equality test done component by component.
 */
using System;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendUnitVector3
    {

        /// <summary>
        /// AngleTo gives the unoriented angle, and the side of the up vector that the cross product
        /// falls on decides between 180 minus it and 180 plus it, so two perpendicular directions
        /// give 90 one way round and 270 the other.
        /// </summary>
        public static Angle GetOrientedAngle(this UnitVector3 upVector, UnitVector3 firstDirection, UnitVector3 secondDirection)
        {
            Angle angle = firstDirection.AngleTo(secondDirection);
            var cross = firstDirection.UnitCross(secondDirection);

            if (IsCounterClockwise(cross, upVector))
            {
                angle = Angle.HalfCircle - angle;
            }
            else
            {
                angle = Angle.HalfCircle + angle;
            }

            return angle;
        }
        
        /// <summary>
        /// Only a strictly positive dot product counts, so a cross product perpendicular to up
        /// falls through to the 180-plus branch.
        /// </summary>
        private static bool IsCounterClockwise(UnitVector3 v1, UnitVector3 v2)
        {
            var dotProduct = (v1.X * v2.X) + (v1.Y * v2.Y) + (v1.Z * v2.Z);
            return 0 < dotProduct;
        }

        public static bool IsEqualTo(this UnitVector3 firstVector3, UnitVector3 secondVector3)
        {
            // Each component must differ by less than 0.01.
            if (Math.Abs(firstVector3.X - secondVector3.X) < .01 && Math.Abs(firstVector3.Y - secondVector3.Y) < .01 && Math.Abs(firstVector3.Z - secondVector3.Z) < .01)
            {
                return true;
            }
            return false;
        }
    }
}
