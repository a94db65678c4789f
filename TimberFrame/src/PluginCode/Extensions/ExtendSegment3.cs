/*
 * Computes a segment that runs from a given point to where a resized copy of a segment meets
 * another segment. Only the first point in the intersection list is used. If there is no
 * intersection, or any step throws and is logged, the input segment is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.PluginCode.Extensions
{
    public static class ExtendSegment3
    {
        public static Segment3 GetIntersectedSegment(this Segment3 segment, Vector3 vector, Segment3 segmentForIntersection)
        {
            try
            {
                Segment3 infiniteSegment = segment.ResizeFromBothSides(-5000, -5000);

                List<Vector3> intersections = infiniteSegment.
                    IntersectionPointsWith(new List<Segment3> {segmentForIntersection}, false, GeometryTolerance.Graphics).
                    ToList();

                if (intersections.Any())
                {
                    // The result starts at vector, not at either end of segment. For example,
                    // vector (0,0,0) and an intersection at (1000,0,0) give a segment of length
                    // 1000.
                    return new Segment3(vector, intersections[0]);
                }
            }
            catch (Exception exception)
            {
                exception.LogError("Error in GetIntersectedSegment in ExtendSegment3", exception);
            }

            return segment;
        }
    }
}
