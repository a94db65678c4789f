/*
 * Generates the nail lines on a timber frame's inside plates and hands them to
 * SingleNailLineCreator for building. Create first tags frame beams through SetNailLines with the
 * TQ_NAIL_TYPE user property. It then collects centre lines from the main part and from the
 * assembly's secondaries tagged "SINGLE". GetBaseNailLines projects those lines onto each inside
 * plate and clips them to its outline, and GetDefaultLines turns the clipped segments into
 * SingleNailLine records carrying the configured offsets. The NailLine settings object is shared
 * with the view model, so lines written here are stored there. Each step catches and logs its own
 * exceptions, so a failure leaves a shorter or empty list instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Models;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.NailLineCreators
{
    public class InsideNailLineCreator
    {
        private readonly PluginInput _input;
        /// <summary>
        /// The same NailLine instance held in the view model, so assigning NailLines here changes
        /// the stored settings.
        /// </summary>
        private readonly NailLine _nailLine;
        private readonly UnitVector3 _directionY;
        private readonly Frame _frame;
        public InsideNailLineCreator(PluginInput input)
        {
            _input = input;
            // A missing inside nail line configuration is replaced by the defaults before anything
            // reads it.
            if (_input.ViewModel.General.NailLineInside == null)
            {
                _input.ViewModel.General.NailLineInside = NailLine.GetDefaultInside();
            }
            _frame = _input.ViewModel.General.Frame;
            _nailLine = _input.ViewModel.General.NailLineInside;
            // The picker's Y axis is the direction along which finished segments are shifted by
            // half the plate width.
            _directionY = input.PickerInput.AxisY;
        }

        public void Create()
        {
            try
            {
                // Tagging must run before the secondaries are filtered below, because that filter
                // reads the TQ_NAIL_TYPE values written here.
                SetNailLines();
                var centerLines = new List<Segment3>();
                // If the main part cannot be found as a Part, centerLines stays empty, every plate
                // yields no segments, and regenerated defaults are an empty list.
                var mainPart = new Model().SelectModelObject(new Identifier(_input.ViewModel.General.MainPartGuid)) as Part;
                if (mainPart != null)
                {
                    var assembly = mainPart.GetAssembly();
                    if (assembly != null)
                    {
                        // The main part contributes a centre line only when no bottom edge beam is
                        // created at the back.
                        if (_frame.BottomEdgeQ.Create && _frame.BottomEdgeQ.EdgeQLocation == EdgeQLocation.Back)
                        {

                        }
                        else
                        {
                            AddCenterLine(mainPart, centerLines);
                        }
                        var secondaries = assembly.GetSecondaries().Cast<Part>().ToList();
                        // Only secondaries whose TQ_NAIL_TYPE is exactly "SINGLE" add centre
                        // lines, which includes the beams tagged by SetNailLines.
                        List<Part> nailBeams = secondaries.Where(s => s.GetUserAttributeProperty<string>("TQ_NAIL_TYPE").Equals("SINGLE")).ToList();
                        foreach (Part part in nailBeams)
                        {
                            AddCenterLine(part, centerLines);
                        }
                    }
                }
                var baseLines = GetBaseNailLines(centerLines);
                // Together with the next check, lines are regenerated when none exist or when
                // OverwriteLogic is off; stored lines survive only when the list is non-empty and
                // OverwriteLogic is on.
                if (!_nailLine.NailLines.Any())
                {
                    _nailLine.NailLines = GetDefaultLines(baseLines);
                }
                if (!_nailLine.OverwriteLogic)
                {
                    _nailLine.NailLines = GetDefaultLines(baseLines);
                }
                new SingleNailLineCreator(_input, _nailLine).Create();
            }
            catch (Exception e)
            {
                this.LogError("Error in Create in InsideNailLineCreator",e);
            }

        }

        /// <summary>
        /// Runs the tagging for the four frame sides in turn; each call reads only its own beam
        /// pair, so the order does not change the result.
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
            catch (Exception e)
            {
                this.LogError("Error in SetNailLines in InsideNailLineCreator", e);
            }
        }
        /// <summary>
        /// Tags the side beam as "SINGLE". When its edge beam is created at the back, the edge beam
        /// is tagged instead and the side beam's tag is cleared. The clearing step comes after the
        /// first tag, so the side beam ends up untagged.
        /// </summary>
        private void CorrectNailLineData(Model model, Plugin.Profiles.FrameBeamQ frameQ, Plugin.Profiles.FrameBeamQ frameEdgeQ)
        {
            try
            {
                var part = model.SelectModelObject(new Identifier(frameQ.Guid)) as Part;
                if (part != null)
                {
                    part.SetUserProperty("TQ_NAIL_TYPE", "SINGLE");
                }
                if (frameEdgeQ.Create && frameEdgeQ.EdgeQLocation == EdgeQLocation.Back)
                {
                    var part2 = model.SelectModelObject(new Identifier(frameEdgeQ.Guid)) as Part;
                    if (part2 != null)
                    {
                        part2.SetUserProperty("TQ_NAIL_TYPE", "SINGLE");
                    }
                    var part1 = model.SelectModelObject(new Identifier(frameQ.Guid)) as Part;
                    if (part1 != null)
                    {
                        part1.SetUserProperty("TQ_NAIL_TYPE", string.Empty);
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CorrectNailLineData in InsideNailLineCreator", e);
            }

        }

        /// <summary>
        /// Sorts segments by direction: those parallel to the picker X axis become horizontal lines
        /// and those parallel to Z become vertical lines. Segments in any other direction are
        /// dropped.
        /// </summary>
        private List<SingleNailLine> GetDefaultLines(List<NailSegment> baseLines)
        {
            var list = new List<SingleNailLine>();
            try
            {
                List<NailSegment> horizontalLines = baseLines.Where(s => s.Segment.Direction.ParallelTo(_input.PickerInput.AxisX)).ToList();
                List<NailSegment> verticalLines = baseLines.Where(s => s.Segment.Direction.ParallelTo(_input.PickerInput.AxisZ)).ToList();
                foreach (NailSegment nailSegment in horizontalLines)
                {
                    // Ordering each segment against the first contour point gives every line a
                    // consistent start and end, so the start and end offsets apply to matching
                    // ends.
                    Segment3 orderedSegment = nailSegment.Segment.GetOrderedSegment(_input.ViewModel.General.PolygonGeometry.PolygonContour[0]);
                    // Horizontal lines are resized with the horizontal start and end offsets,
                    // while every offset value is copied onto the record for later use.
                    Segment3 resizeFromBothSides = orderedSegment.ResizeFromBothSides(_nailLine.HorizontalLineStartOffset, _nailLine.HorizontalLineEndOffset);
                    list.Add(new SingleNailLine
                    {
                        Guid = Guid.NewGuid(),
                        NegativeEnd = resizeFromBothSides.NegativeEnd,
                        PositiveEnd = resizeFromBothSides.PositiveEnd,
                        HorizontalLinePerpendicularOffset = _nailLine.HorizontalLinePerpendicularOffset,
                        HorizontalLineStartOffset = _nailLine.HorizontalLineStartOffset,
                        HorizontalLineEndOffset = _nailLine.HorizontalLineEndOffset,
                        VerticalLinePerpendicularOffset = _nailLine.VerticalLinePerpendicularOffset,
                        VerticalLineStartOffset = _nailLine.VerticalLineStartOffset,
                        VerticalLineEndOffset = _nailLine.VerticalLineEndOffset,
                        NailLineQ = _nailLine.NailLineQ.CloneLine(),
                        Zone = nailSegment.Zone
                    });
                }
                foreach (NailSegment nailSegment in verticalLines)
                {
                    Segment3 orderedSegment = nailSegment.Segment.GetOrderedSegment(_input.ViewModel.General.PolygonGeometry.PolygonContour[0]);
                    // Vertical lines follow the same pattern using the vertical start and end
                    // offsets.
                    Segment3 resizeFromBothSides = orderedSegment.ResizeFromBothSides(_nailLine.VerticalLineStartOffset, _nailLine.VerticalLineEndOffset);
                    list.Add(new SingleNailLine
                    {
                        Guid = Guid.NewGuid(),
                        NegativeEnd = resizeFromBothSides.NegativeEnd,
                        PositiveEnd = resizeFromBothSides.PositiveEnd,
                        HorizontalLinePerpendicularOffset = _nailLine.HorizontalLinePerpendicularOffset,
                        HorizontalLineStartOffset = _nailLine.HorizontalLineStartOffset,
                        HorizontalLineEndOffset = _nailLine.HorizontalLineEndOffset,
                        VerticalLinePerpendicularOffset = _nailLine.VerticalLinePerpendicularOffset,
                        VerticalLineStartOffset = _nailLine.VerticalLineStartOffset,
                        VerticalLineEndOffset = _nailLine.VerticalLineEndOffset,
                        NailLineQ = _nailLine.NailLineQ.CloneLine(),
                        Zone = nailSegment.Zone
                    });
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in GetDefaultLines in InsideNailLineCreator", e);
            }
            return list;
        }

        /// <summary>
        /// For each inside plate, projects every collected centre line onto the plate, keeps the
        /// lines that touch it, and clips them to the plate outline. Each result is tagged with the
        /// plate's zone.
        /// </summary>
        private List<NailSegment> GetBaseNailLines(List<Segment3> nailLines)
        {
            var resultList = new List<NailSegment>();
            try
            {
                // The loop index i also selects the tracked plate parts, so InsidePlates order
                // must match the tracker's indexing.
                for (int i = 0; i < _input.ViewModel.General.Frame.InsidePlates.Count; i++)
                {
                    var plate = _input.ViewModel.General.Frame.InsidePlates[i];
                    if (!plate.PlateQ.Create)
                    {
                        continue;
                    }
                    if (!plate.CreateNailLines)
                    {
                        continue;
                    }
                    // One configuration entry can map to several actual plates; each one is
                    // processed separately.
                    var plates = Trackers.PartTracker.GetInsidePlateByIndex(i);
                    if (plates == null)
                    {
                        continue;
                    }
                    foreach (var actualPlate in plates)
                    {
                        // Half the WIDTH attribute is the distance the finished segment is shifted
                        // along the Y axis. For example, a width of 12 gives a shift of 6.
                        var halfWidth = actualPlate.GetAttributeProperty<double>("WIDTH") * 0.5;

                        var plateVectorList = actualPlate.GetCenterLine(false).Cast<Tekla.Structures.Geometry3d.Point>().ToVector3List();
                        var previousPlateFace = new Face3(plateVectorList);

                        // The outline is offset by -5 before clipping. previousPlateFace keeps the
                        // unoffset outline so the later distance check can compare against it.
                        var list = plateVectorList.GetOffsetPoints(-5);
                        var plateLinkedSegments = list.ToLinkedSegmentList();

                        var plateFace = new Face3(list);

                        var nailLineSegments = nailLines.Select(s => s.GetProjectedSegment(plateFace)).ToList();


                        var finalLines = new List<Segment3>();
                        foreach (var line in nailLineSegments)
                        {
                            // A projected line is kept if it crosses the offset outline, or if its
                            // origin or either end lies within 0.01 of the plate face.
                            var intersectionPoints = line.IntersectionPointsWith(plateLinkedSegments).ToList();
                            if (intersectionPoints.Any())
                            {
                                finalLines.Add(line);
                            }
                            else
                            {
                                if (plateFace.DistanceTo(line.Origin) < 0.01)
                                {
                                     finalLines.Add(line);
                                    
                                }
                                else if (plateFace.DistanceTo(line.NegativeEnd) < 0.01)
                                {
                                    finalLines.Add(line); 
                                }
                                else if (plateFace.DistanceTo(line.PositiveEnd) < 0.01)
                                {
                                     finalLines.Add(line);
                                }
                            }
                        }

                        foreach (var line in finalLines)
                        {
                            // Each kept line is resized by -500 at both ends before intersecting,
                            // and only results with exactly two outline crossings become segments;
                            // other crossing counts are skipped.
                            var extendedLine = line.ResizeFromBothSides(-500, -500);

                            var extendedLinePoints = extendedLine.IntersectionPointsWith(plateLinkedSegments).ToList();

                            if (extendedLinePoints.Count == 2)
                            {
                                var lineSegment = new Segment3(extendedLinePoints[0], extendedLinePoints[1]);

                                // The clipped segment is then resized by 5 at both ends.
                                lineSegment = lineSegment.ResizeFromBothSides(5, 5);

                                var distanceTo = previousPlateFace.DistanceTo(lineSegment.Origin);

                                // A segment whose origin lies strictly between 0 and 5 from the
                                // unoffset plate face is moved 5.5 toward a plane through the
                                // outline centroid with the X axis as normal. The move direction
                                // comes from the origin's closest point on that plane.
                                if (distanceTo > 0 && distanceTo < 5)
                                {
                                    var cutPlane = new Plane3(_input.PickerInput.AxisX, list.GetCentroid());
                                    var point = cutPlane.ClosestPointTo(lineSegment.Origin);
                                    var vec = new Segment3(lineSegment.Origin, point).Direction;

                                    lineSegment = lineSegment.Translate(5.5 * vec);
                                }
                                lineSegment = lineSegment.Translate(_directionY* halfWidth);
                                resultList.Add(new NailSegment
                                {
                                    Segment = lineSegment,
                                    Zone = plate.Zone,
                                });
                            }
                        }

                    }

                }
            }
            catch (Exception e)
            {
                this.LogError("Error in possibleNailLines in InsideNailLineCreator", e);
            }
            return resultList;
        }

        private void AddCenterLine(Part nailPart, List<Segment3> nailLines)
        {
            try
            {
                // The part's centre line points are reduced to a single segment; if that fails,
                // the error is logged and nothing is added.
                Segment3 resultSegment = nailPart.GetCenterLine(false).Cast<Tekla.Structures.Geometry3d.Point>().ToVector3List().ToSegment();
                nailLines.Add(resultSegment);
            }
            catch (Exception e)
            {
                this.LogError("Error in AddCenterLine in InsideNailLineCreator", e);
            }

        }
    }
}
