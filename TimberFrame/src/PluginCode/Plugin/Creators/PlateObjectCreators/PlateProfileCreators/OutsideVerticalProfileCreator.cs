/*
 * Places the battens of one outside layer of the frame as Tekla beams, spaced along the picker's X
 * axis. Create offsets the picked outline, pushes it out along -AxisY past the layers placed
 * before this one, and lays skew battens along low sloped edges, pulling those edges in by one
 * batten height. It then builds a face with the openings as holes and, according to the profile's
 * DistanceOption, builds a set of long lines across the move direction. CreateProfiles cuts those
 * lines against the face edges and inserts battens, or a stanchion plus battens for lines that
 * cross no edge. The plate's shared BattenQ is changed before each Insert, so its DepthOffset and
 * EndOffset.X at the moment of each call decide the placed beam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using Tekla.BIM.Geometry;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators.Models;
using System.Collections.Concurrent;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators;

using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.Enums;

using TimberFrame.PluginCode.Plugin.Profiles;
using System.Timers;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Statics;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators;

/// <summary>
/// One instance serves one outside layer, the one at position _index in the frame's OutsidePlates.
/// Create is the only public entry point. Each private step catches and logs its own exceptions, so
/// a failure in one step does not stop the steps that follow it.
/// </summary>
public class OutsideVerticalProfileCreator : OutsideProfileCreator
{
    /// <summary>
    /// Supplies the picker axes and start points, plus the view model's frame, openings and polygon
    /// geometry.
    /// </summary>
    private readonly PluginInput _input;
    /// <summary>
    /// The layer being built. Its OutsideProfile, offsets and Zone drive placement, and this class
    /// writes back into it: a default profile, padded OutsideOffsets and the BattenQ offsets.
    /// </summary>
    private readonly Plate _plate;
    /// <summary>
    /// The outline before any offset. Create derives every face from it.
    /// </summary>
    private readonly List<Vector3> _points;
    /// <summary>
    /// Number of OutsidePlates entries that come before this layer. Their thicknesses shift the
    /// outline outward, and 0 means no shift.
    /// </summary>
    private readonly int _index;
    /// <summary>
    /// Direction along which battens are spaced. It is fixed to the picker's AxisX.
    /// </summary>
    private readonly UnitVector3 _moveDirection;

    public OutsideVerticalProfileCreator(PluginInput input, Plate plate, List<Vector3> points,int index)
    {
        _input = input;
        _plate = plate;
        _points = points;
        _index = index;
        // Writing the default into the plate lets every later step read OutsideProfile without a
        // null check, and the caller's plate keeps the default.
        if(_plate.OutsideProfile == null)
        {
            _plate.OutsideProfile = OutsideProfile.GetDefault();
        }
        _moveDirection = _input.PickerInput.AxisX;

    }

    public void Create()
    {
        try
        {
            // Two offset passes run in order: first the plate's general offsets for this input,
            // then the layer's own OutsideOffsets applied to the already offset points.
            var offsetedPoints = new OffsetCreator(_points, _plate.GetOffsets(_input), 0).GetPoints();
            offsetedPoints = new OffsetCreator(offsetedPoints, _plate.OutsideOffsets, 0).GetPoints();
            // Only layers behind this one add thickness. For example, _index 2 with one Plate of
            // thickness 12 and one vertical profile with batten width 22 gives 34, and the outline
            // moves 34 along -AxisY.
            if (_index > 0)
            {
                // Take(_index) keeps only the entries before this layer. Entries of any other
                // ObjectPlateType add nothing to the total.
                var existingPlates = _input.ViewModel.General.Frame.OutsidePlates.Take(_index).ToList();
                double totalThickness = 0;
                var platesOnly = existingPlates
                    .Where(s => s.ObjectPlateType == ObjectPlateType.Plate).ToList();
                var profileHorizontal = existingPlates.Where(s=>s.ObjectPlateType==ObjectPlateType.ProfileHorizontal).ToList();
                var profileVertical = existingPlates.Where(s => s.ObjectPlateType == ObjectPlateType.ProfileVertical).ToList();

                if (platesOnly.Any())
                {
                    totalThickness += platesOnly.Sum(x => x.PlateQ.Thickness);
                }

                // Profile layers add the width of their batten, not a plate thickness. The
                // null-forgiving access assumes profile layers always carry an OutsideProfile.
                if (profileHorizontal.Any()|| profileVertical.Any())
                {
                    totalThickness += profileVertical.Sum(x => x.OutsideProfile!.BattenQ.GetWidth());
                    totalThickness += profileHorizontal.Sum(x => x.OutsideProfile!.BattenQ.GetWidth());
                }
                // Negative AxisY is the outward side here, so each earlier layer pushes this one
                // further out.
                offsetedPoints =
                    offsetedPoints.Translate(-_input.PickerInput.AxisY * totalThickness);

            }

            // The outline is turned into linked edges so that the skew edges and the per-edge
            // offsets below line up one-to-one with the outline's edges.
            var segments = offsetedPoints.ToLinkedSegmentList();
            // The edges kept here are sloped: not parallel to AxisZ (default tolerance) and not
            // parallel to AxisX (graphics tolerance). A kept edge also needs at least one end
            // below Z 300. For example, an edge from Z 100 to Z 2000 stays, and one from Z 400 to
            // Z 2600 is dropped.
            var skewSegments = segments.Where(s => !s.Direction.ParallelTo(_input.PickerInput.AxisZ)).ToList();
            skewSegments = skewSegments.Where(s =>
                !s.Direction.ParallelTo(_input.PickerInput.AxisX,GeometryTolerance.Graphics)).ToList();
            skewSegments = skewSegments.Where(s => s.NegativeEnd.Z < 300||s.PositiveEnd.Z<300).ToList();
            if (skewSegments.Any())
            {
                // Skew battens are placed on the outline before it is pulled in. The inward offset
                // below then keeps the regular battens clear of them.
                CreateLastSkewBatten(offsetedPoints, skewSegments);
                var offsets = new List<double>();
                // One offset is built per outline edge, in edge order, as OffsetCreator takes a
                // list that matches the edges. An edge whose origin lies within 50 of a skew edge
                // gets the batten height, and every other edge gets 0. For example, with a batten
                // height of 45, the skew edges move by 45 and the rest stay put.
                foreach (var segment3 in segments)
                {
                    // skewSegments is known to be non-empty here, so Aggregate cannot throw. On a
                    // tie the later edge is kept.
                    var closestSkewSegment = skewSegments.Aggregate((s1, s2) =>
                        s1.DistanceTo(segment3.Origin) < s2.DistanceTo(segment3.Origin) ? s1 : s2);
                    var distance = closestSkewSegment.DistanceTo(segment3.Origin);
                    if (distance < 50)
                    {
                        offsets.Add(_plate.OutsideProfile.BattenQ.GetHeight());
                    }
                    else
                    {
                        offsets.Add(0);
                    }
                }


                offsetedPoints = new OffsetCreator(offsetedPoints, offsets, 0).GetPoints();

            }


            // Reordering from StartPointForReordering along AxisX fixes which corners become
            // points[0] and points[1]. The distance modes and cornerPoint read those two points.
            offsetedPoints = offsetedPoints.GetReorderedPointsInDirection(_input.PickerInput.StartPointForReordering,
                _input.PickerInput.AxisX);
            // plateFace has no holes and serves only as the plane that opening contours are
            // projected onto.
            var plateFace = new Face3(offsetedPoints);
            var openingFaces = new List<Face3>();

            foreach (var opening in _input.ViewModel.General.Openings)
            {
                // Projecting the contour onto the face plane puts the hole in the same plane as
                // the outline it cuts.
                var contour = opening.Contour
                    .Select(s => plateFace.Plane.ClosestPointTo(s))
                    .ToList();
                // The opening's plate offsets are negated before use, so the hole moves the
                // opposite way to how these values would move an outline.
                var openingOffset = opening.GetPlateOffsets(_plate).Select(s => -s).ToList();
                contour = new OffsetCreator(contour, openingOffset).GetPoints();
                openingFaces.Add(new Face3(contour));
            }
            // contourFace carries the openings as holes. Its edges and cut edges are what
            // CreateProfiles splits the batten lines on.
            var contourFace = new Face3(offsetedPoints, openingFaces);

            // cornerPoint is the start of the first line in the ByStanchions and ByDistances
            // modes, shifted along the move direction by StartOffset.
            var cornerPoint = offsetedPoints[0];
            // otherDirection is perpendicular to both the move direction and the thickness axis
            // AxisY. Lines along it therefore lie in the layer plane and cross the spacing
            // direction.
            var otherDirection = _moveDirection.UnitCross(_input.PickerInput.AxisY);

            cornerPoint += _plate.OutsideProfile.StartOffset * _moveDirection;
            // A DistanceOption value not listed here places no regular battens, but any skew
            // battens placed above remain.
            switch (_plate.OutsideProfile.DistanceOption)
            {
                case DistanceOption.ByStanchions:
                    ByStanchions(cornerPoint, contourFace,plateFace);
                    break;
                case DistanceOption.ByDistances:
                    StanchionsByDistance(cornerPoint,
                        otherDirection, _moveDirection, contourFace);
                    break;
                case DistanceOption.ByDistanceWithRest:

                    // The rest and target modes take their start and end from the face points
                    // themselves and apply StartOffset and EndOffset there, not through
                    // cornerPoint.
                    ByDistanceWithRest(otherDirection, _moveDirection, contourFace);
                    break;
                case DistanceOption.ByTargetDistance:

                    ByDistanceWithTarget(otherDirection, _moveDirection, contourFace);
                    break;
            }

        }
        catch (Exception ex)
        {
            this.LogError("Error in Create in OutsideVerticalProfileCreator", ex);
        }
        
    }

    /// <summary>
    /// Places one batten along each skew edge, using a copy of BattenQ set to Depth.Behind with
    /// zero X offsets at both ends. An edge longer than MaxProfileLength is split into two boards.
    /// The sign of the edge's Z direction picks the variant that fits its ends.
    /// </summary>
    private void CreateLastSkewBatten(List<Vector3> restrictedFace, List<Segment3> skewSegments)
    {
        try
        {
            // Four reordered boundary points are read by index. A boundary with fewer points
            // throws, the error is logged, and no skew battens are placed.
            var bounderyPoints = restrictedFace.ToList().GetBoundaryPoints();
            var bounderyReordered = bounderyPoints.GetReorderedPointsInDirection(restrictedFace[0],
                _input.PickerInput.AxisX);
            var bounderyFirstSegment = new Segment3(bounderyReordered[0], bounderyReordered[1]);
            var bounderySecondSegment = new Segment3(bounderyReordered[3], bounderyReordered[2]);
            var polygonSegments = restrictedFace.ToLinkedSegmentList();
            
            if (skewSegments.Any())
            {
                foreach (var skewSegment in skewSegments)
                {
                    // Cloning keeps the Depth and offset changes off the shared BattenQ that
                    // CreateProfiles uses later.
                    var cloned = _plate.OutsideProfile.BattenQ.Clone();
                    cloned.Depth = Depth.Behind;
                    cloned.StartOffset.X = 0;
                    cloned.EndOffset.X = 0;
                    // For example, a skew edge of 7000 with MaxProfileLength 5000 becomes boards
                    // of 5000 and 2000.
                    if (skewSegment.Length() > _plate.MaxProfileLength)
                    {
                        if (skewSegment.Direction.Z > 0)
                        {
                            CreateSkewEndSide(skewSegment, cloned, polygonSegments);
                        }
                        else
                        {
                            CreateSkewStartSide(skewSegment, cloned, polygonSegments);
                        }
                    }
                    else
                    {
                      
                        if (skewSegment.Direction.Z > 0)
                        {
                            CreateSingleSkewEndSide(skewSegment, cloned, polygonSegments);
                        }
                        else
                        {
                            CreateSingleSkewStartSide(skewSegment, cloned, polygonSegments);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            this.LogError("Error in CreateLastSkewBatten in OutsideVerticalProfileCreator", ex);
        }
      
    }

    /// <summary>
    /// Inserts one board along the flipped edge, then cuts each end against the nearest outline
    /// edge that is not parallel to it, with AxisY as the second fitting direction.
    /// </summary>
    private void CreateSingleSkewEndSide(Segment3 firstSegment, FrameBeamQ cloned, List<Segment3> polygonSegments)
    {
        try
        {
            // Only the inserted board uses the flipped segment. The fitting points below still
            // come from the unflipped firstSegment's ends.
            var reversedFSegment = firstSegment.Flip();
            var teklaBoard = cloned.Insert(reversedFSegment, _plate.Zone);
            // Despite its name, this list holds the outline edges that are not parallel to the
            // skew edge. These are the edges a board end can meet at an angle.
            var parallelSegments =
                polygonSegments.Where(s =>
                        !s.Direction.ParallelTo(firstSegment.Direction, GeometryTolerance.Graphics))
                    .ToList();
            if (parallelSegments.Any())
            {
                var closestSegment = parallelSegments.Aggregate((s1, s2) =>
                    s1.DistanceTo(firstSegment.PositiveEnd) < s2.DistanceTo(firstSegment.PositiveEnd) ? s1 : s2);
                // The cut plane at each end follows the direction of the edge nearest that end, so
                // the board is trimmed flush with that edge.
                FittingHelper.CreateFitting(teklaBoard, firstSegment.PositiveEnd,
                    closestSegment.Direction,
                    _input.PickerInput.AxisY);
                var closestSegmentFSegment = parallelSegments.Aggregate((s1, s2) =>
                    s1.DistanceTo(firstSegment.NegativeEnd) < s2.DistanceTo(firstSegment.NegativeEnd) ? s1 : s2);
                FittingHelper.CreateFitting(teklaBoard, firstSegment.NegativeEnd,
                    closestSegmentFSegment.Direction,
                    _input.PickerInput.AxisY);
            }
        }
        catch (Exception ex)
        {
            this.LogError("Error in CreateSingleSkewEndSide in OutsideVerticalProfileCreator", ex);
        }
    }
    
    /// <summary>
    /// Same as the end-side variant, except that the fitting near the positive end is moved off the
    /// outline edge by one batten height.
    /// </summary>
    private void CreateSingleSkewStartSide(Segment3 secondSegment, FrameBeamQ cloned, List<Segment3> polygonSegments)
    {
        try
        {
            // Reassigning the parameter means every PositiveEnd and NegativeEnd read below refers
            // to the flipped segment.
            secondSegment = secondSegment.Flip();
            var teklaBoard = cloned.Insert(secondSegment, _plate.Zone);
            var parallelSegments =
                polygonSegments.Where(s =>
                        !s.Direction.ParallelTo(secondSegment.Direction, GeometryTolerance.Graphics))
                    .ToList();
            if (parallelSegments.Any())
            {
                var closestSegment = parallelSegments.Aggregate((s1, s2) =>
                    s1.DistanceTo(secondSegment.PositiveEnd) < s2.DistanceTo(secondSegment.PositiveEnd) ? s1 : s2);
                // The nearest edge is shifted one batten height perpendicular to itself, within
                // the layer plane, so the cut lands on the batten's far face instead of the
                // outline edge.
                var midSegmentDirection = closestSegment.Direction.UnitCross(_input.PickerInput.AxisY);
                closestSegment = closestSegment.Translate(cloned.GetHeight() * midSegmentDirection);
                FittingHelper.CreateFitting(teklaBoard, closestSegment.PositiveEnd,
                    closestSegment.Direction,
                    _input.PickerInput.AxisY);
                var closestSegmentSSegment = parallelSegments.Aggregate((s1, s2) =>
                    s1.DistanceTo(secondSegment.NegativeEnd) < s2.DistanceTo(secondSegment.NegativeEnd) ? s1 : s2);
                FittingHelper.CreateFitting(teklaBoard, secondSegment.NegativeEnd,
                    closestSegmentSSegment.Direction,
                    _input.PickerInput.AxisY);
            }
        }
        catch (Exception ex)
        {
            this.LogError("Error in CreateSingleSkewStartSide in OutsideVerticalProfileCreator", ex);
        }
    }

    /// <summary>
    /// Splits a long skew edge into a board of MaxProfileLength from its negative end and a board
    /// for the remainder, inserts both flipped, and cuts their outer ends.
    /// </summary>
    private void CreateSkewEndSide(Segment3 skewSegment, FrameBeamQ cloned, List<Segment3> polygonSegments)
    {
        try
        {
            var firstSegment = new Segment3(skewSegment.NegativeEnd, skewSegment.NegativeEnd + _plate.MaxProfileLength * skewSegment.Direction);
            var secondSegment = new Segment3(firstSegment.PositiveEnd, skewSegment.PositiveEnd);
            // After both flips, firstSegment.PositiveEnd is the skew edge's negative end and
            // secondSegment.NegativeEnd is its positive end. The two fittings therefore cut the
            // outer ends, and the joint between the boards gets no fitting.
            firstSegment = firstSegment.Flip();
            secondSegment = secondSegment.Flip();
            var firstTeklaBoard = cloned.Insert(firstSegment, _plate.Zone);
            var secondTeklaBoard = cloned.Insert(secondSegment, _plate.Zone);
            var parallelSegments =
                polygonSegments.Where(s =>
                        !s.Direction.ParallelTo(firstSegment.Direction, GeometryTolerance.Graphics))
                    .ToList();
            if (parallelSegments.Any())
            {
                var closestSegment = parallelSegments.Aggregate((s1, s2) =>
                    s1.DistanceTo(firstSegment.PositiveEnd) < s2.DistanceTo(firstSegment.PositiveEnd) ? s1 : s2);
                FittingHelper.CreateFitting(firstTeklaBoard, firstSegment.PositiveEnd,
                    closestSegment.Direction,
                    _input.PickerInput.AxisY);
                var closestSegmentSSegment = parallelSegments.Aggregate((s1, s2) =>
                    s1.DistanceTo(secondSegment.NegativeEnd) < s2.DistanceTo(secondSegment.NegativeEnd) ? s1 : s2);
                FittingHelper.CreateFitting(secondTeklaBoard, secondSegment.NegativeEnd,
                    closestSegmentSSegment.Direction,
                    _input.PickerInput.AxisY);
            }
        }
        catch (Exception ex)
        {
            this.LogError("Error in CreateSkewEndSide in OutsideVerticalProfileCreator", ex);
        }
     
    }

    /// <summary>
    /// Same split as CreateSkewEndSide. The outer end of the first board is cut on the nearest edge
    /// shifted by one batten height, as in CreateSingleSkewStartSide.
    /// </summary>
    private void CreateSkewStartSide(Segment3 skewSegment, FrameBeamQ cloned, List<Segment3> polygonSegments)
    {
        try
        {
            var firstSegment = new Segment3(skewSegment.NegativeEnd, skewSegment.NegativeEnd + _plate.MaxProfileLength * skewSegment.Direction);
            var secondSegment = new Segment3(firstSegment.PositiveEnd, skewSegment.PositiveEnd);
            firstSegment = firstSegment.Flip();
            secondSegment = secondSegment.Flip();
            var firstTeklaBoard = cloned.Insert(firstSegment, _plate.Zone);
            var secondTeklaBoard = cloned.Insert(secondSegment, _plate.Zone);
            var parallelSegments =
                polygonSegments.Where(s =>
                        !s.Direction.ParallelTo(firstSegment.Direction, GeometryTolerance.Graphics))
                    .ToList();
            if (parallelSegments.Any())
            {
                var closestSegment = parallelSegments.Aggregate((s1, s2) =>
                    s1.DistanceTo(firstSegment.PositiveEnd) < s2.DistanceTo(firstSegment.PositiveEnd) ? s1 : s2);

                var midSegmentDirection =
                    closestSegment.Direction.UnitCross(_input.PickerInput.AxisY);
                closestSegment = closestSegment.Translate(cloned.GetHeight() * midSegmentDirection);

                FittingHelper.CreateFitting(firstTeklaBoard, closestSegment.PositiveEnd,
                    closestSegment.Direction,
                    _input.PickerInput.AxisY);
                var closestSegmentSSegment = parallelSegments.Aggregate((s1, s2) =>
                    s1.DistanceTo(secondSegment.NegativeEnd) < s2.DistanceTo(secondSegment.NegativeEnd) ? s1 : s2);
                FittingHelper.CreateFitting(secondTeklaBoard, secondSegment.NegativeEnd,
                    closestSegmentSSegment.Direction,
                    _input.PickerInput.AxisY);
            }
        }
        catch (Exception ex)
        {
            this.LogError("Error in CreateSkewEndSide in OutsideVerticalProfileCreator", ex);
        }
     
    }

    /// <summary>
    /// Spaces lines evenly between the start and end lines so that no gap exceeds TargetDistance
    /// before rounding. It then adds any opening lines and hands everything to CreateProfiles.
    /// </summary>
    private void ByDistanceWithTarget(UnitVector3 otherDirection, UnitVector3 moveDirection,
       Face3 restrictedFace)
    {
        try
        {
            var points = restrictedFace.Points.ToList();
            var point1 = points[0];
            point1 += _plate.OutsideProfile.StartOffset * moveDirection;
            // The 50000-long lines are meant to cross the whole face. CreateProfiles later
            // projects them onto it and cuts them to length.
            var segment1 = new Segment3(point1, otherDirection,50000);
            var point2 = points[1];
            point2 -= _plate.OutsideProfile.EndOffset * moveDirection;
            var segment2 = new Segment3(point2, otherDirection,50000);
            // This is the gap between the start and end lines across the move direction, after
            // StartOffset and EndOffset have been applied.
            var distance = segment1.DistanceTo(segment2.Origin);
            var segments = new List<Segment3>() {segment1};
            double currentDistance = 0;
            // For example, a distance of 2500 with TargetDistance 600 gives times 5 and target
            // 500, so lines fall at 0, 500, 1000, 1500 and 2000, and the end line sits at 2500. A
            // TargetDistance of 0 makes Convert.ToInt32 throw, and only the log records it.
            var times = Convert.ToInt32(Math.Ceiling(distance / _plate.OutsideProfile.TargetDistance));
            var target = Math.Round(distance / times, 0);
            // currentDistance is measured from segment1, which already includes StartOffset. The
            // end line segment2 is always added afterwards.
            while (currentDistance + target< distance)
            {
                segment1 = segment1.Translate(target * moveDirection);
                segments.Add(segment1);
                currentDistance += target;
            }
           
            segments.Add(segment2);
            // Opening lines join the same list, so CreateProfiles sorts and indexes them together
            // with the spaced lines.
            if (VerticalOpeningSegments != null && VerticalOpeningSegments.Any())
            {
                segments.AddRange(VerticalOpeningSegments);
            }
            // Lines are split against both the outer edges and the cut edges, so battens stop at
            // openings as well as at the outline.
            var restrictedFaceSegments = restrictedFace.GetEdgeSegments().ToList();
            restrictedFaceSegments.AddRange(restrictedFace.GetCutEdgeSegments());
            

            CreateProfiles(restrictedFace, segments, restrictedFaceSegments);
        }
        catch(Exception ex)
        {
            this.LogError("Error in ByDistanceWithTarget in OutsideVerticalProfileCreator", ex);
        }
     
    }
    /// <summary>
    /// Steps through the profile's Distances in turn until the next step would pass the end line,
    /// then always adds the end line. The last gap therefore takes whatever remains.
    /// </summary>
    private void ByDistanceWithRest(UnitVector3 otherDirection, UnitVector3 moveDirection,
      Face3 restrictedFace)
    {
        try
        {
            var points = restrictedFace.Points.ToList();
            var point1 = points[0];
            point1 += _plate.OutsideProfile.StartOffset * moveDirection;
            var segment1 = new Segment3(point1, otherDirection,50000);
            var point2 = points[1];
            point2 -= _plate.OutsideProfile.EndOffset * moveDirection;
            var segment2 = new Segment3(point2, otherDirection,50000);
            var distance = segment1.DistanceTo(segment2.Origin);
            var segments = new List<Segment3>() {segment1};
            // The counter starts at 0, and the loop adds each distance in turn. It stops at the
            // first step that would pass the span.
            double currentDistance = 0;
            // For example, a span of 2000 with Distances 600, 600, 600, 600 places lines at 600,
            // 1200 and 1800. The fourth step would reach 2400 and stops the loop, leaving a rest
            // of 200 to the end line.
            foreach (var i in _plate.OutsideProfile.Distances)
            {
                if(currentDistance+i>distance)
                    break;
                segment1 = segment1.Translate(i * moveDirection);
                segments.Add(segment1);
                currentDistance += i;
            }

            segments.Add(segment2);
            if (VerticalOpeningSegments != null && VerticalOpeningSegments.Any())
            {
                segments.AddRange(VerticalOpeningSegments);
            }

            var restrictedFaceSegments = restrictedFace.GetEdgeSegments().ToList();
            restrictedFaceSegments.AddRange(restrictedFace.GetCutEdgeSegments());
      
         

            CreateProfiles(restrictedFace, segments, restrictedFaceSegments);
        }
        catch(Exception ex)
        {
            this.LogError("Error in ByDistanceWithRest in OutsideVerticalProfileCreator", ex);
        }
       
    }
    
    /// <summary>
    /// Uses the stanchion lines, sorted from cornerPoint, as batten lines. Opening lines go through
    /// a second CreateProfiles call, so their first and last positions are judged within that group
    /// alone.
    /// </summary>
    private void ByStanchions(Vector3 cornerPoint, Face3 restrictedFace, Face3 plateFace)
    {
        try
        {
            var sortedSegments = StanchionSegments.SortSegments(cornerPoint);
          

            var restrictedFaceSegments = restrictedFace.GetEdgeSegments().ToList();
            restrictedFaceSegments.AddRange(restrictedFace.GetCutEdgeSegments());
         
            CreateProfiles(restrictedFace, sortedSegments, restrictedFaceSegments);

            if (VerticalOpeningSegments != null && VerticalOpeningSegments.Any())
            {
                CreateProfiles(restrictedFace, VerticalOpeningSegments, restrictedFaceSegments);
            }
            
        }
        catch(Exception ex)
        {
            this.LogError("Error in ByStanchions in OutsideVerticalProfileCreator", ex);
        }
     
    }

    /// <summary>
    /// Adds each Distances entry cumulatively from cornerPoint with no check against the face span.
    /// Lines past the face find no crossings in CreateProfiles. Opening lines are added only when
    /// CreateProfilesAroundOpening is set.
    /// </summary>
    private void StanchionsByDistance(Vector3 cornerPoint, UnitVector3 otherDirection, UnitVector3 moveDirection,
        Face3 restrictedFace)
    {
        try
        {
            var segment = new Segment3(cornerPoint, otherDirection,50000);
            var segments = new List<Segment3>() {segment};
            foreach (var distance in _plate.OutsideProfile.Distances)
            {
                segment = segment.Translate(distance * moveDirection);
                segments.Add(segment);
            }

            if (_plate.CreateProfilesAroundOpening)
            {
                if (VerticalOpeningSegments != null && VerticalOpeningSegments.Any())
                {

                    segments.AddRange(VerticalOpeningSegments);
                }
            }

            var restrictedFaceSegments = restrictedFace.GetEdgeSegments().ToList();
            restrictedFaceSegments.AddRange(restrictedFace.GetCutEdgeSegments());
           
            CreateProfiles(restrictedFace, segments, restrictedFaceSegments);
        }
        catch(Exception ex)
        {
            this.LogError("Error in StanchionsByDistance in OutsideVerticalProfileCreator", ex);
        }
    }

    /// <summary>
    /// Projects each line onto the face and splits it where it crosses face edges and opening
    /// edges. The pieces that lie on the face become battens. Lines with no crossings get end or
    /// stanchion handling, chosen by their index after sorting along _moveDirection.
    /// </summary>
    private void CreateProfiles(Face3 restrictedFace, List<Segment3> profileSegments, List<Segment3> allSegments)
    {
        try
        {
            if (
                _input.ViewModel.General.PolygonGeometry.StartSkew.HasValue ||
                _input.ViewModel.General.PolygonGeometry.EndSkew.HasValue)
            {
                _plate.OutsideProfile.BattenQ.EndOffset.X = 40;
            }
            else
            {
                _plate.OutsideProfile.BattenQ.EndOffset.X = 0;
            }


            // Each line is projected onto the face and then lengthened by 1000 at both ends, as a
            // negative resize lengthens. This makes sure it crosses the edges it must be split on.
            var restrictedSegments = profileSegments
                .Select(s => s.GetProjectedSegment(restrictedFace).ResizeFromBothSides(-1000, -1000))
                .ToList();
            // Sorting is along _moveDirection. Index 0 and the last index are
            // treated as the outer battens.
            restrictedSegments = restrictedSegments.OrderBy(s => _moveDirection.Dot(s.NegativeEnd)).ToList();
            // Collects the sorted positions of lines that cross no edge. They are handled after
            // the main loop with stanchions.
            var intendedSegmentIndexes = new List<int>();
            for (int i = 0; i < restrictedSegments.Count; i++)
            {
                var segment = restrictedSegments[i];
                _plate.OutsideProfile.BattenQ.EndOffset.X = 0;
                // Splitting at every crossing with the face edges and cut edges gives pieces that
                // alternate between inside and outside the face.
                var intersectionPoints = segment.IntersectionPointsWith(allSegments, false, GeometryTolerance.Graphics)
                    .ToList();
                if (intersectionPoints.Any())
                {
                    // Sorting from StartPoint puts the crossings in order along the line, so
                    // consecutive points pair into pieces.
                    intersectionPoints = intersectionPoints.SortPoints(_input.PickerInput.StartPoint);
                    var linkedSegments = intersectionPoints.ToLinkedSegmentList(false);
                    foreach (var segment3 in linkedSegments)
                    {
                        if (_input.ViewModel.General.Openings.Any())
                        {
                            var closestOpening = _input.ViewModel.General.Openings.Aggregate((s1, s2) =>
                                s1.Contour.DistanceTo(segment3.Origin) < s2.Contour.DistanceTo(segment3.Origin)
                                    ? s1
                                    : s2);
                            var closestOpeningDistance =
                                closestOpening.Contour.DistanceTo(segment3.PositiveEnd);
                            if (closestOpeningDistance < 10)
                            {
                                _plate.OutsideProfile.BattenQ.EndOffset.X = 0;
                            }
                        }

                        // Only pieces whose origin lies on the face, within 0.01, become battens.
                        // Pieces inside an opening or beyond the outline are skipped.
                        var distance = restrictedFace.DistanceTo(segment3.Origin);
                        if (distance < 0.01)
                        {
                            // The first and last battens are shifted by half the size difference
                            // to the frame's StartQ. For example, a batten height of 50 and a
                            // StartQ width of 45 give -2.5 on the first line and +2.5 on the last.
                            // With a single line, the second assignment wins and it gets +2.5.
                            var beamHeightDifference =
                                Math.Abs(_plate.OutsideProfile.BattenQ.GetHeight() -
                                         _input.ViewModel.General.Frame.StartQ.GetWidth());
                            // DepthOffset is reset for each piece so that an outer-line shift does
                            // not carry over to inner lines.
                            _plate.OutsideProfile.BattenQ.DepthOffset = 0;
                            if (i == 0)
                            {
                                _plate.OutsideProfile.BattenQ.DepthOffset = -(beamHeightDifference * 0.5);
                            }

                            if (i == restrictedSegments.Count - 1)
                            {
                                _plate.OutsideProfile.BattenQ.DepthOffset = beamHeightDifference * 0.5;
                            }


                            var newSegment = segment3;
                            var parallelSegment = allSegments.Aggregate((s1, s2) =>
                                s1.DistanceTo(segment3.PositiveEnd) < s2.DistanceTo(segment3.PositiveEnd) ? s1 : s2);
                            // If the nearest edge at the top is sloped, the top end is lengthened
                            // by 50 and then cut by CreateFitting.
                            if (!parallelSegment.Direction.ParallelTo(_input.PickerInput.AxisX,
                                    GeometryTolerance.Graphics) &&
                                !parallelSegment.Direction.ParallelTo(_input.PickerInput.AxisZ,
                                    GeometryTolerance.Graphics))
                            {
                                newSegment = segment3.ResizeFromBothSides(0, -50);
                            }

                            // Insert reads the shared BattenQ as it is now, so the DepthOffset set
                            // just above applies to this board only.
                            var teklaBoard =
                                _plate.OutsideProfile.BattenQ.Insert(newSegment, _plate.Zone);
                            // Cut planes are needed only when the polygon has a start or end skew.
                            if (_input.ViewModel.General.PolygonGeometry.StartSkew.HasValue ||
                                _input.ViewModel.General.PolygonGeometry.EndSkew.HasValue)
                            {
                                CreateFitting(restrictedFace, newSegment, teklaBoard);
                            }
                        }
                    }
                }
                else
                {
                    intendedSegmentIndexes.Add(i);
                }
            }

            // Padding with zeros lets indexes 1 and 3 be read. The padding stays in the plate's
            // OutsideOffsets list.
            while (_plate.OutsideOffsets.Count < 4)
            {
                _plate.OutsideOffsets.Add(0);
            }

            // Index 1 of OutsideOffsets shifts the other stanchion lines toward -AxisX, and index
            // 3 shifts the first line toward +AxisX.
            var plusOffset = _plate.OutsideOffsets[1];
            var minusOffset = _plate.OutsideOffsets[3];

            for (int k = 0; k < intendedSegmentIndexes.Count; k++)
            {
                var index = intendedSegmentIndexes[k];
                var segment = restrictedSegments[index];
                _plate.OutsideProfile.BattenQ.DepthOffset = 0;
                // The first sorted line is moved by minusOffset and gets the negative
                // half-difference depth offset, like the first batten in the main loop.
                if (index == 0)
                {
                    segment = segment.Translate(minusOffset * _input.PickerInput.AxisX);
                    var intersections =
                        StanchionHelper.FindIntersections(segment, _input.ViewModel.General.PolygonGeometry);
                    // These crossings use the other mode flag of IntersectionPointsWith than the
                    // main loop. The stanchion and battens for this line appear only when
                    // crossings are found.
                    var intersectionPoints = segment.IntersectionPointsWith(allSegments, true, GeometryTolerance.Graphics).ToList();
                    if (intersectionPoints.Any())
                    {
                        // For the first line the stanchion is inserted only when the shifted line
                        // crosses the face edges, and this insert gets no polygon fitting.
                        _input.ViewModel.General.Frame.StanchionQ.Insert(intersections, _plate.Zone);
                        intersectionPoints =
                            intersectionPoints.SortPoints(_input.PickerInput.StartPoint);
                        var linkedSegments =
                            intersectionPoints.ToLinkedSegmentList(false);
                        foreach (var linkedSegment in linkedSegments)
                        {
                            var beamHeightDifference =
                                Math.Abs(_plate.OutsideProfile.BattenQ.GetHeight() -
                                         _input.ViewModel.General.Frame.StartQ.GetWidth());
                            _plate.OutsideProfile.BattenQ.DepthOffset = -(beamHeightDifference * 0.5);
                            var teklaBoard =
                                _plate.OutsideProfile.BattenQ.Insert(linkedSegment, _plate.Zone);
                            if (_input.ViewModel.General.PolygonGeometry.StartSkew.HasValue ||
                                _input.ViewModel.General.PolygonGeometry.EndSkew.HasValue)
                            {
                                CreateFitting(restrictedFace, linkedSegment, teklaBoard);
                            }
                        }
                    }
                }
                else if (index == 1)
                {
                    segment = segment.Translate(plusOffset * -_input.PickerInput.AxisX);
                    var intersections =
                        StanchionHelper.FindIntersections(segment, _input.ViewModel.General.PolygonGeometry);
                    // For this line, and for every later one in the else branch, the stanchion and
                    // its fitting at the intersection's positive end are inserted whether or not
                    // any batten pieces follow.
                    var stanchionBoard =
                        _input.ViewModel.General.Frame.StanchionQ.Insert(intersections, _plate.Zone);
                    _input.ViewModel.General.PolygonGeometry.InsertFitting(_input, stanchionBoard,
                        intersections.PositiveEnd);

                    var intersectionPoints = segment.IntersectionPointsWith(allSegments, true, GeometryTolerance.Graphics).ToList();
                    if (intersectionPoints.Any())
                    {
                        intersectionPoints =
                            intersectionPoints.SortPoints(_input.PickerInput.StartPoint);
                        var linkedSegments =
                            intersectionPoints.ToLinkedSegmentList(false);
                        foreach (var linkedSegment in linkedSegments)
                        {
                            _plate.OutsideProfile.BattenQ.DepthOffset = 0;
                            var beamHeightDifference =
                                Math.Abs(_plate.OutsideProfile.BattenQ.GetHeight() -
                                         _input.ViewModel.General.Frame.StartQ.GetWidth());
                            // Battens on lines other than the first take the positive
                            // half-difference, the same as the last line in the main loop.
                            _plate.OutsideProfile.BattenQ.DepthOffset = beamHeightDifference * 0.5;
                            var teklaBoard =
                                _plate.OutsideProfile.BattenQ.Insert(linkedSegment, _plate.Zone);
                            if (_input.ViewModel.General.PolygonGeometry.StartSkew.HasValue ||
                                _input.ViewModel.General.PolygonGeometry.EndSkew.HasValue)
                            {
                                CreateFitting(restrictedFace, linkedSegment, teklaBoard);
                            }
                        }
                    }
                }
                else
                {
                    segment = segment.Translate(plusOffset * -_input.PickerInput.AxisX);
                    var intersections =
                        StanchionHelper.FindIntersections(segment, _input.ViewModel.General.PolygonGeometry);
                    var stanchionBoard =
                        _input.ViewModel.General.Frame.StanchionQ.Insert(intersections, _plate.Zone);
                    _input.ViewModel.General.PolygonGeometry.InsertFitting(_input, stanchionBoard,
                        intersections.PositiveEnd);
                    var intersectionPoints = segment.IntersectionPointsWith(allSegments, true, GeometryTolerance.Graphics).ToList();
                    if (intersectionPoints.Any())
                    {
                        intersectionPoints =
                            intersectionPoints.SortPoints(_input.PickerInput.StartPoint);
                        var linkedSegments =
                            intersectionPoints.ToLinkedSegmentList(false);
                        foreach (var linkedSegment in linkedSegments)
                        {
                            _plate.OutsideProfile.BattenQ.DepthOffset = 0;
                            var beamHeightDifference =
                                Math.Abs(_plate.OutsideProfile.BattenQ.GetHeight() -
                                         _input.ViewModel.General.Frame.StartQ.GetWidth());
                            _plate.OutsideProfile.BattenQ.DepthOffset = beamHeightDifference * 0.5;
                            var teklaBoard =
                                _plate.OutsideProfile.BattenQ.Insert(linkedSegment, _plate.Zone);
                            if (_input.ViewModel.General.PolygonGeometry.StartSkew.HasValue ||
                                _input.ViewModel.General.PolygonGeometry.EndSkew.HasValue)
                            {
                                CreateFitting(restrictedFace, linkedSegment, teklaBoard);
                            }
                        }
                    }
                }
            }
        }
        catch(Exception ex)
        {
            this.LogError("Error in CreateProfiles in OutsideVerticalProfileCreator", ex);
        }

        // The reset runs after the catch as well, so the shared BattenQ never leaves this method
        // with an outer-line depth offset, even when an exception was logged.
        _plate.OutsideProfile.BattenQ.DepthOffset = 0;
    }

    /// <summary>
    /// Cuts the board's top against the nearest non-parallel outline edge within 100 of its
    /// positive end. When both start and end skews exist, it adds a second cut where the batten's
    /// far face meets a different sloped edge.
    /// </summary>
    private void CreateFitting(Face3 contourFace, Segment3 segment3, Beam teklaBoard)
    {
        try
        {
            var autoSegments = contourFace.GetEdgeSegments().ToList();
            var parallelSegments = autoSegments.Where(s =>
                    !s.Direction.ParallelTo(segment3.Direction, GeometryTolerance.Graphics))
                .ToList();


            var skewSegment1 = GetSkewIntersectionSegment(parallelSegments, segment3.PositiveEnd);
            if (skewSegment1 != null)
            {
                // The cut plane passes through the point on the edge closest to the board's top
                // and follows the edge direction, with AxisY as the second axis.
                var pofp = skewSegment1.Value.ClosestPointTo(segment3.PositiveEnd);
                FittingHelper.CreateCutPlane(teklaBoard,
                    pofp, skewSegment1.Value.Direction,
                    _input.PickerInput.AxisY);
            }

            if (_input.ViewModel.General.PolygonGeometry.EndSkew.HasValue &&
                _input.ViewModel.General.PolygonGeometry.StartSkew.HasValue)
            {
                // Shifting by the batten height along the move direction gives the line of the
                // batten's opposite face. Both faces are then projected onto the boundary contour
                // to find which sloped edge each meets.
                var newSegment =
                    segment3.Translate(_plate.OutsideProfile.BattenQ.Height * _moveDirection);
                var projectedSegment1 = newSegment;
                projectedSegment1 = projectedSegment1.GetProjectedSegment(
                    new Face3(_input.ViewModel.General.PolygonGeometry.BoundaryContour));
                var projectedSegment2 = segment3;
                projectedSegment2 = projectedSegment2.GetProjectedSegment(
                    new Face3(_input.ViewModel.General.PolygonGeometry.BoundaryContour));
                var skewSegment2 =
                    GetSkewIntersectionSegment(parallelSegments, projectedSegment1.PositiveEnd);
                var skewSegment3 =
                    GetSkewIntersectionSegment(parallelSegments, projectedSegment2.PositiveEnd);
                if (skewSegment2 != null && skewSegment3 != null)
                {
                    // Different edges mean the batten straddles the corner where two slopes meet,
                    // so the single cut above would leave part of it standing. The far-face line
                    // is lengthened by 500 on each end so that it reaches the second edge, and the
                    // cut is made where the two meet.
                    if (!skewSegment2.Value.Equivalent(skewSegment3.Value))
                    {
                        newSegment = newSegment.ResizeFromBothSides(-500, -500);
                        var p = newSegment.IntersectionWith(skewSegment2.Value,false,GeometryTolerance.Graphics);
                        if (p != null)
                        {
                            FittingHelper.CreateCutPlane(teklaBoard,
                                p.Value, skewSegment2.Value.Direction,
                                _input.PickerInput.AxisY);
                        }
                    }
                }
            }
        }
        catch(Exception ex)
        {
            this.LogError("Error in CreateFitting in OutsideVerticalProfileCreator", ex);
        }
      
    }



    /// <summary>
    /// Returns the edge nearest the point if it lies within 100, and null otherwise. An empty list
    /// also gives null, and on a tie the later edge wins.
    /// </summary>
    private Segment3? GetSkewIntersectionSegment(List<Segment3> skewSegments, Vector3 point)
    {
        try
        {
            if (skewSegments.Any())
            {
                var closestSegment =
                    skewSegments.Aggregate((s1, s2) => s1.DistanceTo(point) < s2.DistanceTo(point) ? s1 : s2);
                var distance = closestSegment.DistanceTo(point);
                if (distance < 100)
                {
                    return closestSegment;
                }
            }
        }
        catch(Exception ex)
        {
            this.LogError("Error in GetSkewIntersectionSegment in OutsideVerticalProfileCreator", ex);
        }

        return null;
    }
}
