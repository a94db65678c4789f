/*
 * Traces one closed outline through a set of 3D segments. It starts from a given segment and keeps
 * stepping to a segment that touches the last point, until it reaches a segment whose ends are
 * both already in the outline. GetContour drives the walk. At each step it filters the touching
 * candidates, GetNextSegment picks one by its turning angle about the up normal, and GetNextPoint
 * appends the new end and reports when the outline has closed. All point matching uses a fixed
 * 0.01 distance tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Models;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper
{
    public class SingleContourCreator
    {
        private readonly List<SegmentCounter> _contourSegments;
        private readonly Segment3 _startSegment;
        /// <summary>
        /// Axis about which turning angles are measured, so its orientation decides which side
        /// counts as the largest turn.
        /// </summary>
        private readonly UnitVector3 _upNormal;

        public SingleContourCreator(List<SegmentCounter> contourSegments, Segment3 startSegment, UnitVector3 upNormal)
        {
            _contourSegments = contourSegments;
            _startSegment = startSegment;
            _upNormal = upNormal;
        }

        public List<Vector3> GetContour()
        {
            var segments = _contourSegments.Select(s => s.Segment).ToList();

            // Seeding both ends makes PositiveEnd the current point, so the walk heads away from
            // NegativeEnd.
            var contourPoints = new List<Vector3> { _startSegment.NegativeEnd, _startSegment.PositiveEnd };

            var contourCompleted = false;
            while (!contourCompleted)
            {
                var touchingSegments = segments.Where(s => s.DistanceTo(contourPoints.Last()) < 0.01).ToList();

                var possibleSegments = new List<Segment3>();

                foreach (var possibleNextSegment in touchingSegments)
                {
                    var linkedSegments = contourPoints.ToLinkedSegmentList(false);

                    var linkedSegmentDistances = linkedSegments.Select(s => s.Origin.DistanceTo(possibleNextSegment.Origin));

                    // A candidate whose origin matches the origin of a segment already in the path
                    // is dropped, so walked segments are not taken again.
                    if (linkedSegmentDistances.Any(s => s < 0.01))
                    {
                        continue;
                    }

                    possibleSegments.Add(possibleNextSegment);
                }

                // Built from the current point back to the previous one, so NegativeEnd is the
                // current point and Direction points backwards along the path.
                var segment = new Segment3(contourPoints[contourPoints.Count - 1], contourPoints[contourPoints.Count - 2]);
                var nextSegment = GetNextSegment(possibleSegments, segment);
                if (nextSegment != null)
                {
                    contourCompleted = GetNextPoint(contourPoints, nextSegment.Value);
                }
                else
                {
                    // A dead end with no usable candidate yields null instead of a partial
                    // outline.
                    return null;
                }

                // Stops the loop when it never closes; 250 points is the hard limit.
                if (contourPoints.Count > 250)
                {
                    throw new Exception("Calculation went wrong in getting the contour points");
                }
            }

            return contourPoints;
        }

        private bool GetNextPoint(List<Vector3> contourPoints, Segment3 segment)
        {
            try
            {
                var negativeEndDistances = contourPoints.Select(s => s.DistanceTo(segment.NegativeEnd)).ToList();
                var positiveEndDistances = contourPoints.Select(s => s.DistanceTo(segment.PositiveEnd)).ToList();

                // Closure is detected when neither end is new. For example, with points A, B, C, D
                // and segment D–A, both ends match existing points, so nothing is added and true
                // is returned.
                if (negativeEndDistances.All(s => s > 0.01) || positiveEndDistances.All(s => s > 0.01))
                {
                    if (negativeEndDistances.All(s => s > 0.01))
                    {
                        contourPoints.Add(segment.NegativeEnd);
                    }

                    if (positiveEndDistances.All(s => s > 0.01))
                    {
                        contourPoints.Add(segment.PositiveEnd);
                    }

                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                throw new Exception($"Something went wrong in getting the next point in GetNextPoint() in SingleContourCreator class {e}");
            }
        }

        private Segment3? GetNextSegment(List<Segment3> possibleSegments, Segment3 currentSegment)
        {
            try
            {
                var possibleTouchingSegment = new List<TouchingSegment>();
                foreach (var possibleSegment in possibleSegments)
                {
                    // Direction from the current point toward the candidate's origin.
                    var tempDirection = new Segment3(currentSegment.NegativeEnd, possibleSegment.Origin).Direction;

                    var newEnd = currentSegment.NegativeEnd + tempDirection * 100;

                    var tempSegment = new Segment3(currentSegment.NegativeEnd, newEnd);

                    var angle = currentSegment.Direction.AngleTo(tempSegment.Direction, _upNormal);

                    // A near-zero angle means the candidate points back along the previous
                    // segment, so it is ignored.
                    if (angle.ZeroAngle(new GeometryTolerance(0.1, 0.1)))
                    {
                        continue;
                    }

                    // Wraps angles into 0–360 degrees, so -90 becomes 270 and can be compared with
                    // positive turns.
                    if (angle < Angle.Zero)
                    {
                        angle += Angle.FullCircle;
                    }

                    possibleTouchingSegment.Add(new TouchingSegment
                    {
                        Distance = angle.Degrees,
                        Segment = possibleSegment
                    });
                }

                if (possibleTouchingSegment.Any())
                {
                    // The largest angle wins. On a tie, the later candidate is kept because s2 is
                    // returned when the distances are equal.
                    return possibleTouchingSegment.Aggregate((s1, s2) => s1.Distance > s2.Distance ? s1 : s2).Segment;
                }

                return null;
            }
            catch (Exception e)
            {
                throw new Exception($"Something went wrong in getting the next segment in GetNextSegment() in SingleContourCreator class {e}");
            }
        }
    }
}
