/*
 * Adds plane-based cuts to a part: CreateFitting inserts a Fitting and CreateCutPlane a CutPlane,
 * both from an origin and two direction vectors. CreatePartFitting finds the point's closest
 * position on the nearest skew edge of the plugin's polygon, then fits a stanchion there through
 * CreateFitting. A null part does nothing, and errors are logged, not thrown.
 */
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using System;

namespace TimberFrame.PluginCode.Plugin.Statics
{
    public static class FittingHelper
    {
        public static void CreateFitting(Part? part, Vector3 origin, UnitVector3 directionX, UnitVector3 directionY)
        {
            try
            {
                if (part is null)
                    return;

                // Both axes are scaled to length 10. The Y axis is the reverse of directionY, so
                // the plane's Y points opposite to the caller's vector.
                Vector xVector = directionX.ToVector();
                xVector.Normalize(10);

                Vector yVector = (-directionY).ToVector();
                yVector.Normalize(10);

                Plane plane = new()
                {
                    Origin = origin.ToPoint(),
                    AxisX = xVector,
                    AxisY = yVector
                };
                Fitting myFitting = new Fitting
                {
                    Father = part,
                    Plane = plane
                };
                myFitting.Insert();
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(ex, "Error in CreateFitting in FittingHelper", ex);
            }
        }

        public static void CreateCutPlane(Part? part, Vector3 origin, UnitVector3 directionX, UnitVector3 directionY)
        {
            try
            {
                if (part is null)
                    return;

                // Same plane construction as CreateFitting, but a CutPlane is inserted instead of
                // a Fitting.
                Vector xVector = directionX.ToVector();
                xVector.Normalize(10);

                Vector yVector = (-directionY).ToVector();
                yVector.Normalize(10);

                Plane plane = new()
                {
                    Origin = origin.ToPoint(),
                    AxisX = xVector,
                    AxisY = yVector
                };
                CutPlane myFitting = new CutPlane
                {
                    Father = part,
                    Plane = plane
                };
                myFitting.Insert();
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(ex, "Error in CreateFitting in FittingHelper", ex);
            }
        }

        public static void CreatePartFitting(PluginSetup.PluginInput input, Part teklaStanchion, Vector3 point)
        {
            try
            {
                // Asks the polygon geometry for the skew segment closest to the point, with 50 as
                // its second argument; with no result, no fitting is made.
                var closestSkewSegmentResult = input.ViewModel.General.PolygonGeometry.GetClosestSkewSegment(point, 50);
                if (closestSkewSegmentResult.HasValue)
                {
                    var closestSkewSegment = closestSkewSegmentResult.Value;
                    // The point is projected onto that segment. The fitting plane then runs along
                    // the segment's direction with the picker's Y axis, which CreateFitting
                    // reverses.
                    var pointClosestToSegment = Tekla.Common.Geometry.DistanceSegment3.ClosestPointTo(closestSkewSegment, point);
                    CreateFitting(teklaStanchion, pointClosestToSegment, closestSkewSegmentResult.Value.Direction, input.PickerInput.AxisY);
                }
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(ex, "Error in CreatePartFitting in FittingHelper", ex);
            }
        }
    }
}
