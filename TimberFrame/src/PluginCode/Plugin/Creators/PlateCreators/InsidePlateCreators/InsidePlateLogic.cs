/*
 * Builds the inside-layer plates of a timber frame and, when splitting is on, cuts them into
 * sheet-sized pieces. Create offsets the frame outline and stacks the layer on the thickness of
 * earlier inside layers. It then adds the optional frame-edge offset and reads the real face from
 * a temporary Tekla plate with the doors cut out. Next it either inserts one plate and cuts the
 * openings lying on it, or hands the contour to GetSplitContours. That method gathers vertical
 * split segments (stanchion end lines, opening sides, over-wide gaps) and horizontal ones (plate
 * height or manual lines), then runs SplitContourCreator. Every inserted plate is registered in
 * PartTracker under its layer index, and each step catches and logs its own errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.Framework.BaseComparers;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.Statics;
using TimberFrame.PluginCode.Plugin.Trackers;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.InsidePlateCreators
{
    /// <summary>
    /// Builds one inside plate layer; a new instance is made per plate and the fields below are
    /// read by every helper, so Create is the only entry point that needs to be called.
    /// </summary>
    public class InsidePlateLogic : BasePlateCreator
    {
        /// <summary>
        /// Carries the view model (frame, openings, polygon geometry) and the picker axes; AxisX
        /// runs along the wall, AxisY is the layer stacking direction and AxisZ is the height.
        /// </summary>
        private readonly PluginInput _input;
        /// <summary>
        /// The plate definition for this layer; its Contour and HorizontalSplitLines are
        /// overwritten during Create.
        /// </summary>
        private readonly Plate _plate;
        private readonly Frame _frame;
        /// <summary>
        /// Stanchion segments from the plate; GetSplitSegments reads the EndLine and Middle entries
        /// of this list as vertical split candidates.
        /// </summary>
        private readonly List<StanchionSegment> _splitLines;

        public InsidePlateLogic(PluginInput input, Plate plate)
        {
            _input = input;
            _plate = plate;
            // Frame settings decide the split type (flag or opening based), the frame edge option
            // and the list of inside plates used for stacking.
            _frame = input.ViewModel.General.Frame;
            _splitLines = plate.SplitLines;
        }

        /// <summary>
        /// Create inside plate
        /// </summary>
        /// <param name="framePoints"></param>
        public void Create(List<Vector3> framePoints, int index)
        {
            // Everything below is wrapped so that a failure in any step is logged and Create
            // returns without inserting, rather than throwing to the caller.
            try
            {

                // create first inside plate at start from center line or NegativeSide
                var plateContourPoints = new OffsetCreator(framePoints, _plate.GetOffsets(_input), 0).GetPoints();

                // Index is the position of this layer among the frame's inside plates: layer 0
                // sits on the start position, later layers are pushed outward.
                if (index > 0)
                {
                    // Only Inside-side plates are restacked; any other side keeps the contour from
                    // GetOffsets computed above.
                    if (_plate.PlateSide == PlateSide.Inside)
                    {
                        // start always from center line
                        plateContourPoints = new OffsetCreator(framePoints,
                            _plate.GetOffsetsForInsidePlate(_input), 0).GetPoints();

                        // calculate offset, based on thickness +th
                        var insidePlateOffset = _frame.InsidePlates.Take(index).Sum(x => x.PlateQ.Thickness);
                        // The layer is moved along AxisY by the summed thickness of all layers
                        // before it; for index 2 with thicknesses 12 and 18 the shift is 30.
                        plateContourPoints =
                            ExtendVector3List.Translate(plateContourPoints, insidePlateOffset * _input.PickerInput.AxisY);
                    }
                }
                else
                {
                    // Layer 0 of an Inside plate still needs the inside offsets, but no
                    // translation because nothing lies beneath it.
                    if (_plate.PlateSide == PlateSide.Inside)
                    {
                        // start always from center line
                        plateContourPoints = new OffsetCreator(framePoints,_plate.GetOffsetsForInsidePlate(_input), 0).GetPoints();
                    }
                }

                // add extra offsets, created by FrameEdge (optional)
                plateContourPoints = GetFrameEdgeOffset(plateContourPoints);

                // set correct outside face on plate
                plateContourPoints = GetPlateFace(_input, _plate, plateContourPoints);

                /********************************
                 * SPLIT LOGIC
                 * ******************************/
                if (_plate.PlateSplitOption == PlateSplitOption.SplitPlate)
                {
                    // The split contours are computed from the final face contour, after frame
                    // edge and door cut, so pieces never cover the door area.
                    var contours = GetSplitContours(plateContourPoints);

                    /**********************************
                     * CREATE PLATES
                     * *******************************/

                    _plate.Contour = plateContourPoints;
                    // GetBiggestOffset takes the largest SplitLineOffset over all outside and
                    // inside plates plus the opening offsets for this plate, falling back to 1200.
                    var biggestOffset = this.GetBiggestOffset(_plate);

                    // Each split piece becomes its own Tekla part, with the same PlateQ profile
                    // and zone as the unsplit layer.
                    foreach (var contourPointsToAdd in contours)
                    {
                        // PlateQ.Insert receives the piece's points as PolyPointQ objects in the
                        // order GetSplitContours returned them, already oriented against -AxisY.
                        var newPlate = _plate.PlateQ.Insert(contourPointsToAdd.Select(s => new PolyPointQ(s)), _plate.Zone);

                        // for PLATE NUMBERING
                        PartTracker.AddInsidePlateWithIndex(newPlate, index);
                    }

                }



                /**********************
                 * ONE PLATE OPTION & DOOR OPTION
                 * ********************/
                else
                {
                    // standard option without splits, create boolean for door
                    var plate = _plate.PlateQ.Insert(plateContourPoints.Select(s => new PolyPointQ(s)), _plate.Zone);
                    // The layer index is stored with the part so later numbering can group plates
                    // per layer.
                    PartTracker.AddInsidePlateWithIndex(plate, index);

                    // for each door create boolean (for openingplate boolean is done in openingplatecreator)
                    if (_input.ViewModel.General.Openings.Any())
                    {
                        // The face is rebuilt per opening from the same contour, so each opening
                        // is projected onto this layer's own plane.
                        foreach (var opening in _input.ViewModel.General.Openings)
                        {
                            // get face for this facade
                            Face3 plateFace = new Face3(plateContourPoints);

                            // get contour points that are part of this plate
                            List<Vector3> openingContourPointsPlate =
                                opening.Contour.Select(s => plateFace.Plane.ClosestPointTo(s)).ToList();

                            // Each opening corner is first dropped onto the plate plane, then
                            // measured against the plate face.
                            List<double> distances =
                                openingContourPointsPlate.Select(s => plateFace.DistanceTo(s))
                                    .ToList();
                            // The opening is cut only when every projected corner is within 0.01
                            // of the face; the cut depth is three times the plate thickness (36
                            // for a 12 plate) and is passed with Depth.Middle.
                            if (distances.All(s => s < 0.01))
                            {
                                // cut opening from plate
                                CutHelper.CutWithPoints(plate, openingContourPointsPlate, _plate.PlateQ.Thickness * 3, Depth.Middle);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The plate may already be inserted when the error occurs, since logging happens
                // after any of the inserts above.
                this.LogError("Error in Create in InsidePlateLogic", e);
            }
        }

        /// <summary>
        /// The plate's contour split into plates, for the inside and the outside layers: at the
        /// split lines, the openings' sides, in gaps wider than a plate, at the plate height or the
        /// manual horizontal lines; each piece faces -AxisY, slivers are left out. The doors are cut
        /// out of the contour first (GetPlateFace).
        /// </summary>
        public List<List<Vector3>> GetSplitContours(List<Vector3> plateContourPoints)
        {
            // Collected split pieces that survived orientation and sliver filtering; an error in
            // any helper leaves its part of the segment list empty rather than aborting.
            var returnContours = new List<List<Vector3>>();
            // set segments for split creation
            var splitSegments = this.GetSplitSegments(plateContourPoints, _plate);
            
            // for each opening 
            var openingPoints = GetOpeningPoints(_input, _plate, plateContourPoints);
            // Window and other opening sides are added first and door sides second; both calls do
            // nothing unless the frame split type is OpeningBased.
            AddOpeningSplitSegments(_plate, openingPoints, splitSegments);

            // for each DOOR
            var openingDoorPoints = GetOpeningDoorPoints(_input, _plate, plateContourPoints);
            // Doors are also cut out in GetPlateFace, so their sides here only steer where split
            // lines fall around the door gap.
            AddOpeningSplitSegments(_plate, openingDoorPoints, splitSegments);

            // remove dubbles
            splitSegments = splitSegments.Distinct(new Segment3Comparer()).ToList();

            // check if width is not too wide
            splitSegments = this.CheckSegmentsAgainstMaxWidth(splitSegments);

            // extend all segments
            splitSegments = splitSegments.Select(s => s.ResizeFromBothSides(-1500, -1500)).ToList();

            // Horizontal lines are computed after the vertical segments are final, because the
            // opening-based branch intersects level lines with splitSegments.
            var horizontalSplitSegments = GetHorizontalSplitLine(_plate, plateContourPoints, openingPoints, splitSegments);

            // Manual lines are taken at their stored length; automatic ones get the same -1500 per
            // end resize as the vertical segments.
            if (_plate.ManualHorizontalSplitLines)
            {
                // hulplijnen for towards OOP / button
                splitSegments.AddRange(horizontalSplitSegments);
            }
            else
            {
                // extend all segments
                horizontalSplitSegments = horizontalSplitSegments.Select(s => s.ResizeFromBothSides(-1500, -1500)).ToList();
                splitSegments.AddRange(horizontalSplitSegments);
            }



            // set if plates are flag based or door based
            var flagBased = _frame.PlateSplitType == PlateSplitType.FlagBased;

            // override the flag logic if there are no openings present in model
            if (!_input.ViewModel.General.Openings.Any())
            {
                // Without any openings the split always runs flag based, whatever the frame
                // setting says.
                flagBased = true;
            }

            // actual clipper logic
            var horizontalSplitLineOffset = _plate.SplitLineOffset;
            // SplitContourCreator receives the plate contour, opening contours, all vertical and
            // horizontal segments, the gap width and the plate height; the pieces come from
            // GetContours.
            var splitContourCreator = new SplitContourCreator(plateContourPoints, openingPoints, splitSegments, horizontalSplitLineOffset, flagBased,
                _plate.PlateHeight);
            var contours = splitContourCreator.GetContours();

            
            
            // Each piece is copied before reorienting, so the list produced by the creator is left
            // as it was.
            foreach (var contourPoints in contours)
            {
                // orient contour points to the plate direction
                var contourPointsToAdd = new List<Vector3>(contourPoints);
                // Pieces whose face normal does not equal -AxisY are turned counter-clockwise,
                // giving every plate the same facing as the face chosen in GetPlateFace.
                if (!new Face3(contourPoints).Normal.Equivalent(-_input.PickerInput.AxisY))
                {
                    // ToCounterClockWiseDirection is applied to the copy, and the empty offset
                    // list in the next call only reorders the points.
                    contourPointsToAdd = contourPointsToAdd.ToCounterClockWiseDirection();
                }

                // reorder for extensions
                contourPointsToAdd = new OffsetCreator(contourPointsToAdd, new List<double>(), 0).GetPoints();

                // skip plates that are humongous small and appear double in some occasions
                if (contourPointsToAdd.Count == 4)
                {
                    // Only four-point pieces are tested: if the shortest edge is 20 or less, for
                    // example an 18 by 2400 strip, the piece is dropped.
                    var minSegmentLength = contourPointsToAdd.ToLinkedSegmentList().Min(s => s.Length());
                    // Pieces with more than four points are kept whatever their edge lengths.
                    if (minSegmentLength <= 20) continue;
                }

                returnContours.Add(contourPointsToAdd);
            }

            return returnContours;
        }

        /// <summary>
        /// Get door segments for hardcoded clipper
        /// </summary>
        /// <param name="plateContourPoints"></param>
        /// <returns></returns>
        private List<Segment3> GetDoorSegments(List<Vector3> plateContourPoints)
        {
            // Vertical door segments for the split; an empty list comes back for flag-based
            // frames, on failure, or when no door exists.
            List<Segment3> returnSegments = new List<Segment3>();

            try
            {
                // Only opening-based frames use door sides as split lines.
                if (_frame.PlateSplitType != PlateSplitType.OpeningBased) return returnSegments;

                foreach (var opening in _input.ViewModel.General.Openings)
                {
                    // Windows are skipped here; only WindowType.Door openings contribute segments.
                    if (opening.WindowType == WindowType.Door)
                    {
                        // bovenste en onderste lijn
                        var doorContourPoints = opening.Contour;

                        // get door contour points for this plate (could be different plates)
                        doorContourPoints = doorContourPoints.Select(s => new Face3(plateContourPoints).Plane.ClosestPointTo(s)).ToList();

                        // make bigger, more fuzzy with clipper
                        var pointsForBiggerShape = new List<double>() { -200 };
                        // The -200 offset is the same widening GetPlateFace applies before cutting
                        // doors, so the segments line up with the door cut.
                        doorContourPoints = new OffsetCreator(doorContourPoints, pointsForBiggerShape).GetPoints();

                        // offset with material play
                        doorContourPoints = new OffsetCreator(doorContourPoints, opening.WindowFrame.GetExtraMaterialPlayOffsets()).GetPoints();

                        // offset with plate deduction for each zone
                        if (_plate.Zone == Zone.MinOne)
                        {
                            // Each zone has its own plate deduction around openings; a zone other
                            // than the three listed gets no deduction.
                            doorContourPoints = new OffsetCreator(doorContourPoints, opening.PlateOffsetsZoneMinOne).GetPoints();
                        }
                        if (_plate.Zone == Zone.MinTwo)
                        {
                            doorContourPoints = new OffsetCreator(doorContourPoints, opening.PlateOffsetsZoneMinTwo).GetPoints();
                        }
                        if (_plate.Zone == Zone.MinThree)
                        {
                            doorContourPoints = new OffsetCreator(doorContourPoints, opening.PlateOffsetsZoneMinThree).GetPoints();
                        }


                        // The door contour is read as four linked segments; entries 1 and 3 are
                        // treated as the door's sides.
                        var segments = doorContourPoints.ToLinkedSegmentList();

                        // linker en rechterlijnen
                        Segment3 left = segments[1];
                        // Indexes 1 and 3 rely on the offset contour keeping the same point order
                        // as opening.Contour.
                        Segment3 right = segments[3];

                        // Each side gets a twin shifted by the split gap, so the plate edge and
                        // the gap edge both become split lines.
                        double gap = _plate.SplitLineOffset;

                        returnSegments.Add(left);
                        returnSegments.Add(right);
                        // Left is shifted along +AxisX and right along -AxisX; with a gap of 4
                        // each side produces a pair 4 apart.
                        returnSegments.Add(left.Translate(gap * _input.PickerInput.AxisX));
                        returnSegments.Add(right.Translate(gap * -_input.PickerInput.AxisX));
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in GetDoorSegments in InsidePlateLogic", e);
            }


            return returnSegments;
        }


        /// <summary>
        /// Check segments on theirs (gap) width, skip easy case of horizontal and vertical
        /// </summary>
        /// <param name="splitSegments"></param>
        /// <returns></returns>
        private List<Segment3> CheckSegmentsAgainstMaxWidth(List<Segment3> splitSegments)
        {
            try
            {
                // Nothing is added when the plate has no split lines, because the extra line is
                // always taken from that list.
                if (!_plate.SplitLines.Any()) return splitSegments;
                // Plates that lead the stanchion layout keep their segments as given.
                if (_plate.LeadingPlateForStanchions) return splitSegments;

                // The projection plane has AxisY as normal and passes through the first segment;
                // an empty list makes First() throw, and the catch returns the list unchanged.
                var plane = new Plane3(_input.PickerInput.AxisY, splitSegments.First().Origin);

                // handmatige toevoeging vertical splitlines
                var orderedSegments = new List<Segment3>(splitSegments)
                {
                    new Segment3(_input.ViewModel.General.PolygonGeometry.BoundaryContour[0], _input.ViewModel.General.PolygonGeometry.BoundaryContour[3]),
                    new Segment3(_input.ViewModel.General.PolygonGeometry.BoundaryContour[1], _input.ViewModel.General.PolygonGeometry.BoundaryContour[2]) 
                };

                // get orderd list of segments (most left first)
                orderedSegments = orderedSegments.OrderBy(s => s.Origin.X).ToList();

                // Neighbouring pairs are compared in X order, with the two boundary edges (corners
                // 0 to 3 and 1 to 2) added as outer limits so the end bays are checked too.
                for (int i = 0; i < orderedSegments.Count - 1; i++)
                {
                    Segment3 currentLine = orderedSegments[i];
                    Segment3 nextLine = orderedSegments[i + 1];

                    // The distance between two neighbouring segments is the gap one plate would
                    // have to span.
                    var distance = currentLine.DistanceTo(nextLine);

                    // With PlateWidth 1200 a gap of 1250 exceeds 1220 and gets an extra line,
                    // while a gap of 1210 does not.
                    if (distance > _plate.PlateWidth + 20)
                    {
                        // The centre segment starts at currentLine's origin, so the nearest split
                        // line is chosen relative to that point.
                        var centerLine = new Segment3(currentLine.Origin, nextLine.Origin);

                        // get split line
                        if (_plate.SplitLines.Any())
                        {
                            if (_plate.SplitLines.Any())
                            {
                                // Aggregate keeps whichever split line lies closer to the point,
                                // ending with the single nearest one.
                                var closeSplitLine = _plate.SplitLines.Aggregate((s1, s2) =>
                                {
                                    return s1.GetSegment().DistanceTo(centerLine.Origin) < s2.GetSegment().DistanceTo(centerLine.Origin) ? s1 : s2;
                                });

                                // The chosen line is flattened onto the AxisY plane before being
                                // added to splitSegments, not to orderedSegments, so later pairs
                                // are not re-measured.
                                var extraSegment = closeSplitLine.GetSegment().GetProjectedSegment(plane);

                                // add split line
                                splitSegments.Add(extraSegment);
                            }
                        }
                    }
                }

                return splitSegments;
            }
            catch (Exception e)
            {
                this.LogError("Error in CheckSegmentsAgainstMaxWidth in InsidePlateLogic", e);
            }

            return splitSegments;
        }

        /// <summary>
        /// Add manhole holes as openings
        /// </summary>
        /// <param name="plate"></param>
        /// <param name="openingPoints"></param>
        /// <param name="splitSegments"></param>
        private void AddOpeningSplitSegments(Plate plate, List<List<Vector3>> openingPoints,
            List<Segment3> splitSegments)
        {
            try
            {
                // Flag-based frames ignore openings here; opening-based frames get four lines per
                // opening.
                if (_frame.PlateSplitType == PlateSplitType.OpeningBased)
                {
                    foreach (var penetration in openingPoints)
                    {
                        var lineSegmentList = penetration.ToLinkedSegmentList();
                        // Segment 3 and segment 1 of each opening contour are used, resized by
                        // -5000 per end, which the existing note reads as five metres.
                        var topLine = lineSegmentList[3].ResizeFromBothSides(-5000, -5000); // 5 meter on each site
                        var bottomLine = lineSegmentList[1].ResizeFromBothSides(-5000, -5000);

                        var horizontalSplitLineOffset = plate.SplitLineOffset;

                        splitSegments.Add(topLine);
                        splitSegments.Add(bottomLine);
                        // Each line gets a twin shifted by SplitLineOffset, the top one along
                        // +AxisX and the bottom one along -AxisX, leaving a gap beside the
                        // opening.
                        splitSegments.Add(topLine.Translate(horizontalSplitLineOffset * _input.PickerInput.AxisX));
                        splitSegments.Add(bottomLine.Translate(horizontalSplitLineOffset * -_input.PickerInput.AxisX));
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in AddOpeningSplitSegments in InsidePlateLogic", e);
            }
        }

        /// <summary>
        /// Option in front-ui for keep frame edge element on top
        /// </summary>
        /// <param name="plateContourPoints"></param>
        /// <returns></returns>
        private List<Vector3> GetFrameEdgeOffset(List<Vector3> plateContourPoints)
        {
            try
            {
                // The plate contour is returned unchanged when the frame edge option is off.
                if (!_frame.FrameEdge.Create)
                {
                    return plateContourPoints;
                }

                // A top edge shorter than 10 is treated as a sloped facade: a warning is logged
                // and the contour is not changed.
                if (_input.ViewModel.General.PolygonGeometry.TopSegment.Length() < 10)
                {
                    this.LogWarning("Keep in bovenzijde element wordt niet ondersteund in combinatie met schuine gevels.");
                    return plateContourPoints;
                }


                // One offset per contour edge, all zero to start, so only the bottom edge moves.
                var offsets = new List<double>();
                while (offsets.Count < 4)
                {
                    offsets.Add(0);
                }

                var height = _frame.FrameEdge.Height;

                // The frame edge height goes into slot 2 of the four edge offsets, for example 45
                // moves that edge by 45.
                offsets[2] = height; // set offset at bottom

                // If OffsetCreator throws, the catch below returns the contour from before the
                // offset.
                return new OffsetCreator(plateContourPoints, offsets).GetPoints();
            }
            catch (Exception e)
            {
                this.LogError("Error in GetFrameEdgeOffset in InsidePlateLogic", e);
            }

            return plateContourPoints;
        }

        /// <summary>
        /// Get correct part of plate normal 
        /// </summary>
        /// <param name="pluginInput"></param>
        /// <param name="contourPoints"></param>
        /// <param name="plateContourPoints"></param>
        /// <returns></returns>
        public List<Vector3> GetPlateFace(PluginInput pluginInput, Plate contourPoints, List<Vector3> plateContourPoints)
        {
            try
            {
                // CREATE TEMP CONTOUR BECAUSE OUTSIDE IS NOT REALIABLE
                var plate = new ContourPlate();
                // The temporary plate is inserted in the model only to obtain a solid; the profile
                // PL10 gives it a thickness so it has faces.
                plate.Name = "STEEN";
                plate.Profile.ProfileString = $"PL10";
                plate.Class = "2";
                plate.Position.Depth = Position.DepthEnum.FRONT;

                foreach (var bottomPoint in plateContourPoints)
                {
                    plate.AddContourPoint(new ContourPoint(bottomPoint.ToPoint(), null));
                }
                // The plate must be inserted before booleans can attach to it and before its solid
                // can be read.
                plate.Insert();

                // GET OPENING CONTOURS IF DOORS ARE AVAILABLE
                var contours = GetOpeningDoorPoints(_input, _plate, plateContourPoints);
                foreach (var contour in contours)
                {
                    // make bigger, more fuzzy with clipper
                    var pointsForBiggerShape = new List<double>() { -200 };
                    // Each door contour is widened by the same -200 offset as in GetDoorSegments
                    // before it is used as the cutting body.
                    var contourPointsBigger = new OffsetCreator(contour, pointsForBiggerShape).GetPoints();
                    // CREATE BOOLEAN

                    var platecontour = new ContourPlate();
                    platecontour.Name = "STEEN";
                    platecontour.Profile.ProfileString = $"PL30";
                    platecontour.Class = "BlOpCl";
                    platecontour.Position.Depth = Position.DepthEnum.MIDDLE;

                    foreach (var bottomPoint in contourPointsBigger)
                    {
                        platecontour.AddContourPoint(new ContourPoint(bottomPoint.ToPoint(), null));
                    }
                    // The cutting plate uses PL30 and middle depth so it passes through the 10
                    // thick temporary plate.
                    platecontour.Insert();

                    BooleanPart b = new BooleanPart()
                    {
                        Father = plate,
                        OperativePart = platecontour
                    };
                    // The boolean keeps the cut on the father plate; the operative plate is
                    // deleted only when the boolean inserted.
                    if (b.Insert())
                    {
                        platecontour.Delete();
                    }
                }


                // GET SOLID
                var plateSolid = plate.GetObjectSolid();

                // GET FACE FROM SOLID
                var faces = plateSolid.GetSolidFaces().ToList();

                // The face whose normal matches -AxisY is the outside face the rest of the code
                // works with; if none matches, the input contour is returned.
                var contourFace = faces.FirstOrDefault(s => s.Normal.Equivalent(-_input.PickerInput.AxisY, false));
                // The temporary plate is deleted only inside this branch.
                if (contourFace != null)
                {
                    // CLEAN UP
                    plate.Delete();

                    var facePoints = contourFace.Points.ToList();
                    // Face points are moved back onto the original contour plane, removing the
                    // small offset caused by the solid's thickness.
                    facePoints = facePoints.Select(s => new Face3(plateContourPoints).Plane.ClosestPointTo(s)).ToList();
                    // Points are reordered from the picker start point along AxisX so later
                    // offsets and edge indexes line up with the other contours.
                    facePoints = facePoints.GetReorderedPointsInDirection(_input.PickerInput.StartPointForReordering, _input.PickerInput.AxisX);
                    plateContourPoints = facePoints;
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in GetPlateFace in InsidePlateLogic", e);
            }

            // On failure or when no matching face is found the caller gets plateContourPoints as
            // passed in.
            return plateContourPoints;
        }

        /// <summary>
        /// Calculate max offset for opening plates
        /// </summary>
        /// <param name="plate"></param>
        /// <returns></returns>
        private double GetBiggestOffset(Plate plate)
        {
            try
            {
                var offsets = new List<double>();

                // Each plate group contributes only its largest SplitLineOffset, so for outside 4
                // and 6 and inside 3 the candidates are 6 and 3.
                if (_input.ViewModel.General.Frame.OutsidePlates.Any())
                {
                    var max =_input.ViewModel.General.Frame.OutsidePlates.Max(s => s.SplitLineOffset);
                    offsets.Add(max);
                }

                if (_input.ViewModel.General.Frame.InsidePlates.Any())
                {
                    var max = _input.ViewModel.General.Frame.InsidePlates.Max(s => s.SplitLineOffset);
                    offsets.Add(max);
                }

                if (_input.ViewModel.General.Openings.Any())
                {
                    var allOffsetPlates = new List<double>();
                    foreach (var opening in _input.ViewModel.General.Openings)
                    {
                        // Opening offsets are read through GetPlateOffsets for this plate, and
                        // only non-empty lists are added.
                        if (opening.GetPlateOffsets(plate).Any())
                        {
                            allOffsetPlates.AddRange(opening.GetPlateOffsets(plate));
                        }
                    }

                    if (allOffsetPlates.Any())
                    {
                        var max = allOffsetPlates.Max();
                        offsets.Add(max);
                    }

                }

                // The answer is the maximum over all collected candidates, for example 6 against
                // opening offsets of 15 gives 15.
                if (offsets.Any())
                {
                    var max = offsets.Max();

                    return max;
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in GetBiggestOffset in InsidePlateLogic", e);
            }

            // 1200 is returned when there are no plates or openings to measure, or when an error
            // was logged.
            return 1200;
        }

        /// <summary>
        /// Get horizontal splitlines based on height of plate
        /// </summary>
        /// <param name="plate"></param>
        /// <param name="plateContourPoints"></param>
        /// <param name="openingPoints"></param>
        /// <param name="splitSegments"></param>
        /// <returns></returns>
        private List<Segment3> GetHorizontalSplitLine(Plate plate, List<Vector3> plateContourPoints, List<List<Vector3>> openingPoints, List<Segment3> splitSegments)
        {
            // Collected horizontal split segments; each level adds a line and a copy shifted
            // SplitLineOffset up along AxisZ.
            var segments = new List<Segment3>();

            try
            {
                // A null list is replaced by an empty one so the manual branch can loop over it.
                if (plate.HorizontalSplitLines == null) plate.HorizontalSplitLines = new List<StanchionSegment>();

                // Manual mode takes the stored lines as they are, adding only the gap twin for
                // each one.
                if (plate.ManualHorizontalSplitLines)
                {
                    foreach (var segment in plate.HorizontalSplitLines)
                    {
                        var awsome = segment.GetSegment();
                        // The twin is shifted along +AxisZ, above the stored line.
                        var awsome2 = segment.GetSegment().Translate(plate.SplitLineOffset * _input.PickerInput.AxisZ);
                        segments.Add(awsome);
                        segments.Add(awsome2);
                    }
                }
                else
                {
                    // Automatic mode resets the stored lines, so lines from an earlier run are
                    // discarded.
                    plate.HorizontalSplitLines = new List<StanchionSegment>();

                    // Boundary points 0 to 1 give the base line that is moved up, and 0 to 3 gives
                    // the height that is divided.
                    var plateLines = plateContourPoints.GetBoundaryPoints();
                    var segment = new Segment3(plateLines[0], plateLines[1]);

                    // calculate how often it should loop
                    var totalLength = new Segment3(plateLines[0], plateLines[3]).Length().Round(0);
                    var amount = 1;
                    try
                    {
                        // Levels come from whole plate heights: a height of 5000 with PlateHeight
                        // 2400 gives floor(2.08) = 2, so lines at 2400 and 4800.
                        amount = (int)Math.Floor(totalLength / plate.PlateHeight);

                    }
                    catch (Exception)
                    {
                    }

                    // The loop starts at 1 so the first line sits one plate height above the base,
                    // never on it.
                    for (int i = 1; i < amount + 1; i++)
                    {
                        var totalOffset = plate.PlateHeight * i;
                        var floor1 = segment.Translate(totalOffset * _input.PickerInput.AxisZ);
                        var floor1Offset = floor1.Translate(plate.SplitLineOffset * _input.PickerInput.AxisZ);

                        // The stored manual line replaces the computed level only in manual mode;
                        // otherwise the stored list is set to this level's line.
                        if (plate.ManualHorizontalSplitLines)
                        {
                            if (plate.HorizontalSplitLines.Any())
                            {
                                var first = plate.HorizontalSplitLines.First();
                                floor1 = new Segment3(first.NegativeEnd, first.PositiveEnd);
                            }
                        }
                        else
                        {
                            // The list is replaced on every level, so after the loop it holds the
                            // last level plus any pieces added for that level.
                            plate.HorizontalSplitLines = new List<StanchionSegment>() { new StanchionSegment(floor1) };
                        }

                        // Flag-based frames, and opening-based frames without openings, keep each
                        // full level line.
                        if (_frame.PlateSplitType == PlateSplitType.OpeningBased)
                        {
                            if (openingPoints.Any())
                            {
                                foreach (var penetration in openingPoints)
                                {
                                    // get opening (but bigger) and compare with floor 1, get intersection points
                                    var offsets = new List<double>() { -5000, 0, -5000, 0 };
                                    // The opening is offset by -5000 on its first and third edges
                                    // and 0 on the others before testing where the level line
                                    // meets it.
                                    var opening = new OffsetCreator(penetration, offsets).GetPoints();

                                    // Crossings with the offset opening decide where the level
                                    // line is broken; the false argument is passed through to
                                    // IntersectionPointsWith.
                                    var intersectionPoints = floor1.IntersectionPointsWith(
                                        opening.ToLinkedSegmentList(),
                                        false).ToList();

                                    if (intersectionPoints.Any())
                                    {
                                        // add positive and negative
                                        intersectionPoints.Insert(0, floor1.NegativeEnd);
                                        // Both ends of the level line are added to the crossings,
                                        // so the sorted points cover the whole line.
                                        intersectionPoints.Insert(0, floor1.PositiveEnd);

                                        // Sorting from NegativeEnd orders the points along the
                                        // line, and consecutive points form its pieces.
                                        var sortedPoints = intersectionPoints.SortPoints(floor1.NegativeEnd);
                                        var sortedSetments = sortedPoints.ToLinkedSegmentList(false);

                                        foreach (var opwerwer in sortedSetments)
                                        {
                                            // Make sure plate is inside contourpoints
                                            var distanceFromOpening = opening.DistanceTo(opwerwer.Origin);
                                                
                                            // Only pieces starting more than 1 from the offset
                                            // opening are kept, each with its twin shifted up by
                                            // SplitLineOffset.
                                            if (distanceFromOpening > 1)
                                            {
                                                segments.Add(opwerwer);
                                                segments.Add(opwerwer.Translate(plate.SplitLineOffset * _input.PickerInput.AxisZ));

                                                // For the first kept piece the level line is also
                                                // cut at every vertical split segment, and those
                                                // pieces are stored on the plate.
                                                if (sortedSetments.IndexOf(opwerwer) == 0)
                                                {
                                                    // 2e convert from floor1 line to floor2 lines
                                                    var intersectionPoints2 = floor1.IntersectionPointsWith(splitSegments,
                                                        includeOutsideSegmentPoints: false).ToList();
                                                    // The ends are added at both sides of the crossings
                                                    // here, without sorting, so the pieces follow the
                                                    // order the crossings were returned in.
                                                    intersectionPoints2.Insert(0, floor1.NegativeEnd);
                                                    intersectionPoints2.Add(floor1.PositiveEnd);

                                                    var intersectionPointSegmentslist = intersectionPoints2.ToLinkedSegmentList(false);
                                                    foreach (var floor2 in intersectionPointSegmentslist)
                                                    {
                                                        // These stored pieces are what HorizontalSplitLines
                                                        // holds for later use, not the segments returned by
                                                        // this method.
                                                        plate.HorizontalSplitLines.Add(new StanchionSegment(floor2));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // normal add
                                segments.Add(floor1);
                                segments.Add(floor1Offset);
                            }
                        }
                        else
                        {
                            // normal add
                            segments.Add(floor1);
                            segments.Add(floor1Offset);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in GetHorizontalSplitLine in InsidePlateLogic", e);
            }

            return segments;
        }

        /// <summary>
        /// Every end line of a stanchion is used as split segment
        /// </summary>
        /// <param name="plateContourPoints"></param>
        /// <param name="plate"></param>
        /// <returns></returns>
        private List<Segment3> GetSplitSegments(List<Vector3> plateContourPoints, Plate plate)
        {
            List<Segment3> returnSegments = new List<Segment3>();

            try
            {
                // Without stanchion split lines no vertical segments come from stanchions.
                if (!_splitLines.Any()) return returnSegments;

                // Only EndLine stanchions are used here, each one standing for a plate joint.
                var endLines = _splitLines
                    .Where(s => s.StanchionPosition == StanchionPosition.EndLine).ToList();
                var lineSegments = endLines.Select(s => s.GetSegment()).ToList();

                var finalSegments = new List<Segment3>();
                var gap = plate.SplitLineOffset * 0.5;
                foreach (var segment in lineSegments)
                {
                    var awsome = segment.Translate(gap * -_input.PickerInput.AxisX);
                    var awsome2 = segment.Translate(gap * _input.PickerInput.AxisX);
                    finalSegments.Add(awsome);
                    finalSegments.Add(awsome2);
                }

                // With StartWithHalfPlate the shifted pairs are replaced by the unshifted Middle
                // stanchion lines.
                if (plate.StartWithHalfPlate)
                {
                    // also ADD MIDDLE
                    endLines = _splitLines
                        .Where(s => s.StanchionPosition == StanchionPosition.Middle).ToList();
                    // The Middle lines are not shifted by the gap, unlike the EndLine pairs above.
                    finalSegments = endLines.Select(s => s.GetSegment()).ToList();
                }

                if (_input.ViewModel.General.Openings.Any())
                {
                    // Only flag-based frames drop segments inside openings; opening-based frames
                    // keep them all.
                    if (_frame.PlateSplitType != PlateSplitType.OpeningBased)
                    {
                        // CHECK IF SPLIT SEGMENT IS INSIDE OPENING
                        var finalSegList = new List<Segment3>();
                        foreach (var segment in finalSegments)
                        {
                            // Aggregate finds the opening whose contour lies nearest the segment
                            // origin, and only that one is tested.
                            var opening = _input.ViewModel.General.Openings.Aggregate((s1, s2) =>
                            {
                                return s1.Contour.DistanceTo(segment.Origin) < s2.Contour.DistanceTo(segment.Origin)
                                    ? s1
                                    : s2;

                            });

                            // The opening contour is offset with a third argument of 25, giving a
                            // margin around the opening.
                            var offsetOpening = new OffsetCreator(opening.Contour, new List<double>(), 25).GetPoints();
                            var lineExtended = segment
                                .GetProjectedSegment(new Face3(offsetOpening)).ResizeFromBothSides(-1000, -1000);

                            var intersections = lineExtended.IntersectionPointsWith(offsetOpening.ToLinkedSegmentList(), false);
                            // A lengthened segment crossing the offset opening exactly twice runs
                            // through it and is dropped; any other count keeps the segment.
                            if (intersections.Count() == 2)
                            {
                                // INSIDE THE OPENING
                            }
                            else
                            {
                                finalSegList.Add(segment);
                            }
                        }

                        finalSegments = finalSegList;
                    }
                }

                // rotate wrong segments
                var finalSegments3 = finalSegments.Select(s => s.GetProjectedSegment(new Face3(plateContourPoints))).ToList();

                // set chronologically
                var finalSetments2 = finalSegments3.SortSegments(_input.ViewModel.General.PolygonGeometry.PolygonContour[0]);

                // The segments were projected onto the plate face and sorted starting at
                // PolygonContour[0] before being added here.
                returnSegments.AddRange(finalSetments2);

            }
            catch (Exception e)
            {
                this.LogError("Error in GetSplitSegments in InsidePlateLogic", e);
            }

            // An exception leaves the list empty, so no vertical segments come from stanchions for
            // this plate.
            return returnSegments;
        }

    }
}
