/*
 * Places short splice pieces in a timber frame's bottom and top plates where a plate reaches the
 * frame's MaxLength. The constructor gives the shared Frame default split-part settings where they
 * are missing, then copies profile, material, finish and class onto them. Create collects
 * stanchion segments and projected opening-beam segments into one list, which the bottom pass and
 * then the top pass both use. Each pass probes along AxisX from the point MaxLength past the
 * plate's start, finds the members on either side, and inserts one piece spanning between them.
 * The top pass also places a frame edge piece through CreateFrameEdgeSplitPart. Each method logs
 * and swallows its own exceptions, so a failing bottom pass does not stop the top pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.PluginCode.Plugin.Trackers;

namespace TimberFrame.PluginCode.Plugin.Creators.FrameSplitCreators
{
    public class FrameSplitCreator
    {
        private readonly PluginInput _input;
        /// <summary>
        /// Held for the life of the creator; the constructor and the top pass both set values on
        /// it, and later inserts read those values.
        /// </summary>
        private readonly Frame _frame;

        public FrameSplitCreator(PluginInput input)
        {
            _input = input;
            _frame = input.ViewModel.General.Frame;

            // Missing split settings get defaults so the later calls need no null checks; settings
            // already present are kept and only updated below.
            if (_frame.BottomSplitQ == null)
            {
                _frame.BottomSplitQ = Frame.GetDefaultBottom();
            }

            if (_frame.TopSplitQ == null)
            {
                _frame.TopSplitQ = Frame.GetDefaultTop();
            }

            // On every construction the profile comes from the frame's default width and height,
            // for existing and new settings alike.
            _frame.BottomSplitQ.SetProfile(_frame.DefaultProfileWidth, _frame.DefaultProfileHeight);
            _frame.TopSplitQ.SetProfile(_frame.DefaultProfileWidth, _frame.DefaultProfileHeight);

            if (_frame.TopSplitInFrameEdgeQ == null)
            {
                _frame.TopSplitInFrameEdgeQ = Frame.GetDefaultTopSplitInFrameEdge();
            }
            _frame.TopSplitInFrameEdgeQ.SetProfile(_frame.DefaultProfileWidth, _frame.DefaultProfileHeight);

            _frame.BottomSplitQ.SetMaterial(_frame.Material);
            _frame.TopSplitQ.SetMaterial(_frame.Material);
            _frame.TopSplitInFrameEdgeQ.SetMaterial(_frame.Material);

            // Finish and class follow the plate each piece sits in: the bottom split takes
            // BottomQ's values, while the top split and the frame edge piece both take TopQ's.
            _frame.BottomSplitQ.SetFinish(_frame.BottomQ.Finish);
            _frame.TopSplitQ.SetFinish(_frame.TopQ.Finish);
            _frame.TopSplitInFrameEdgeQ.SetFinish(_frame.TopQ.Finish);

            _frame.BottomSplitQ.SetClass(_frame.BottomQ.Class);
            _frame.TopSplitQ.SetClass(_frame.TopQ.Class);
            _frame.TopSplitInFrameEdgeQ.SetClass(_frame.TopQ.Class);
        }

        public void Create()
        {
            // An exception while collecting members is logged and ends Create before either pass
            // runs.
            try
            {
                // Get stanchions as segments with extra extension
                List<Beam> stanchions = PartTracker.GetStanchions();
                List<Segment3> stanchionSegments = new List<Segment3>();
                foreach (Beam stanchion in stanchions)
                {
                    // Each stanchion becomes a segment from its start point to its end point,
                    // resized by -500 at both ends; the probes are tested only against these
                    // segments, so their length decides which stanchions a probe can hit.
                    Segment3 stanchionSegment = new Segment3(
                        stanchion.StartPoint.ToVector3(),
                        stanchion.EndPoint.ToVector3()
                    ).ResizeFromBothSides(-500, -500);

                    stanchionSegments.Add(stanchionSegment);
                }

                List<Beam> openingBeams = _input.ViewModel.General.GetOpeningBeams();
                foreach (Beam openingBeam in openingBeams)
                {
                    // Opening beams join the same list: the center line points become a segment,
                    // which is projected onto the face built from the frame polygon contour.
                    Segment3 openingBeamSegment = openingBeam.GetCenterLine(false).Cast<Point>().ToList().ToVector3List().ToSegment();
                    Segment3 projectedSegment = openingBeamSegment.GetProjectedSegment(new Face3(_input.ViewModel.General.PolygonGeometry.PolygonContour));

                    stanchionSegments.Add(projectedSegment);
                }

                // Both passes read the same list; the bottom pass runs first and catches its own
                // errors, so the top pass still runs after a bottom failure.
                CreateBottomSplitPart(stanchionSegments);

                CreateTopSplitPart(stanchionSegments);
            }
            catch (Exception ex)
            {
                this.LogError("Error in Create in FrameSplitCreator", ex);
            }
        }

        /// <summary>
        /// Inserts at most one bottom split piece per run, and only when the bottom plate reaches
        /// MaxLength.
        /// </summary>
        private void CreateBottomSplitPart(List<Segment3> stanchionSegments)
        {
            try
            {
                Segment3 bottomSegment = _input.ViewModel.General.PolygonGeometry.BottomSegment;
                // A plate whose rounded length is below MaxLength needs no split, so nothing is
                // inserted.
                if (bottomSegment.Length().Round() < _input.ViewModel.General.Frame.MaxLength)
                {
                    return;
                }

                if (bottomSegment.Length() > 10)
                {
                    // The probe starts MaxLength along AxisX from the plate's negative end and is
                    // raised by the bottom plate width along AxisZ; e.g. with MaxLength 6000 and a
                    // 45 wide plate it starts 6000 along and 45 up.
                    Vector3 segmentStart = bottomSegment.NegativeEnd + _input.ViewModel.General.Frame.MaxLength * _input.PickerInput.AxisX;
                    segmentStart += (_input.ViewModel.General.Frame.BottomQ.GetWidth() * _input.PickerInput.AxisZ);
                    Segment3 smallSegment = new Segment3(segmentStart,
                        _input.PickerInput.AxisX, 1000);

                    // The 1000 long probe is intersected with every member segment; fewer than two
                    // hits leaves no pair to span, so nothing is inserted.
                    List<Vector3> intersections = smallSegment.IntersectionPointsWith(stanchionSegments).ToList();
                    if (intersections.Count < 2)
                    {
                        return;
                    } 

                    // This 20 long segment from the same start serves as the fallback piece and as
                    // the reference for the nearest-end searches below.
                    Segment3 smallSegmentStart = new Segment3(segmentStart,
                        _input.PickerInput.AxisX, 20);

                    // Signed distances to the plane through the start, normal to AxisX, split the
                    // hits into those behind the start (negative) and those ahead (positive); the
                    // nearest on each side is the largest negative and the smallest positive, e.g.
                    // -300, -120 and 400 give -120 and 400.
                    Plane3 centerPlane = new Plane3(_input.PickerInput.AxisX, segmentStart);
                    List<double> distancesPlaneList = intersections.Select(s => centerPlane.SignedDistanceTo(s)).ToList();
                    double nearestNegative = distancesPlaneList
                        .Where(x => x < 0)
                        .OrderByDescending(x => x)
                        .FirstOrDefault();

                    double nearestPositive = distancesPlaneList
                        .Where(x => x > 0)
                        .OrderBy(x => x)
                        .FirstOrDefault();

                    // FirstOrDefault yields 0 when a side is empty, and IndexOf(0) then returns
                    // -1, unless a hit lies exactly on the plane, in which case that hit's index
                    // is used.
                    int negIndex = distancesPlaneList.IndexOf(nearestNegative);
                    int posIndex = distancesPlaneList.IndexOf(nearestPositive);

                    // With members on one side only, the 20 long start segment is resized from its
                    // origin to 250 and inserted, without the length, opening or end checks.
                    if (negIndex < 0 || posIndex < 0)
                    {
                        var nearestPoint =
                            intersections.Aggregate((s1, s2) =>
                                s1.DistanceTo(smallSegmentStart.NegativeEnd) < s2.DistanceTo(smallSegmentStart.NegativeEnd)
                                    ? s1
                                    : s2);

                        smallSegmentStart = smallSegmentStart.ResizeFromOrigin(250);
                        _frame.BottomSplitQ.Insert(smallSegmentStart, _frame.Zone);
                    }
                    else
                    {
                        if (negIndex < intersections.Count && posIndex < intersections.Count)
                        {
                            Vector3 intersectionNegative = intersections[negIndex];
                            Vector3 intersectionPositive = intersections[posIndex];

                            // The piece runs between the two bracketing members and is resized by
                            // half the default profile width at each end; e.g. width 45 gives 22.5
                            // per end.
                            Segment3 smallerNewSegment = new Segment3(intersectionNegative, intersectionPositive);
                            smallerNewSegment = smallerNewSegment.ResizeFromBothSides(_frame.DefaultProfileWidth * 0.5,
                                _frame.DefaultProfileWidth * 0.5);

                            // Pieces shorter than the split part's own width are dropped, and so
                            // is any piece that SegmentInOpening matches to an opening.
                            if (smallerNewSegment.Length() >= _frame.BottomSplitQ.GetWidth())
                            {
                                if (SegmentInOpening(smallerNewSegment))
                                {
                                    return;
                                }

                                // With a second bottom plate, the piece moves up by the bottom
                                // plate width along AxisZ.
                                if (_frame.SecondBottomQ.Create)
                                {
                                    smallerNewSegment =
                                        smallerNewSegment.Translate(_frame.BottomQ.GetWidth() * _input.PickerInput.AxisZ);
                                }

                                // The end member is looked up in the model by its Guid on each
                                // run; if it is missing or is not a Beam, the end check is
                                // skipped.
                                Beam endBeam = new Model().SelectModelObject(new Identifier(_frame.EndQ.Guid)) as Beam;

                                //check if corner stanchion
                                if (endBeam != null)
                                {
                                    Plane3 endBeamPlane =
                                        new Plane3(_input.PickerInput.AxisX, endBeam.StartPoint.ToVector3());
                                    // When the positive end lies within 45 of the plane through
                                    // the end beam's start point, only that end is resized by
                                    // another half profile width; e.g. a distance of 30 triggers
                                    // it and 60 does not.
                                    double dis = endBeamPlane.DistanceTo(smallerNewSegment.PositiveEnd);
                                    if (dis < 45)
                                    {
                                        smallerNewSegment = smallerNewSegment.ResizeFromBothSides(0,
                                            _frame.DefaultProfileWidth * 0.5);
                                    }
                                }

                                _frame.BottomSplitQ.Insert(smallerNewSegment, _frame.Zone);
                            }
                        }
                        else
                        {
                            // This branch takes the hits nearest to each end of the 20 long start
                            // segment instead of the plane distances, then applies the same
                            // length, opening, second plate and end checks.
                            Vector3 intersectionNegative =
                                intersections.Aggregate((s1, s2) =>
                                    s1.DistanceTo(smallSegmentStart.NegativeEnd) < s2.DistanceTo(smallSegmentStart.NegativeEnd)
                                        ? s1
                                        : s2);
                            Vector3 intersectionPositive =
                                intersections.Aggregate((s1, s2) =>
                                    s1.DistanceTo(smallSegmentStart.PositiveEnd) < s2.DistanceTo(smallSegmentStart.PositiveEnd)
                                        ? s1
                                        : s2);

                            Segment3 smallerNewSegment = new Segment3(intersectionNegative, intersectionPositive);
                            smallerNewSegment = smallerNewSegment.ResizeFromBothSides(_frame.DefaultProfileWidth * 0.5,
                                _frame.DefaultProfileWidth * 0.5);

                            if (smallerNewSegment.Length() >= _frame.BottomSplitQ.GetWidth())
                            {
                                if (SegmentInOpening(smallerNewSegment))
                                {
                                    return;
                                }

                                if (_frame.SecondBottomQ.Create)
                                {
                                    smallerNewSegment =
                                        smallerNewSegment.Translate(_frame.BottomQ.GetWidth() * _input.PickerInput.AxisZ);
                                }

                                Beam endBeam = new Model().SelectModelObject(new Identifier(_frame.EndQ.Guid)) as Beam;

                                //check if corner stanchion
                                if (endBeam != null)
                                {
                                    Plane3 endBeamPlane =
                                        new Plane3(_input.PickerInput.AxisX, endBeam.StartPoint.ToVector3());
                                    double dis = endBeamPlane.DistanceTo(smallerNewSegment.PositiveEnd);
                                    if (dis < 45)
                                    {
                                        smallerNewSegment = smallerNewSegment.ResizeFromBothSides(0,
                                            _frame.DefaultProfileWidth * 0.5);
                                    }
                                }

                                _frame.BottomSplitQ.Insert(smallerNewSegment, _frame.Zone);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in CreateBottomSplitPart in FrameSplitCreator", ex);
            }
        }

        /// <summary>
        /// Returns true when the segment is judged to lie in the opening nearest its origin; with
        /// no openings, or on an exception, it returns false.
        /// </summary>
        private bool SegmentInOpening(Segment3 segment)
        {
            try
            {
                if (_input.ViewModel.General.Openings.Any())
                {
                    // Aggregate keeps the opening whose contour is closest to the segment origin;
                    // on equal distances the later opening wins.
                    Opening opening = _input.ViewModel.General.Openings
                        .Aggregate((s1, s2) =>
                            s1.Contour.DistanceTo(segment.Origin) < s2.Contour
                                .DistanceTo(segment.Origin)
                                ? s1
                                : s2);

                    // The contour is offset by -1000 through OffsetCreator and the segment is
                    // projected onto the face of that polygon; a projected origin within 1 of the
                    // opening contour counts as inside.
                    List<Vector3> polygon = new OffsetCreator(opening.Contour, new List<double>(){-1000}, 0).GetPoints();
                    Segment3 projectedSegment = segment.GetProjectedSegment(new Face3(polygon));

                    double dis = opening.Contour.DistanceTo(projectedSegment.Origin);
                    if (dis < 1)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SegmentInOpening in FrameSplitCreator", ex);
            }
            return false;

        }

        /// <summary>
        /// Follows the bottom pass along the top plate, but measures from the plate's other end,
        /// moves downward, makes no opening test, inserts the piece reversed and follows each
        /// insert with a frame edge piece.
        /// </summary>
        private void CreateTopSplitPart(List<Segment3> stanchionSegments)
        {
            try
            {
                Segment3 topSegment = _input.ViewModel.General.PolygonGeometry.TopSegment;
                if (topSegment.Length().Round() < _input.ViewModel.General.Frame.MaxLength)
                {
                    return;
                }

                if (topSegment.Length() > 10)
                {
                    // The height reduction is made on the shared Frame before any intersection
                    // check, so it stays in effect even when no piece is inserted; e.g. a 145
                    // height with a 45 edge width becomes 100.
                    if (_frame.FrameEdge.Create)
                    {
                        _frame.TopSplitQ.Height -= _frame.FrameEdge.Width;
                    }

                    // After the flip, NegativeEnd is the plate's other end, so MaxLength is
                    // measured from there; the probe then moves down into the top plate by TopQ's
                    // width along -AxisZ.
                    topSegment = topSegment.Flip();
                    Vector3 segmentStart = topSegment.NegativeEnd + _input.ViewModel.General.Frame.MaxLength * _input.PickerInput.AxisX;
                    segmentStart += (_input.ViewModel.General.Frame.TopQ.GetWidth() * -_input.PickerInput.AxisZ);
                    Segment3 smallSegment = new Segment3(segmentStart, 
                        _input.PickerInput.AxisX, 1000);

                    // Fewer than two hits means neither a top piece nor a frame edge piece,
                    // although the height change above has already been made.
                    List<Vector3> intersections = smallSegment.IntersectionPointsWith(stanchionSegments).ToList();
                    if (intersections.Count < 2)
                    {
                        return;
                    } 

                    Segment3 smallSegmentStart = new Segment3(segmentStart, 
                        _input.PickerInput.AxisX, 20);

                    Plane3 centerPlane = new Plane3(_input.PickerInput.AxisX, segmentStart);
                    List<double> distancesPlaneList = intersections.Select(s => centerPlane.SignedDistanceTo(s)).ToList();
                    double nearestNegative = distancesPlaneList
                        .Where(x => x < 0)
                        .OrderByDescending(x => x)
                        .FirstOrDefault();

                    double nearestPositive = distancesPlaneList
                        .Where(x => x > 0)
                        .OrderBy(x => x)
                        .FirstOrDefault();

                    int negIndex = distancesPlaneList.IndexOf(nearestNegative);
                    int posIndex = distancesPlaneList.IndexOf(nearestPositive);

                    // When no member lies on one side, IndexOf returns -1 and, as in the bottom
                    // pass, a fixed 250 piece is placed from the start point instead.
                    if (negIndex < 0 || posIndex < 0)
                    {
                        smallSegmentStart = smallSegmentStart.ResizeFromOrigin(250);
                        // The top piece is inserted flipped, while the unflipped segment goes on
                        // to the frame edge step.
                        _frame.TopSplitQ.Insert(smallSegmentStart.Flip(), _frame.Zone);
                        CreateFrameEdgeSplitPart(smallSegmentStart);
                    }
                    else if (negIndex < intersections.Count && posIndex < intersections.Count)
                    {
                        Vector3 intersectionNegative = intersections[negIndex];
                        Vector3 intersectionPositive = intersections[posIndex];

                        Segment3 smallerNewSegment = new Segment3(intersectionNegative, intersectionPositive);
                        smallerNewSegment = smallerNewSegment.ResizeFromBothSides(_frame.DefaultProfileWidth * 0.5, _frame.DefaultProfileWidth * 0.5);

                        if (smallerNewSegment.Length() >= _frame.TopSplitQ.GetWidth())
                        {
                            // With a second top plate, the piece moves down by SecondTopQ's width
                            // rather than TopQ's.
                            if (_frame.SecondTopQ.Create)
                            {
                                smallerNewSegment =
                                    smallerNewSegment.Translate(_frame.SecondTopQ.GetWidth() * -_input.PickerInput.AxisZ);
                            }

                            Beam endBeam = new Model().SelectModelObject(new Identifier(_frame.EndQ.Guid)) as Beam;

                            //check if corner stanchion
                            if (endBeam != null)
                            {
                                Plane3 endBeamPlane =
                                    new Plane3(_input.PickerInput.AxisX, endBeam.StartPoint.ToVector3());
                                double dis = endBeamPlane.DistanceTo(smallerNewSegment.PositiveEnd);
                                if (dis < 45)
                                {
                                    smallerNewSegment = smallerNewSegment.ResizeFromBothSides(0,
                                        _frame.DefaultProfileWidth * 0.5);
                                }
                            }

                            // The flipped segment is inserted, while the frame edge piece is built
                            // from the unflipped one.
                            _frame.TopSplitQ.Insert(smallerNewSegment.Flip(), _frame.Zone);
                            CreateFrameEdgeSplitPart(smallerNewSegment);
                        }
                    }
                    else
                    {
                        // As in the bottom pass, the hits nearest to each end of the 20 long start
                        // segment bound the piece here.
                        Vector3 intersectionNegative =
                            intersections.Aggregate((s1, s2) =>
                                s1.DistanceTo(smallSegmentStart.NegativeEnd) < s2.DistanceTo(smallSegmentStart.NegativeEnd)
                                    ? s1
                                    : s2);
                        Vector3 intersectionPositive =
                            intersections.Aggregate((s1, s2) =>
                                s1.DistanceTo(smallSegmentStart.PositiveEnd) < s2.DistanceTo(smallSegmentStart.PositiveEnd)
                                    ? s1
                                    : s2);

                        Segment3 smallerNewSegment = new Segment3(intersectionNegative, intersectionPositive);
                        smallerNewSegment = smallerNewSegment.ResizeFromBothSides(_frame.DefaultProfileWidth * 0.5, _frame.DefaultProfileWidth * 0.5);

                        if (smallerNewSegment.Length() >= _frame.TopSplitQ.GetWidth())
                        {
                            if (_frame.SecondTopQ.Create)
                            {
                                smallerNewSegment =
                                    smallerNewSegment.Translate(_frame.SecondTopQ.GetWidth() * -_input.PickerInput.AxisZ);
                            }

                            Beam endBeam = new Model().SelectModelObject(new Identifier(_frame.EndQ.Guid)) as Beam;

                            //check if corner stanchion
                            if (endBeam != null)
                            {
                                Plane3 endBeamPlane =
                                    new Plane3(_input.PickerInput.AxisX, endBeam.StartPoint.ToVector3());
                                double dis = endBeamPlane.DistanceTo(smallerNewSegment.PositiveEnd);
                                if (dis < 45)
                                {
                                    smallerNewSegment = smallerNewSegment.ResizeFromBothSides(0,
                                        _frame.DefaultProfileWidth * 0.5);
                                }
                            }

                            _frame.TopSplitQ.Insert(smallerNewSegment.Flip(), _frame.Zone);
                            CreateFrameEdgeSplitPart(smallerNewSegment);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in CreateBottomSplitPart in FrameSplitCreator", ex);
            }
        }

        /// <summary>
        /// Adds the piece inside the frame edge, offset from the given top split segment; does
        /// nothing unless FrameEdge.Create is set.
        /// </summary>
        private void CreateFrameEdgeSplitPart(Segment3 segment)
        {
            try
            {
                if (!_frame.FrameEdge.Create)
                {
                    return;
                }

                if (_frame.TopSplitInFrameEdgeQ == null)
                {
                    _frame.TopSplitInFrameEdgeQ = Frame.GetDefaultTopSplitInFrameEdge();
                }
                // The height is set before the second edge beam check, so it stays on the shared
                // settings even when nothing is inserted.
                _frame.TopSplitInFrameEdgeQ.Height = _frame.FrameEdge.Width;

                // The segment moves by DefaultProfileHeight along AxisY and then by the frame edge
                // height along -AxisZ; e.g. 145 and 45 place it 145 along Y and 45 down.
                Segment3 newSegment = segment.Translate(_frame.DefaultProfileHeight * _input.PickerInput.AxisY);
                newSegment = newSegment.Translate(_frame.FrameEdge.Height * -_input.PickerInput.AxisZ);

                // When a second edge top beam is to be created, no edge split piece is inserted.
                if (_input.ViewModel.General.Frame.FrameEdge.FrameSecondEdgeTopBeamQ.Create)
                {
                    return;
                }

                _frame.TopSplitInFrameEdgeQ.Insert(newSegment, _frame.Zone);

            }
            catch (Exception ex)
            {
                this.LogError("Error in CreateFrameEdgeSplitPart in FrameSplitCreator", ex);
            }
        }
    }
}
