/*
 * Splits one outline into separate closed contours along split lines and cuts. The constructor
 * asks SingleSegmentCreator for the outline's segments, each tagged Outside, Split or Cut and
 * carrying a usage counter. GetContours then repeats three steps: it picks an Outside segment
 * whose counter is 1, traces one contour from it with SingleContourCreator, and passes the result
 * to CleanContourSegmentList. That method uses up the traced edges and turns split lines that now
 * have one free side into Outside start segments. GetSegments reads a snapshot that GetContours
 * takes, so it returns null until GetContours has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Extensions;
using TimberFrame.Framework.BaseExtensions;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using DistanceVector3 = Tekla.Common.Geometry.DistanceVector3;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper;

public class SplitContourCreator
{
    private readonly List<Vector3> _outsidePoints;
    private readonly List<List<Vector3>> _cuts;
    /// <summary>
    /// Working list that GetContours shrinks after each traced contour; it is reassigned rather
    /// than edited in place.
    /// </summary>
    private List<SegmentCounter> _contourSegments;
    /// <summary>
    /// Kept after construction because GetContours still needs its projected face.
    /// </summary>
    private readonly SingleSegmentCreator _singleSegmentCreator;
    /// <summary>
    /// Snapshot of the de-duplicated segments taken by GetContours; it stays empty until then.
    /// </summary>
    private List<SegmentCounter> _originalSegments;
    private readonly double _offset;
    private readonly bool _useOffsetForAllLines;
    private readonly double _maxHeight;

    public SplitContourCreator(List<Vector3> outsidePoints, List<List<Vector3>> cuts, List<Segment3> splitLines, double splitLineOffset, bool useOffsetForAllLines, double maxHeight = 0)
    {
        _outsidePoints = outsidePoints;
        _cuts = cuts;
        _singleSegmentCreator = new SingleSegmentCreator(outsidePoints, cuts, splitLines);
        // Segments are computed right away, so any geometry problem in the inputs shows up at
        // construction time.
        _contourSegments = _singleSegmentCreator.GetSegments();
        _originalSegments = [];
        _offset = splitLineOffset;
        this._useOffsetForAllLines = useOffsetForAllLines;
        _maxHeight = maxHeight;
    }

    /// <summary>
    /// Each traced contour is added once; exceptions are logged and the contours found so far are
    /// returned.
    /// </summary>
    public List<List<Vector3>> GetContours()
    {
        List<List<Vector3>> resultContours = [];
        try
        {
            int counter = 0;
            // De-duplicating before the snapshot means GetSegments reports each split line once.
            _contourSegments = RemoveDuplicates(_contourSegments);
            // The new list holds the same SegmentCounter objects. Later in-place counter changes
            // show here, but Split entries that are replaced by new Outside objects stay in the
            // snapshot as Split.
            _originalSegments = new List<SegmentCounter>(_contourSegments);
            // The face normal gives SingleContourCreator the winding direction for every contour.
            Face3 projectedFace = _singleSegmentCreator.GetProjectedFace();
            while (_contourSegments.Any())
            {
                // Only Outside segments with a counter of 1 may start a contour; split lines
                // qualify once CleanContourSegmentList has converted them.
                List<SegmentCounter> firstSplitSegments = _contourSegments
                    .Where(s => s.Type == SegmentType.Outside &&
                                s.Counter == 1)
                    .ToList();
                if (firstSplitSegments.Any())
                {
                    
                    // The start is the segment's OutsideSegment, which GetOutsideSegment may have
                    // reversed for a converted split line.
                    Segment3 orderedSegment = firstSplitSegments.First().OutsideSegment;
                    SingleContourCreator singleContourCreator = new SingleContourCreator(_contourSegments, orderedSegment,
                        projectedFace.Normal);
                    List<Vector3> contourPoints = singleContourCreator.GetContour();
                    // Fewer than three points is no polygon, so the segment list is left
                    // untouched.
                    if (contourPoints is { Count: > 2 })
                    {
                        resultContours.Add(contourPoints);
                        _contourSegments = CleanContourSegmentList(contourPoints, _contourSegments);
                        int newNumberOfSplitLines = _contourSegments.Where(s => s.Counter == 0).ToList().Count;
                        // When every remaining segment has a counter of 0, no start segment can
                        // appear again, so the loop ends.
                        if (newNumberOfSplitLines == _contourSegments.Count)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // A failed trace leaves the list as it was, so the same start segment is
                        // picked again next time.
                        counter++;
                    }

                    // After eleven failed traces the loop stops and returns the contours found so
                    // far.
                    if (counter > 10)
                    {
                        return resultContours;
                    }
                }
                else
                {
                    // No Outside segment with a counter of 1 is left, so every reachable contour
                    // has been traced.
                    break;
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in GetContours in SplitContourCreator", e);
        }

        return resultContours;
    }

    private void GetOffsetsForAllLines(Segment3 orderedSegment, List<double> offsets)
    {
        try
        {
            double distanceToCentroid = new Face3(_outsidePoints).DistanceToEdge(orderedSegment.Origin);
            if (distanceToCentroid < 0.01)
            {
                offsets.Add(0);
                return;
            }

            offsets.Add(_offset * 0.5);
        }
        catch (Exception e)
        {
            this.LogError("Error in GetOffsetsForAllLines in SplitContourCreator", e);
        }
    }

    private void GetOffsetsForFullLinesOnly(Segment3 orderedSegment, List<double> offsets)
    {
        try
        {
            double targetLength = DistanceVector3.DistanceTo(_outsidePoints[0], _outsidePoints[3]);
            if (targetLength > _maxHeight)
            {
                targetLength = _maxHeight;
            }

            double distanceToCentroid = new Face3(_outsidePoints).DistanceToEdge(orderedSegment.Origin);
            if (distanceToCentroid < 0.01)
            {
                offsets.Add(0);
                return;
            }
            double offsetSegmentCurrent = Math.Abs(orderedSegment.Length() - targetLength);
            if (_cuts.Any())
            {
                List<Vector3> closestCut = _cuts.Aggregate((s1, s2) =>
                    s1.DistanceTo(orderedSegment.Origin) < s2.DistanceTo(orderedSegment.Origin) ? s1 : s2);
                double distanceToCentroidCut = new Face3(closestCut).DistanceToEdge(orderedSegment.Origin);
                if (distanceToCentroidCut > 0.01)
                {
                    if (offsetSegmentCurrent > 10)
                    {
                        offsets.Add(0);
                        return;
                    }

                    offsets.Add(_offset * 0.5);
                    return;
                }
            }

            if (offsetSegmentCurrent > 10)
            {
                offsets.Add(0);
                return;
            }

            if (orderedSegment.Direction.ParallelTo(UnitVector3.UnitZ, GeometryTolerance.Graphics))
            {
                offsets.Add(_offset);
            }
            else
            {
                offsets.Add(0);
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in GetOffsetsForFullLinesOnly in SplitContourCreator", e);
        }
    }

    /// <summary>
    /// Returns the Split segments from the snapshot. It returns null before GetContours, when the
    /// snapshot is empty, or after a logged exception.
    /// </summary>
    public List<Segment3> GetSegments()
    {
        try
        {
            if (_originalSegments.Any())
            {
                List<SegmentCounter> vertSegments = _originalSegments.Where(s => s.Type == SegmentType.Split).ToList();
                return vertSegments.Select(s => s.Segment).ToList();
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in GetSegments in SplitContourCreator", e);
        }

        return null;
    }

    /// <summary>
    /// Duplicates are segments whose origins lie within 0.01 (the clipper's tolerance). The first
    /// segment at each origin is kept, so segments that share an origin but differ in direction
    /// collapse into one; edges less than a unit apart (beside a split line) stay apart.
    /// </summary>
    private List<SegmentCounter> RemoveDuplicates(List<SegmentCounter> contourSegments)
    {
        return contourSegments.Distinct(new SegmentCounterComparer()).ToList();
    }

    /// <summary>
    /// Matching is by segment origin only, within 0.01 of each contour edge's origin; direction is
    /// not compared.
    /// </summary>
    private List<SegmentCounter> CleanContourSegmentList(List<Vector3> contourPoints, List<SegmentCounter> contourSegments)
    {
        List<SegmentCounter> updatedSegments = [];
        List<Segment3> segmentList = contourPoints.ToLinkedSegmentList();
        // The traced face is used to re-orient split lines that border it.
        Face3 currentFace = new Face3(contourPoints);
        foreach (Segment3 sc in segmentList)
        {
            List<SegmentCounter> sameLocationSegments = contourSegments.Where(s =>
                DistanceVector3.DistanceTo(s.Segment.Origin, sc.Origin) < 0.01).ToList();
            if (sameLocationSegments.Any())
            {
                foreach (SegmentCounter segmentCounter in sameLocationSegments)
                {
                    if (segmentCounter.Type == SegmentType.Split)
                    {
                        // A split line is shared by the contours on its two sides, so each contour
                        // that uses it lowers its counter by one.
                        segmentCounter.Counter--;
                        segmentCounter.OutsideSegment = GetOutsideSegment(segmentCounter.Segment, currentFace);
                    }

                    // An Outside or Cut edge belongs to a single contour, so it is always removed
                    // once it has been traced.
                    if (segmentCounter.Type == SegmentType.Outside || segmentCounter.Type == SegmentType.Cut)
                    {
                        updatedSegments.Add(segmentCounter);
                    }
                    // A split line is removed only once both sides have used it. For example, a
                    // Split at 2 drops to 1 here and stays in the list.
                    if (segmentCounter.Counter == 0)
                    {
                        updatedSegments.Add(segmentCounter);
                    }
                }
            }
        }

        foreach (SegmentCounter segmentCounter in updatedSegments)
        {
            contourSegments.Remove(segmentCounter);
        }

        // New objects replace converted entries, so the snapshot copy in _originalSegments keeps
        // its original Type.
        List<SegmentCounter> finalSegments = [];
        foreach (SegmentCounter segmentCounter in contourSegments)
        {
            // A split line with one unused side becomes an Outside start segment. Example: the
            // Split that dropped from 2 to 1 above comes back as Outside with a counter of 1, and
            // GetContours can start its next contour there.
            if (segmentCounter.Type == SegmentType.Split && segmentCounter.Counter == 1)
            {
                finalSegments.Add(new SegmentCounter
                {
                    Type = SegmentType.Outside,
                    Counter = 1,
                    Segment = segmentCounter.Segment,
                    OutsideSegment = segmentCounter.OutsideSegment
                });
            }
            else if (segmentCounter.Type == SegmentType.Cut && segmentCounter.Counter == 0)
            {
                finalSegments.Add(new SegmentCounter
                {
                    Type = SegmentType.Outside,
                    Counter = 0,
                    Segment = segmentCounter.Segment,
                    OutsideSegment = segmentCounter.OutsideSegment
                });
            }
            else
            {
                finalSegments.Add(segmentCounter);
            }
        }

        return finalSegments;
    }

    /// <summary>
    /// Casts a ray 5000 units long from the segment origin, perpendicular to the segment within the
    /// face plane. How many face edges it crosses decides the segment's orientation for the next
    /// trace.
    /// </summary>
    private Segment3 GetOutsideSegment(Segment3 possibleSegment, Face3 currentFace)
    {
        UnitVector3 a = possibleSegment.Direction.UnitCross(currentFace.Normal);
        Segment3 extendedSegment = new Segment3(possibleSegment.Origin,
            possibleSegment.Origin + 5000 * a);
        List<Vector3> intersectionPoints = extendedSegment.IntersectionPointsWith(currentFace.GetEdgeSegments(), false, GeometryTolerance.Graphics)
            .ToList();
        // With exactly one crossing the segment is rebuilt from PositiveEnd to NegativeEnd. Any
        // other count leaves it as given.
        if (intersectionPoints.Any() && intersectionPoints.Count == 1)
        {
            return new Segment3(possibleSegment.PositiveEnd, possibleSegment.NegativeEnd);
        }

        return possibleSegment;
    }
}
