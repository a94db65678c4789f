/*
 * Clips stanchion lines against the offset contour of the polygon geometry. Both methods intersect
 * a segment with the edges of PolygonWithOffsetContour. When the hit count is not the one they
 * need, or an exception is logged, they fall back to a value taken from the input segment.
 */
using System;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.Plugin.Creators.PolygonGeometyCreators.Models;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.PluginCode.Plugin.Creators.StanchionCreators
{
    public static class StanchionHelper
    {
        /// <summary>
        /// Returns the single crossing point; with zero or several crossings it returns the
        /// segment's positive end.
        /// </summary>
        public static Vector3 FindSingleIntersection(Segment3 segment, PolygonGeometry geometry)
        {
            try
            {
                var intersections = segment.IntersectionPointsWith(
                    geometry.PolygonWithOffsetContour.ToLinkedSegmentList(), false,
                    GeometryTolerance.Graphics).ToList();
                if (intersections.Any())
                    if (intersections.Count == 1)
                    {
                        return intersections[0];
                    }
            }
            catch (Exception e)
            {
                e.LogError("Error in FindIntersections in StanchionByPlateWithoutOpeningCreator", e);
            }

            return segment.PositiveEnd;
        }

        public static Segment3 FindIntersections(this Segment3 segment, PolygonGeometry geometry)
        {
            try
            {
                // The segment is resized by -5000 at both ends and projected onto the plane of the
                // offset contour before the intersection test.
                var extendedSegment = segment.ResizeFromBothSides(-5000, -5000);
                extendedSegment = extendedSegment.GetProjectedSegment(new Face3(geometry.PolygonWithOffsetContour));
                var intersections = extendedSegment.IntersectionPointsWith(geometry.PolygonWithOffsetContour.ToLinkedSegmentList(), false,
                    GeometryTolerance.Graphics).ToList();
                // Exactly two crossings give a new segment whose ends are ordered by SortPoints
                // from the first contour point. Any other count returns the input segment
                // unchanged.
                if (intersections.Any())
                    if (intersections.Count == 2)
                    {
                        var sortedList = intersections.SortPoints(geometry.PolygonContour[0]);
                        return new Segment3(sortedList[0], sortedList[1]);
                    }
            }
            catch (Exception e)
            {
                e.LogError("Error in FindIntersections in StanchionByPlateWithoutOpeningCreator", e);
            }

            return segment;
        }
    }
}
