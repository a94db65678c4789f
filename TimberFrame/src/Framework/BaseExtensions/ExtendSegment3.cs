/*
 * Segment helpers that project segments onto a face, plane or polygon, reverse and trim them,
 * order them relative to a reference point, and classify a segment against a four-edge boundary.
 * Projection moves each endpoint on its own to its closest point on the plane. The polygon variant
 * then snaps each projected end onto the nearest polygon edge. GetOrderedSegment and GetLocation
 * log any exception and return a fallback, either the input segment or Undefined.
 */
using System;
using System.Collections.Generic;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions.Enums;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendSegment3
    {

        /// <summary>
        /// Only the face's plane is used, so projected ends can lie outside the face's outline.
        /// </summary>
        public static Segment3 GetProjectedSegment(this Segment3 segment3, Face3 outsideFace)
        {
            Vector3 startPoint = outsideFace.Plane.ClosestPointTo(segment3.NegativeEnd);


            Vector3 endPoint = outsideFace.Plane.ClosestPointTo(segment3.PositiveEnd);


            Segment3 newSegment = new Segment3(startPoint, endPoint);

            return newSegment;
        }
        public static Segment3 GetProjectedSegment(this Segment3 segment3, Plane3 plane)
        {
            var startPoint = plane.ClosestPointTo(segment3.NegativeEnd);


            var endPoint = plane.ClosestPointTo(segment3.PositiveEnd);


            var newSegment = new Segment3(startPoint, endPoint);

            return newSegment;
        }

        /// <summary>
        /// Projects both ends onto the polygon's plane, then moves each end to the closest point on
        /// its nearest edge, so the result lies on the polygon boundary rather than inside it.
        /// </summary>
        public static Segment3 GetProjectedSegment(this Segment3 segment3, List<Vector3> points)
        {
            var face = new Face3(points);

            Vector3 startPoint = face.Plane.ClosestPointTo(segment3.NegativeEnd);


            Vector3 endPoint = face.Plane.ClosestPointTo(segment3.PositiveEnd);




            Segment3 newSegment = new Segment3(startPoint, endPoint);

            var newStartPoint =
                new Face3(points).ClosestEdgeTo(newSegment.NegativeEnd).ClosestPointTo(newSegment.NegativeEnd);

            var newEndPoint =
                new Face3(points).ClosestEdgeTo(newSegment.PositiveEnd).ClosestPointTo(newSegment.PositiveEnd);

            return new Segment3(newStartPoint, newEndPoint);
        }


        public static List<Vector3> ToPointList(this Segment3 segment)
        {
            List<Vector3> returnList = new List<Vector3>() { segment.NegativeEnd, segment.PositiveEnd };
            return returnList;
        }

        public static Segment3 Flip(this Segment3 segment)
        {
            return new Segment3(segment.PositiveEnd, segment.NegativeEnd);
        }



        public static Segment3 ResizeFromBothSides(this Segment3 segment, double startOffset, double endOffset = 0)
        {
            // The second length is based on the already shortened segment: for length 100,
            // startOffset 10 and endOffset 5, the first call asks for 95 and the second for 85.
            Segment3 newSeg = segment.ResizeFromStartPoint(segment.Length() - endOffset);
            Segment3 newSeg1 = newSeg.ResizeFromEndPoint(newSeg.Length() - startOffset);
            return newSeg1;
        }

		public static List<Segment3> SortSegments(this List<Segment3> inputSegments,Vector3 referencePoint)
        {
            // Sorts a copy, so the caller's list keeps its order; List.Sort is unstable, so
            // segments at equal distance may swap places.
            var segments = new List<Segment3>(inputSegments);
            segments.Sort((a, b) => a.DistanceTo(referencePoint).CompareTo(b.DistanceTo(referencePoint)));
            return segments;
		}


		public static Segment3 GetOrderedSegment(this Segment3 segment, Vector3 referencePoint)
        {
            try
            {
                var startPointDistance = segment.NegativeEnd.DistanceTo(referencePoint);
                var endPointDistance = segment.PositiveEnd.DistanceTo(referencePoint);

                var startPoint = segment.NegativeEnd;
                var endPoint = segment.PositiveEnd;

                // The comparison is strictly greater, so equal distances keep the original
                // orientation.
                if (startPointDistance > endPointDistance)
                {
                    startPoint = segment.PositiveEnd;
                    endPoint = segment.NegativeEnd;
                }

                return new Segment3(startPoint, endPoint);
            }
            catch (Exception e)
            {
                // On failure the input segment is returned unchanged.
                e.LogError("Error in GetOrderedSegment in ExtendSegment3", e);
            }

            return segment;
        }

        public static SegmentLocation GetLocation(this Segment3 segment, List<Vector3> boundaryPoints)
        {

            try
            {
                // The boundary becomes linked edges that are read by position as bottom, end, top
                // and start; fewer than four edges makes the indexing throw, which is caught, and
                // Undefined is returned.
                var segments = boundaryPoints.ToLinkedSegmentList();


                // All four distances are measured from the segment's Origin, not from its
                // endpoints.
                double bottomDistance = segments[0].DistanceTo(segment.Origin);
                double endDistance = segments[1].DistanceTo(segment.Origin);
                double topDistance = segments[2].DistanceTo(segment.Origin);
                double startDistance = segments[3].DistanceTo(segment.Origin);

                // Position is tested only for segments at 0, 90, 180 or 270 degrees to the bottom
                // edge within graphics tolerance; any other angle is Skew.
                var angle = segments[0].Direction.AngleTo(segment.Direction);
                if (angle.Equivalent(Angle.Zero, GeometryTolerance.Graphics) ||
                    angle.Equivalent(Angle.Quadrant, GeometryTolerance.Graphics) ||
                    angle.Equivalent(Angle.HalfCircle, GeometryTolerance.Graphics) || 
                    angle.Equivalent(Angle.HalfCircle + Angle.Quadrant, GeometryTolerance.Graphics))
                {
                    // Edges are checked in the fixed order bottom, end, top, start against a 2.5
                    // threshold, so a segment within 2.5 of both bottom and end reports Bottom.
                    if (bottomDistance < 2.5)
                    {
                        return SegmentLocation.Bottom;
                    }

                    if (endDistance < 2.5)
                    {
                        return SegmentLocation.End;
                    }

                    if (topDistance < 2.5)
                    {
                        return SegmentLocation.Top;
                    }

                    if (startDistance < 2.5)
                    {
                        return SegmentLocation.Start;
                    }

                }
                else
                {
                    return SegmentLocation.Skew;
                }

            }
            catch (Exception e)
            {
                e.LogError("Error in GetLocation in ExtendSegment3", e);
            }

            // Reached when an axis-aligned segment lies within 2.5 of no edge, or after a logged
            // exception.
            return SegmentLocation.Undefined;

        }

    }
}
