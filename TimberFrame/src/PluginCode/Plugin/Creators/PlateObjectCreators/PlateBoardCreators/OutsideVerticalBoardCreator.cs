/*
 * Places outside boards on one plate of a timber frame wall and inserts them into the Tekla model
 * as beams. Create builds the plate contour from the picked points, shifts it outward past the
 * outside layers listed before this plate, and subtracts the openings as holes. It then calls
 * ByDistanceWithRest for the board lines, CreateProfiles to clip them, and CreateBoardInOpening or
 * CreateSingleProfile to insert, split and cut each board, with CreateFitting and
 * CreateCutPlaneIfNeeded trimming the ends. CreateExtraBattenProfiles runs last and adds battens
 * along the lines where long boards are joined. Every method logs its own exceptions instead of
 * throwing, so a failing step leaves whatever was already inserted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateBoardCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators;
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.PluginCode.Plugin.Statics;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateBoardCreators
{
    public class OutsideVerticalBoardCreator : OutsideProfileCreator
    {
        /// <summary>
        /// Holds the picker axes, the view model with openings and polygon geometry, and the
        /// frame's list of outside plates; every method reads its axes from here.
        /// </summary>
        protected readonly PluginInput _input;
        protected readonly Plate _plate;
        /// <summary>
        /// Raw contour points of the plate before any offsets; only Create reads them.
        /// </summary>
        private readonly List<Vector3> _points;
        /// <summary>
        /// Position of this plate in the frame's OutsidePlates list; the first Take(_index) entries
        /// of that list are the layers that lie under this one.
        /// </summary>
        private readonly int _index;
        /// <summary>
        /// Direction in which board lines are stacked; the board's long edges run across it, along
        /// its cross product with AxisY.
        /// </summary>
        protected readonly UnitVector3 _moveDirection;

        /// <summary>
        /// Same instance as _plate.OutsideBoard, so changes made here to Depth or DepthOffset
        /// change the plate's own board settings.
        /// </summary>
        protected readonly OutsideBoard _board;

        /// <summary>
        /// Public entry for vertical boards: chains with AxisX as the stacking direction, so board
        /// lines step sideways and run along the cross product of AxisX and AxisY.
        /// </summary>
        public OutsideVerticalBoardCreator(PluginInput input, Plate plate, List<Vector3> points, int index)
            : this(input, plate, points, index, input.PickerInput.AxisX)
        {
            // Runs after the chained constructor has set _board, so the default board is already
            // in place when the plate had none.
            if (_board.BoardQ.Depth != Depth.Behind)
            {
                this.LogWarning("To make a good calculation the depht must be set to Behind. This is adjusted in the code in OutsideHorizontalBoardCreator");
            }

            // Forced to Behind every time, even after the warning, because the offsets below are
            // measured from that depth.
            _board.BoardQ.Depth = Depth.Behind;
        }

        /// <summary>
        /// Boards stacked along moveDirection from their reference line (the horizontal boards:
        /// rows stacked up), keeping their depth.
        /// </summary>
        protected OutsideVerticalBoardCreator(PluginInput input, Plate plate, List<Vector3> points, int index, UnitVector3 moveDirection)
        {
            _input = input;
            _plate = plate;
            _points = points;
            _index = index;

            // Writes the default back into the plate, so the plate keeps it after this creator is
            // gone.
            if (_plate.OutsideBoard == null)
            {
                _plate.OutsideBoard = OutsideBoard.GetDefault();
            }

            _moveDirection = moveDirection;
            _board = _plate.OutsideBoard;

            // A missing or zero maximum length is stored on the plate as 2700; CreateSingleProfile
            // and CreateExtraBattenProfiles both split and place joints at this value.
            if (plate.MaxProfileLength < 1)
            {
                plate.MaxProfileLength = 2700;
            }
        }

        /// <summary>
        /// Runs the whole layout for this plate; any exception is logged and the method returns, so
        /// callers see no failure.
        /// </summary>
        public void Create()
        {
            try
            {
                // Two offset passes: first the plate's general offsets for this input, then its
                // outside offsets, both applied to the raw points.
                var plateContourPoints = new OffsetCreator(_points, _plate.GetOffsets(_input), 0).GetPoints();
                plateContourPoints = new OffsetCreator(plateContourPoints, _plate.OutsideOffsets, 0).GetPoints();

                // The first plate sits directly on the frame; later plates move outward by the
                // total build-up of the layers before them in the list.
                if (_index > 0)
                {
                    // Only earlier entries count, so the list order in the frame decides how far
                    // this plate is pushed out.
                    var platesBelow = _input.ViewModel.General.Frame.OutsidePlates.Take(_index).ToList();
                    var offsetMove = 0.0;
                    var plates = platesBelow.Where(s => s.ObjectPlateType == ObjectPlateType.Plate).ToList();
                    var profiles1 = platesBelow.Where(s => s.ObjectPlateType == ObjectPlateType.ProfileHorizontal)
                        .ToList();
                    var profiles2 = platesBelow.Where(s => s.ObjectPlateType == ObjectPlateType.ProfileVertical)
                        .ToList();
                    var boards1 = platesBelow.Where(s => s.ObjectPlateType == ObjectPlateType.BoardHorizontal).ToList();
                    var boards2 = platesBelow.Where(s => s.ObjectPlateType == ObjectPlateType.BoardVertical).ToList();

                    // Example: one plate of thickness 22 and one horizontal profile with batten
                    // width 45 below give offsetMove 67, and the contour moves 67 along -AxisY.
                    if (plates.Any())
                    {
                        offsetMove += plates.Sum(x => x.PlateQ.Thickness);
                    }

                    if (profiles1.Any() || profiles2.Any())
                    {
                        offsetMove += profiles1.Sum(x => x.OutsideProfile.BattenQ.GetWidth());
                        offsetMove += profiles2.Sum(x => x.OutsideProfile.BattenQ.GetWidth());
                    }

                    // Board layers add their batten width too, read from OutsideProfile, not their
                    // board height.
                    if (boards1.Any() || boards2.Any())
                    {
                        offsetMove += boards1.Sum(x => x.OutsideProfile.BattenQ.GetWidth());
                        offsetMove += boards2.Sum(x => x.OutsideProfile.BattenQ.GetWidth());
                    }

                    plateContourPoints = plateContourPoints.Translate(offsetMove * -_input.PickerInput.AxisY);
                }
                
                // Reordering from the fixed start point along AxisX makes Points[0], Points[1] and
                // so on predictable, which ByDistanceWithRest and CreateProfiles rely on.
                plateContourPoints =
                    plateContourPoints.GetReorderedPointsInDirection(_input.PickerInput.StartPointForReordering,
                        _input.PickerInput.AxisX);

                var plateFace = new Face3(plateContourPoints);

                var restrictedList = new List<Face3>();

                // Each opening becomes a hole: its contour is projected onto the plate plane and
                // offset by the negated plate offsets for this plate.
                foreach (var opening in _input.ViewModel.General.Openings)
                {
                    var openingContour =
                        opening.Contour.Select(s => plateFace.Plane.ClosestPointTo(s)).ToList();

                    var offsets = opening.GetPlateOffsets(_plate).Select(s => -s).ToList();

                    openingContour = new OffsetCreator(openingContour, offsets, 0).GetPoints();

                    restrictedList.Add(new Face3(openingContour));
                }

                // Outer contour with the openings as cuts; everything below clips boards against
                // this face.
                var restrictedFace = new Face3(plateContourPoints, restrictedList);

                // Cross product of the stacking direction with AxisY gives the direction in which
                // each board line runs.
                var moveDistance = _moveDirection.UnitCross(_input.PickerInput.AxisY);

                // Only ByDistanceWithRest creates boards; any other option skips the boards but
                // still adds the extra battens below.
                switch (_board.DistanceOption)
                {
                    case DistanceBoardOption.ByDistanceWithRest:
                        ByDistanceWithRest(moveDistance, _moveDirection, restrictedFace);
                        break;
                }

                CreateExtraBattenProfiles(plateContourPoints, restrictedFace);
            }
            catch (Exception e)
            {
                this.LogError("Error in Create in OutsideVerticalBoardCreator", e);
            }
        }

        /// <summary>
        /// Adds battens on the plate below along the two lines, one MaxProfileLength above the top
        /// edge and one below the bottom edge, where CreateSingleProfile joins long boards, so each
        /// joint has support.
        /// </summary>
        protected virtual void CreateExtraBattenProfiles(List<Vector3> plateContourPoints, Face3 restrictedFace)
        {
            try
            {
                // Builds the polygon contour again from the view model, reordered from its own
                // first point; at least four points are needed because indexes 0 to 3 are read.
                var contour = _input.ViewModel.General.PolygonGeometry.PolygonContour.GetBoundaryPoints();
                contour = contour.GetReorderedPointsInDirection(_input.ViewModel.General.PolygonGeometry.PolygonContour[0],
                    _input.PickerInput.AxisX);

                contour = new OffsetCreator(contour, _plate.OutsideOffsets, 0).GetPoints();

                // The top edge runs from contour[0] to contour[1] and the bottom edge from
                // contour[3] to contour[2], so both point the same way.
                var centerSegment = new Segment3(contour[0], contour[1]);
                var centerSegment2 = new Segment3(contour[3], contour[2]);

                // Length of the side edge from contour[0] to contour[3]; a joint line is only
                // worth a batten while it lies within this height.
                var skewDistance = new Segment3(contour[0], contour[3]).Length().Round();

                var segment3Above = centerSegment.Translate(_plate.MaxProfileLength * _input.PickerInput.AxisZ);
                var segment3BelowZ = centerSegment2.Translate(_plate.MaxProfileLength * -_input.PickerInput.AxisZ);

                // Looked up by reference in the frame list; a plate not in the list gives -1 and,
                // like the first plate, gets no extra battens.
                var index = _input.ViewModel.General.Frame.OutsidePlates.IndexOf(_plate);
                if (index > 0)
                {
                    var plateBelow = _input.ViewModel.General.Frame.OutsidePlates[index - 1];
                    // Cloned so that setting Depth to Middle does not change the batten settings
                    // stored on the plate below.
                    var batten = plateBelow.OutsideProfile.BattenQ.Clone();
                    batten.Depth = Depth.Middle;

                    // Both joint lines are projected onto this plate's contour and then pushed one
                    // batten width along AxisY, out to the batten layer.
                    segment3Above = segment3Above.GetProjectedSegment(new Face3(plateContourPoints));
                    segment3Above = segment3Above.Translate(batten.GetWidth() * _input.PickerInput.AxisY);

                    segment3BelowZ = segment3BelowZ.GetProjectedSegment(new Face3(plateContourPoints));
                    segment3BelowZ = segment3BelowZ.Translate(batten.GetWidth() * _input.PickerInput.AxisY);




                    var distAbove = DistanceSegment3.DistanceTo(centerSegment, segment3Above.Origin).Round();
                    var distBelow = DistanceSegment3.DistanceTo(centerSegment, segment3BelowZ.Origin).Round();

                    // Walks the battens already placed on the plate below, starting at its
                    // StartOffset; a joint line within one batten height of any of them needs no
                    // extra batten.
                    var distance = plateBelow.OutsideProfile.StartOffset;
                    var insertAbove = true;
                    var insertBelow = true;
                    // The position is compared before the next distance is added, so with
                    // StartOffset 100 and Distances 600, 600 the checked positions are 100 and
                    // 700.
                    foreach (var t in plateBelow.OutsideProfile.Distances)
                    {
                        var abs1 = Math.Abs(distAbove - distance);
                        var abs2 = Math.Abs(distBelow - distance);

                        distance += t;

                        if (abs1 < batten.GetHeight())
                        {
                            insertAbove = false;
                        }

                        if (abs2 < batten.GetHeight())
                        {
                            insertBelow = false;
                        }
                    }


                    // Both joint lines are only added when the upper one lies inside the plate
                    // height; distBelow is not compared here.
                    if (distAbove < skewDistance)
                    {
                        // Edges of the openings are added to the outer edges so that each joint
                        // line is split where it crosses a hole.
                        var edgesSegments = restrictedFace.GetEdgeSegments().ToList();
                        edgesSegments.AddRange(restrictedFace.GetCutEdgeSegments());

                        if (insertAbove)
                        {

                            // The line is projected onto the plate face, split at every edge it
                            // crosses, and the pieces are ordered from its negative end.
                            var segments = segment3Above.GetProjectedSegment(restrictedFace);
                            var list = segments.IntersectionPointsWith(edgesSegments).ToList();
                            list = list.SortPoints(segment3Above.NegativeEnd);
                            var segments1 = list.ToLinkedSegmentList();

                            foreach (var item in segments1)
                            {
                                var distance1 = DistanceFace3.DistanceTo(restrictedFace, item.Origin);

                                // Pieces whose midpoint lies one unit or more away from the
                                // restricted face are skipped; the rest get a batten.
                                if (distance1 < 1)
                                {
                                    // Piece ends are pulled back onto the joint line itself so the
                                    // batten lies exactly on it.
                                    var start = DistanceSegment3.ClosestPointTo(segment3Above, item.NegativeEnd);
                                    var end = DistanceSegment3.ClosestPointTo(segment3Above, item.PositiveEnd);

                                    var seg = new Segment3(start, end);

                                    var beam = batten.Insert(seg, _plate.Zone);

                                    // Passing true makes CreateFitting shift the skew edge by 50
                                    // before fitting the batten end.
                                    CreateFitting(restrictedFace, seg, beam, true);
                                }
                            }

                        }

                        if (insertBelow)
                        {

                            var segments = segment3BelowZ.GetProjectedSegment(restrictedFace);

                            // Unlike the upper line, the lower line is resized by -500 at each end
                            // before it is intersected with the edges.
                            var segments2 = segments.ResizeFromBothSides(-500, -500);

                            var list = segments2.IntersectionPointsWith(edgesSegments).ToList();
                            list = list.SortPoints(segment3BelowZ.NegativeEnd);
                            var segments1 = list.ToLinkedSegmentList();

                            foreach (var item in segments1)
                            {
                                var distance1 = DistanceFace3.DistanceTo(restrictedFace, item.Origin);

                                if (distance1 < 1)
                                {
                                    var start = DistanceSegment3.ClosestPointTo(segment3BelowZ, item.NegativeEnd);
                                    var end = DistanceSegment3.ClosestPointTo(segment3BelowZ, item.PositiveEnd);

                                    var seg = new Segment3(start, end);

                                    var beam = batten.Insert(seg, _plate.Zone);

                                    CreateFitting(restrictedFace, seg, beam, true);
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateExtraBattenProfiles in OutsideVerticalBoardCreator", e);
            }
        }



        /// <summary>
        /// Builds the board lines from the spacing list and hands them to CreateProfiles. Points[0]
        /// and Points[1] of the reordered face are the two reference corners; each is shifted along
        /// moveDirection by the start and end offsets.
        /// </summary>
        protected virtual void ByDistanceWithRest(UnitVector3 otherDirection, UnitVector3 moveDirection, Face3 restrictedFace)
        {
            try
            {

                var pointsPlate = restrictedFace.Points.ToList();

                var topLine = pointsPlate[0];
                topLine += _board.StartOffset * moveDirection;
                // 50000 long so the line runs past the whole plate; CreateProfiles projects and
                // clips it.
                var seg1 = new Segment3(topLine, otherDirection, 50000);

                var bottomline = pointsPlate[1];
                bottomline += _board.EndOffset * moveDirection;
                var seg2 = new Segment3(bottomline, otherDirection, 50000);

                // Available span: distance between the two offset reference lines plus one board
                // height.
                var distance = DistanceSegment3.DistanceTo(seg1, seg2.Origin) + _board.BoardQ.Height;
                var profileSegments = new List<Segment3>();

                // The running total starts at the first spacing, so that spacing is counted once
                // more than it is used; an empty list throws here and is logged, and no boards are
                // made.
                var restDistance = _board.Distances.First();

                // Example: span 2000 and Distances 600, 600, 600, 600 give lines at 600 and 1200,
                // and the third step stops because 1800 + 600 exceeds 2000.
                foreach (var item in _board.Distances)
                {
                    if (restDistance + item > distance)
                    {
                        break;
                    }

                    // Lines build on one another: each is the previous line moved by the current
                    // spacing, so the first line sits one spacing past the start offset, not at
                    // it.
                    seg1 = seg1.Translate(item * moveDirection);
                    profileSegments.Add(seg1);

                    restDistance += item;
                }

                // Only the outer edges are used, not the opening edges, so each line is split only
                // at the plate contour here.
                var allSegments = restrictedFace.GetEdgeSegments().ToList();

                CreateProfiles(restrictedFace, profileSegments, allSegments);
            }
            catch (Exception e)
            {
                this.LogError("Error in ByDistanceWithRest in OutsideVerticalBoardCreator", e);
            }
        }

        /// <summary>
        /// Turns each board line into boards clipped to the plate. The board at the start edge is
        /// placed separately with index -1; the others take their line's index, which decides where
        /// long boards are joined.
        /// </summary>
        private void CreateProfiles(Face3 restrictedFace, List<Segment3> profileSegments, List<Segment3> allSegments)
        {
            try
            {
                // Each line is projected onto the plate face and resized by -250 at each end
                // before its intersections are taken.
                var segments = profileSegments.Select(s =>
                    s.GetProjectedSegment(restrictedFace).ResizeFromBothSides(-250, -250)).ToList();

                // The start edge runs from the first to the last contour point; the board is
                // placed along that edge moved by StartOffset along AxisX, with the unmoved edge
                // as its end line.
                var verticalEndLine = new Segment3(restrictedFace.Points[0], restrictedFace.Points.Last());
                var verticalEndLineMoved = verticalEndLine.Translate(_board.StartOffset * _input.PickerInput.AxisX);

                CreateSingleProfile(restrictedFace, verticalEndLineMoved, verticalEndLine, -1);

                // The edge from Points[1] to Points[2] is the end line checked by
                // CreateCutPlaneIfNeeded for every other board.
                var horizontalEndLine = new Segment3(restrictedFace.Points[1], restrictedFace.Points[2]);

                for (var index = 0; index < segments.Count; index++)
                {
                    var segment = segments[index];
                    var points = segment.IntersectionPointsWith(allSegments).ToList();


                    if (points.Any())
                    {
                        // Sorting from the picker start point keeps the pieces in order along the
                        // line before they are paired into segments.
                        points = points.SortPoints(_input.PickerInput.StartPoint);

                        var segmentsProfiles = points.ToLinkedSegmentList();

                        foreach (var item in segmentsProfiles)
                        {
                            var pointDistance = new Face3(restrictedFace.Points).DistanceTo(item.Origin);

                            // Only pieces whose midpoint lies on the outer contour face, within
                            // 0.01, become boards; pieces outside the plate are dropped.
                            if (pointDistance < 0.01)
                            {
                                // With openings present the board is first checked against the
                                // nearest opening; otherwise it is inserted whole.
                                if (restrictedFace.Cuts.Any())
                                {
                                    CreateBoardInOpening(restrictedFace, item, horizontalEndLine, index);
                                }
                                else
                                {
                                    CreateSingleProfile(restrictedFace, item, horizontalEndLine, index);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateProfiles in OutsideVerticalBoardCreator", e);
            }

            // Placed after the catch so the depth offset is reset even when an error was logged
            // above.
            _board.BoardQ.DepthOffset = 0;
        }

        /// <summary>
        /// Decides how a board near an opening is split by checking both long edges of the board
        /// against the edges of the nearest opening.
        /// </summary>
        private void CreateBoardInOpening(Face3 restrictedFace, Segment3 profileSegment, Segment3 endLine,
            int profileIndex)
        {
            try
            {
                var leftSegment = profileSegment;
                // Second long edge of the board, one board height along AxisX, so the checks cover
                // the board's full width.
                var rightSegment = profileSegment.Translate(_board.BoardQ.Height * _input.PickerInput.AxisX);

                // Picks the cut closest to the board line's midpoint; the caller only gets here
                // when the face has cuts, so Aggregate has at least one element.
                var areaFace = restrictedFace.Cuts.Aggregate((s1, s2) =>
                    s1.DistanceTo(leftSegment.Origin) < s2.DistanceTo(leftSegment.Origin) ? s1 : s2);

                var points1 = leftSegment.IntersectionPointsWith(areaFace.GetEdgeSegments()).ToList();
                var points2 = rightSegment.IntersectionPointsWith(areaFace.GetEdgeSegments()).ToList();

                // Only the right edge touches the opening, so the board is kept whole and
                // CreateSingleProfile cuts the opening out of it.
                if (points1.Count == 0 && points2.Any())
                {
                    CreateSingleProfile(restrictedFace, profileSegment, endLine, profileIndex);
                }
                else if (points1.Any() && points2.Any())
                {
                    // Two crossings on the left edge: with both line ends added, the sorted points
                    // are start, hole entry, hole exit, end, giving one board before the hole and
                    // one after it.
                    if (points1.Count == 2)
                    {
                        points1.Insert(0, profileSegment.NegativeEnd);
                        points1.Add(profileSegment.PositiveEnd);

                        var sorted = points1.SortPoints(profileSegment.NegativeEnd);

                        var firstSegment = new Segment3(sorted[0], sorted[1]);

                        CreateSingleProfile(restrictedFace, firstSegment, endLine, profileIndex);

                        var secondSegment = new Segment3(sorted[2], sorted[3]);

                        CreateSingleProfile(restrictedFace, secondSegment, endLine, profileIndex);
                    }
                    else if (points1.Count == 1)
                    {
                        points1.Insert(0, profileSegment.NegativeEnd);
                        points1.Add(profileSegment.PositiveEnd);

                        var sorted = points1.SortPoints(profileSegment.NegativeEnd);

                        var firstSegment = new Segment3(sorted[1], sorted[2]);

                        CreateSingleProfile(restrictedFace, firstSegment, endLine, profileIndex);
                    }
                }
                else if (points1.Any() && points2.Count == 0)
                {
                    CreateSingleProfile(restrictedFace, profileSegment, endLine, profileIndex);
                }
                else
                {
                    CreateSingleProfile(restrictedFace, profileSegment, endLine, profileIndex);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateBoardInOpening in OutsideVerticalBoardCreator", e);
            }
        }

        /// <summary>
        /// Inserts one board, or two when it is longer than the plate's maximum length. Segments
        /// shorter than 10 are skipped so slivers left by clipping make no beams.
        /// </summary>
        private void CreateSingleProfile(Face3 restrictedFace, Segment3 profileSegment, Segment3 endLine,
            int profileIndex)
        {
            try
            {
                if (profileSegment.Length() < 10)
                {
                    return;
                }

                // Example: a 4000 board with maximum 2700 gets a default split at 2700 from its
                // negative end along AxisZ, leaving 1300; the joint may still move below.
                if (profileSegment.Length().Round() > _plate.MaxProfileLength)
                {
                    var seg1 = new Segment3(profileSegment.NegativeEnd,
                        profileSegment.NegativeEnd + _plate.MaxProfileLength * _input.PickerInput.AxisZ);
                    var seg2 = new Segment3(seg1.PositiveEnd, profileSegment.PositiveEnd);

                    var contour = _input.ViewModel.General.PolygonGeometry.PolygonContour.GetBoundaryPoints();
                    contour = new OffsetCreator(contour, _plate.OutsideOffsets, 0).GetPoints();

                    contour = contour.GetReorderedPointsInDirection(_input.ViewModel.General.PolygonGeometry.PolygonContour[0],
                        _input.PickerInput.AxisX);

                    // The two joint lines are rebuilt here from the polygon contour, matching the
                    // lines where CreateExtraBattenProfiles places its battens.
                    var centerSegment = new Segment3(contour[0], contour[1]);
                    var centerSegment2 = new Segment3(contour[3], contour[2]);

                    var segment3Above = centerSegment.Translate(_plate.MaxProfileLength * _input.PickerInput.AxisZ);
                    var segment3BelowZ = centerSegment2.Translate(_plate.MaxProfileLength * -_input.PickerInput.AxisZ);

                    // Plane through both joint lines; the board is projected onto it so it can be
                    // intersected with them.
                    var face = new Face3(new List<Vector3>()
                    {
                        segment3Above.NegativeEnd,
                        segment3Above.PositiveEnd,
                        segment3BelowZ.PositiveEnd,
                        segment3BelowZ.NegativeEnd
                    }).Plane;

                    var segment3 = profileSegment.GetProjectedSegment(face);
                    
                    // Odd indexes, and -1 because -1 % 2 is -1 in C#, join at the upper line; even
                    // indexes join at the lower one, so neighbouring boards have staggered joints.
                    if (profileIndex % 2 != 0)
                    {
                        var intersectionPoint = segment3.IntersectionWith(segment3Above);

                        // With no intersection the default split at MaxProfileLength stays in
                        // place.
                        if (intersectionPoint != null)
                        {
                            seg1 = new Segment3(profileSegment.NegativeEnd,
                                DistanceSegment3.ClosestPointTo(profileSegment, intersectionPoint.Value));
                            seg2 = new Segment3(
                                DistanceSegment3.ClosestPointTo(profileSegment, intersectionPoint.Value),
                                profileSegment.PositiveEnd);
                        }
                    }
                    else
                    {
                        var intersectionPoint = segment3.IntersectionWith(segment3BelowZ);

                        if (intersectionPoint != null)
                        {
                            seg1 = new Segment3(profileSegment.NegativeEnd,
                                DistanceSegment3.ClosestPointTo(profileSegment, intersectionPoint.Value));
                            seg2 = new Segment3(
                                DistanceSegment3.ClosestPointTo(profileSegment, intersectionPoint.Value),
                                profileSegment.PositiveEnd);
                        }
                    }


                    var beam1 = _board.BoardQ.Insert(seg1, _plate.Zone);
                    var direction = -_input.PickerInput.AxisY;
                    // The split path switches the cut direction only for indexes above 2, while
                    // the whole-board path below switches it for any index above 0.
                    if (profileIndex > 2)
                    {
                        direction = _input.PickerInput.AxisY;
                    }

                    CreateCutPlaneIfNeeded(seg1, endLine, beam1, direction);
                    CreateFitting(restrictedFace, seg1, beam1);

                    // Each half is cut by the opening holes already stored in the restricted face.
                    foreach (var item in restrictedFace.Cuts)
                    {
                        CutHelper.CutWithPoints(beam1, item.Points.ToList(), 100, Depth.Middle);
                    }

                    var beam2 = _board.BoardQ.Insert(seg2, _plate.Zone);
                    CreateCutPlaneIfNeeded(seg2, endLine, beam2, direction);
                    CreateFitting(restrictedFace, seg2, beam2);

                    foreach (var item in restrictedFace.Cuts)
                    {
                        CutHelper.CutWithPoints(beam2, item.Points.ToList(), 100, Depth.Middle);
                    }
                }
                else
                {
                    var direction = -_input.PickerInput.AxisY;

                    // The start-edge board with index -1 and the first line with index 0 keep
                    // -AxisY; all later lines use AxisY.
                    if (profileIndex > 0)
                    {
                        direction = _input.PickerInput.AxisY;
                    }

                    var beam = _board.BoardQ.Insert(profileSegment, _plate.Zone);

                    CreateFitting(restrictedFace, profileSegment, beam);
                    CreateCutPlaneIfNeeded(profileSegment, endLine, beam, direction);

                    // A whole board is cut by each opening, projected onto the restricted face's
                    // plane and offset by the negated plate offsets as in Create, but with 200
                    // instead of 100.
                    foreach (var opening in _input.ViewModel.General.Openings)
                    {
                        var openingContour =
                            opening.Contour.Select(s => restrictedFace.Plane.ClosestPointTo(s)).ToList();

                        var offsets = opening.GetPlateOffsets(_plate).Select(s => -s).ToList();

                        openingContour = new OffsetCreator(openingContour, offsets, 0).GetPoints();

                        CutHelper.CutWithPoints(beam, openingContour, 200, Depth.Middle);
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateSingleProfile in OutsideVerticalBoardCreator", e);
            }
        }

        /// <summary>
        /// Fits a board's positive end to a nearby edge of the contour that is not parallel to the
        /// board, and adds a cut plane where the board's two long edges end at different edges of
        /// the boundary.
        /// </summary>
        protected void CreateFitting(Face3 contourFace, Segment3 segment3, Beam teklaBoard, bool moveSkewSegment = false)
        {
            try
            {
                // Get skew cut
                var largeEdgeSegments = contourFace.GetEdgeSegments().ToList();
                // Edges parallel to the board cannot trim its end, so they are left out before the
                // nearest one is chosen.
                var centerSegments = largeEdgeSegments
                    .Where(s => !s.Direction.ParallelTo(segment3.Direction)).ToList();

                var endFitting = GetSkewIntersectionSegment(centerSegments, segment3.PositiveEnd);
                if (endFitting != null)
                {
                    var segmentEnd = endFitting.Value;

                    // Used for the extra battens: the edge is shifted 50 along the cross product
                    // of its direction and AxisY before the fitting point is taken.
                    if (moveSkewSegment)
                    {
                        var moveDir = endFitting.Value.Direction.UnitCross(_input.PickerInput.AxisY);
                        segmentEnd = endFitting.Value.Translate(moveDir * 50);
                    }

                    var pointEnd = DistanceSegment3.ClosestPointTo(segmentEnd, segment3.PositiveEnd);

                    FittingHelper.CreateFitting(teklaBoard, pointEnd, segmentEnd.Direction, _input.PickerInput.AxisY);
                }

                // Checked only when both a start skew and an end skew are set.
                if (_input.ViewModel.General.PolygonGeometry.EndSkew.HasValue &&
                    _input.ViewModel.General.PolygonGeometry.StartSkew.HasValue)
                {
                    //check if start and end have skews
                    var movedSegment = segment3.Translate(_board.BoardQ.Height * _moveDirection);
                    var referenceSegment = segment3;

                    var seg = movedSegment.GetProjectedSegment(
                        new Face3(_input.ViewModel.General.PolygonGeometry.BoundaryContour));
                    var seg1 = referenceSegment.GetProjectedSegment(
                        new Face3(_input.ViewModel.General.PolygonGeometry.BoundaryContour));

                    var endFitting1 = GetSkewIntersectionSegment(centerSegments, seg.PositiveEnd);
                    var endFitting2 = GetSkewIntersectionSegment(centerSegments, seg1.PositiveEnd);
                    if (endFitting1.HasValue && endFitting2.HasValue)
                    {
                        // Different nearest edges mean the board's end spans a corner, so a cut
                        // plane is added where the resized moved edge meets the edge found for it.
                        if (!endFitting1.Value.Equivalent(endFitting2.Value))
                        {
                            movedSegment = movedSegment.ResizeFromBothSides(-500, -500);

                            var intersectionPoint = movedSegment.IntersectionWith(endFitting1.Value);

                            if (intersectionPoint != null)
                            {
                                FittingHelper.CreateCutPlane(teklaBoard, intersectionPoint.Value,
                                    endFitting1.Value.Direction, _input.PickerInput.AxisY);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateFitting in OutsideVerticalBoardCreator", e);
            }
        }

        /// <summary>
        /// Adds a cut plane where a short segment across the board at its origin, one board height
        /// along AxisX, crosses the end line; nothing is added when they do not meet.
        /// </summary>
        private void CreateCutPlaneIfNeeded(Segment3 segment3, Segment3 endLine, Beam teklaBoard,
            UnitVector3 directionY)
        {
            try
            {
                var segmentRight = new Segment3(segment3.Origin,
                    segment3.Origin + _board.BoardQ.Height * _input.PickerInput.AxisX);

                var point = segmentRight.IntersectionWith(endLine);

                if (point != null)
                {
                    // The cut plane is defined by the crossing point, the negated direction from
                    // the caller and AxisZ.
                    FittingHelper.CreateCutPlane(teklaBoard, point.Value, -directionY, _input.PickerInput.AxisZ);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateCutPlaneIfNeeded in OutsideVerticalBoardCreator", e);
            }
        }

        /// <summary>
        /// Returns the segment nearest to the point when it lies within 100 of it; returns null for
        /// an empty list, for a farther segment or after a logged error.
        /// </summary>
        private Segment3? GetSkewIntersectionSegment(List<Segment3> skewSegments, Vector3 point)
        {
            try
            {
                if (skewSegments.Any())
                {
                    // With the strict comparison, of two segments at equal distance the later one
                    // in the list is kept.
                    var closest =
                        skewSegments.Aggregate((s1, s2) =>
                            DistanceSegment3.DistanceTo(s1, point) < DistanceSegment3.DistanceTo(s2, point)
                                ? s1
                                : s2);

                    var distance = DistanceSegment3.DistanceTo(closest, point);

                    if (distance < 100)
                    {
                        return closest;
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in GetSkewIntersectionSegment in OutsideVerticalBoardCreator", e);
            }

            return null;
        }
    }
}
