/*
 * Builds the outside nail lines for a timber frame and inserts them as beams. Create first tags
 * the frame's side and edge beams through the TQ_NAIL_TYPE user property, then gathers the center
 * lines of the main part and of the tagged secondaries. It projects those lines onto each created
 * outside plate and clips them to the plate outline. The clipped segments become SingleNailLine
 * entries on the view model's NailLineOutside, which SingleNailLineCreator then turns into parts.
 * Each step catches and logs its own exceptions, so a failure leaves a partial result instead of
 * stopping the run.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.NailLineCreators
{
    public class OutsideNailLineCreator
    {
        private readonly PluginInput _input;
        private readonly NailLine _nailLine;
        private readonly UnitVector3 _directionY;
        private readonly Frame _frame;

        /// <summary>
        /// Creates the default outside settings in the view model when none exist; _nailLine then
        /// refers to that same object, so later changes to its NailLines are written into the view
        /// model.
        /// </summary>
        public OutsideNailLineCreator(PluginInput input)
        {
            _input = input;
            if (_input.ViewModel.General.NailLineOutside == null)
                _input.ViewModel.General.NailLineOutside = NailLine.GetDefaultOutside();

            _frame = _input.ViewModel.General.Frame;
            _nailLine = _input.ViewModel.General.NailLineOutside;
            // Negated picker Y axis; GetBaseNailLines shifts each line by half the plate width
            // along it.
            _directionY = -_input.PickerInput.AxisY;
        }

        public void Create()
        {
            try
            {
                // Runs before the center lines are gathered, since it sets the TQ_NAIL_TYPE values
                // that the secondary filter below reads.
                SetNailLines();

                var nailLines = new List<Segment3>();
                // With no main part found or no assembly, nailLines stays empty, and the base and
                // default lists end up empty too.
                var searchedPart = new Model().SelectModelObject(new Identifier(_input.ViewModel.General.MainPartGuid)) as Part;

                if (searchedPart != null)
                {
                    Assembly assembly = searchedPart.GetAssembly();

                    if (assembly != null)
                    {
                        // When the bottom edge beam is created at the front, the main part's
                        // center line is left out; otherwise it is used as a nail line.
                        if (!_frame.BottomEdgeQ.Create || _frame.BottomEdgeQ.EdgeQLocation != EdgeQLocation.Front)
                            AddCenterLine(searchedPart, nailLines);

                        var allParts = assembly.GetSecondaries().Cast<Part>().ToList();
                        // Only secondaries whose TQ_NAIL_TYPE is non-empty contribute center
                        // lines.
                        var spikeParts = allParts.Where(s => !string.IsNullOrEmpty(s.GetUserAttributeProperty<string>("TQ_NAIL_TYPE"))).ToList();
                        foreach (var part in spikeParts)
                        {
                            AddCenterLine(part, nailLines);
                        }
                    }
                }

                var baseNailLines = GetBaseNailLines(nailLines);

                // Taken together with the next check, the list is regenerated when it is empty or
                // when OverwriteLogic is false; only a non-empty list with OverwriteLogic set
                // survives, and regeneration gives every line a new Guid.
                if (!_nailLine.NailLines.Any())
                    _nailLine.NailLines = GetDefaultLines(baseNailLines);

                if (!_nailLine.OverwriteLogic)
                    _nailLine.NailLines = GetDefaultLines(baseNailLines);

                new SingleNailLineCreator(_input, _nailLine).Create();
            }
            catch (System.Exception e)
            {
                this.LogError("Error in Create in OutsideNailLineCreator", e);
            }
        }

        /// <summary>
        /// Runs the tagging for each of the four frame sides, pairing each side beam with its edge
        /// beam.
        /// </summary>
        private void SetNailLines()
        {
            try
            {
                var model = new Model();
                CorrectNailLineData(model, _frame.BottomQ, _frame.BottomEdgeQ);
                CorrectNailLineData(model, _frame.EndQ, _frame.EndEdgeQ);
                CorrectNailLineData(model, _frame.TopQ, _frame.TopEdgeQ);
                CorrectNailLineData(model, _frame.StartQ, _frame.StartEdgeQ);
            }
            catch (System.Exception e)
            {
                this.LogError("Error in SetNailLines in OutsideNailLineCreator", e);
            }
        }

        /// <summary>
        /// Marks the side beam with TQ_NAIL_TYPE SINGLE. If its edge beam is created at the front,
        /// the edge beam is marked instead and the side beam's value is cleared again, so only one
        /// of the two carries the tag. Missing parts are skipped.
        /// </summary>
        private void CorrectNailLineData(Model model, FrameBeamQ frameQ, FrameBeamQ frameEdgeQ)
        {
            try
            {
                var framePart = model.SelectModelObject(new Identifier(frameQ.Guid)) as Part;
                if (framePart != null)
                    framePart.SetUserProperty("TQ_NAIL_TYPE", "SINGLE");

                if (frameEdgeQ.Create && frameEdgeQ.EdgeQLocation == EdgeQLocation.Front)
                {
                    var edgeQPart = model.SelectModelObject(new Identifier(frameEdgeQ.Guid)) as Part;
                    if (edgeQPart != null)
                        edgeQPart.SetUserProperty("TQ_NAIL_TYPE", "SINGLE");

                    // Same Guid as framePart above; it is selected again to clear the value just
                    // written.
                    var backPart = model.SelectModelObject(new Identifier(frameQ.Guid)) as Part;
                    if (backPart != null)
                        backPart.SetUserProperty("TQ_NAIL_TYPE", string.Empty);
                }
            }
            catch (System.Exception e)
            {
                this.LogError("Error in CorrectNailLineData in OutsideNailLineCreator", e);
            }
        }

        /// <summary>
        /// Turns base segments into SingleNailLine entries; segments parallel to neither the picker
        /// X axis nor the picker Z axis are dropped.
        /// </summary>
        private List<SingleNailLine> GetDefaultLines(List<NailSegment> baseLines)
        {
            var nailLines = new List<SingleNailLine>();
            try
            {
                var horizontalSegments = baseLines
                    .Where(s => s.Segment.Direction.ParallelTo(_input.PickerInput.AxisX, GeometryTolerance.Graphics)).ToList();
                var verticalSegments = baseLines
                    .Where(s => s.Segment.Direction.ParallelTo(_input.PickerInput.AxisZ, GeometryTolerance.Graphics)).ToList();

                foreach (var horizontalSegment in horizontalSegments)
                {
                    // GetOrderedSegment orders the ends against the first point of the polygon
                    // contour before the start and end offsets are applied to them.
                    var orderedSegment = horizontalSegment.Segment.GetOrderedSegment(_input.ViewModel.General.PolygonGeometry.PolygonContour[0]);
                    var resizedSegment =  orderedSegment.ResizeFromBothSides(_nailLine.HorizontalLineStartOffset, _nailLine.HorizontalLineEndOffset);
                    nailLines.Add(new SingleNailLine
                    {
                        Guid = System.Guid.NewGuid(),
                        NegativeEnd = resizedSegment.NegativeEnd,
                        PositiveEnd = resizedSegment.PositiveEnd,
                        HorizontalLinePerpendicularOffset = _nailLine.HorizontalLinePerpendicularOffset,
                        HorizontalLineStartOffset = _nailLine.HorizontalLineStartOffset,
                        HorizontalLineEndOffset = _nailLine.HorizontalLineEndOffset,
                        VerticalLinePerpendicularOffset = _nailLine.VerticalLinePerpendicularOffset,
                        VerticalLineStartOffset = _nailLine.VerticalLineStartOffset,
                        VerticalLineEndOffset = _nailLine.VerticalLineEndOffset,
                        NailLineQ =_nailLine.NailLineQ.CloneLine(),
                        Zone = horizontalSegment.Zone
                    });
                }

                foreach (var verticalSegment in verticalSegments)
                {
                    var orderedSegment = verticalSegment.Segment.GetOrderedSegment(_input.ViewModel.General.PolygonGeometry.PolygonContour[0]);
                    var resizedSegment = orderedSegment.ResizeFromBothSides(_nailLine.VerticalLineStartOffset,
                        _nailLine.VerticalLineEndOffset);
                    nailLines.Add(new SingleNailLine
                    {
                        Guid = System.Guid.NewGuid(),
                        NegativeEnd = resizedSegment.NegativeEnd,
                        PositiveEnd = resizedSegment.PositiveEnd,
                        HorizontalLinePerpendicularOffset = _nailLine.HorizontalLinePerpendicularOffset,
                        HorizontalLineStartOffset = _nailLine.HorizontalLineStartOffset,
                        HorizontalLineEndOffset = _nailLine.VerticalLineEndOffset,
                        VerticalLinePerpendicularOffset = _nailLine.VerticalLinePerpendicularOffset,
                        VerticalLineStartOffset = _nailLine.VerticalLineStartOffset,
                        VerticalLineEndOffset = _nailLine.VerticalLineEndOffset,
                        NailLineQ = _nailLine.NailLineQ.CloneLine(),
                        Zone = verticalSegment.Zone
                    });
                }
            }
            catch (System.Exception e)
            {
                this.LogError("Error in GetDefaultLines in OutsideNailLineCreator", e);
            }

            return nailLines;
        }

        /// <summary>
        /// Projects the gathered center lines onto every created outside plate that has
        /// CreateNailLines set and clips them to the plate outline, returning one NailSegment per
        /// clipped line with that plate's zone.
        /// </summary>
        private List<NailSegment> GetBaseNailLines(List<Segment3> nailLines)
        {
            var possibleLines = new List<NailSegment>();
            try
            {
                for (int i = 0; i < _input.ViewModel.General.Frame.OutsidePlates.Count; i++)
                {
                    var plate = _input.ViewModel.General.Frame.OutsidePlates[i];
                    if (!plate.PlateQ.Create)
                        continue;

                    if (!plate.CreateNailLines)
                        continue;

                    // Looks up the tracked plate parts for this index; a null result skips the
                    // plate.
                    var t = PartTracker.GetOutsidePlateByIndex(i);
                    if (t == null)
                        continue;

                    foreach (ContourPlate plate1 in t)
                    {
                        // Half of the plate's WIDTH attribute, used for the final shift along
                        // _directionY; for example, a WIDTH of 12 moves each line by 6.
                        var plateWidth = 0.5 * plate1.GetAttributeProperty<double>("WIDTH");
                        var calculatedContour = plate1.GetCenterLine(false).Cast<Point>().ToVector3List();
                        var plateFace = new Face3(calculatedContour);
                        // plateFace keeps the original outline for distance checks, while the
                        // contour and its segments are replaced by the outline offset by -5.
                        calculatedContour = new OffsetCreator(calculatedContour, new List<double>(), -5).GetPoints();
                        var contourSegments = calculatedContour.ToLinkedSegmentList(true, true);
                        var plateFace2 = new Face3(calculatedContour);
                        // Projects each center line onto the face of the offset contour.
                        var nailSegments = nailLines.Select(s => s.GetProjectedSegment(plateFace2)).ToList();
                        var toHandleSegments = new List< Segment3 >();
                        // A projected line is kept when it crosses the offset outline, or when its
                        // origin or either end lies within 0.01 of the original plate face; the
                        // else-if chain adds each line at most once.
                        foreach (var nailSegment in nailSegments)
                        {
                            var intersections = nailSegment.IntersectionPointsWith(contourSegments, false).ToList();
                            if (intersections.Any())
                            {
                                toHandleSegments.Add(nailSegment);
                            }
                            else if (plateFace.DistanceTo(nailSegment.Origin) < 0.01)
                            {
                                toHandleSegments.Add(nailSegment);
                                
                            }
                            else if (plateFace.DistanceTo(nailSegment.NegativeEnd) < 0.01)
                            {
                                toHandleSegments.Add(nailSegment);
                                
                            }
                            else if (plateFace.DistanceTo(nailSegment.PositiveEnd) < 0.01)
                            {
                                toHandleSegments.Add(nailSegment);
                            }
                        }

                        foreach (var toHandleSegment in toHandleSegments)
                        {
                            // Resized by -500 at both ends before intersecting with the outline;
                            // the clipped segment is built only when exactly two intersections
                            // result, so lines with none or with more are dropped.
                            var scaledSegment = toHandleSegment.ResizeFromBothSides(-500, -500);
                            var newIntersections = scaledSegment.IntersectionPointsWith(contourSegments, false).ToList();
                            if (newIntersections.Count == 2)
                            {
                                var newIntersectedSegment = new Segment3(newIntersections[0], newIntersections[1]);
                                // The clipped segment between the two hits is resized by 5 at both
                                // ends.
                                var newResizedSegment = newIntersectedSegment.ResizeFromBothSides(5, 5);
                                var distance = plateFace.DistanceTo(newResizedSegment.Origin);
                                // When its origin lies strictly between 0 and 5 from the plate
                                // face, it is moved 5.5 along the direction from its origin to the
                                // closest point on a plane built from the picker X axis and the
                                // contour centroid.
                                if (distance > 0 && distance < 5)
                                {
                                    var relevantPlane = new Plane3(_input.PickerInput.AxisX, calculatedContour.GetCentroid());
                                    var closestVec = relevantPlane.ClosestPointTo(newResizedSegment.Origin);
                                    var direction = new Segment3(newResizedSegment.Origin, closestVec).Direction;
                                    newResizedSegment = newResizedSegment.Translate(5.5 * direction);
                                }

                                // Every kept line is then shifted by half the plate width along
                                // _directionY.
                                newResizedSegment = newResizedSegment.Translate(_directionY * plateWidth);
                                possibleLines.Add(new NailSegment
                                {
                                    Segment = newResizedSegment,
                                    Zone = plate.Zone
                                });
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                this.LogError("Error in possibleNailLines in OutsideNailLineCreator", e);
            }

            return possibleLines;
        }

        /// <summary>
        /// Adds the part's center line as one segment; a failure is logged and the part contributes
        /// nothing.
        /// </summary>
        private void AddCenterLine(Part nailPart, List<Segment3> nailLines)
        {
            try
            {
                var nailLine = nailPart.GetCenterLine(false).Cast<Point>().ToVector3List().ToSegment();
                nailLines.Add(nailLine);
            }
            catch (System.Exception e)
            {
                this.LogError("Error in AddCenterLine in OutsideNailLineCreator", e);
            }
        }
    }
}
