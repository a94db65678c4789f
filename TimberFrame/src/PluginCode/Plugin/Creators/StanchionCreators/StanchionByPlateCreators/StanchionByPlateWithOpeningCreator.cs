/*
 * Places stanchion lines on a plate that has openings. It adds a line at each side of each
 * opening, spaced lines in the wall sections before, between and after the openings, and more
 * lines across the width of each opening. The constructor reads the plate boundary, the leading
 * width and the frame from the plugin input. Create then joins the section pass and the in-opening
 * pass into one list, passes it to the base class's CreateStanchionsInOpening and stores it on the
 * frame. Each method logs its own exceptions and returns what it had collected, so a failure gives
 * a shorter list rather than a thrown error.
 */
namespace TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Tekla.BIM.Geometry;
    using Tekla.Common.Geometry;
    using Britemex.Logger.BaseLogger.Extensions;
    using TimberFrame.Framework.BaseExtensions;
    using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
    using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
    using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;
    using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;

    /// <summary>
    /// Keeps no state that changes after construction; every helper rebuilds the plate boundary
    /// from _platePoints and works out its own edge lines.
    /// </summary>
    public class StanchionByPlateWithOpeningCreator : BaseStanchionCreator
    {
        private readonly PluginSetup.PluginInput _input;
        private readonly PlateCreators.Models.Plate _leadingPlate;
        /// <summary>
        /// Raw plate outline; each method runs GetBoundaryPoints on it and uses indices 0 to 3,
        /// with edge 0→1 as the line stanchions start from and edge 2→3 as the line they reach.
        /// </summary>
        private readonly List<Vector3> _platePoints;
        /// <summary>
        /// Target spacing passed to StanchionCalculator; it is also the basis of the half-width
        /// thresholds that skip or thin out narrow sections.
        /// </summary>
        private readonly double _leadingWidth;
        private readonly Frame _frame;
        /// <summary>
        /// Every spaced stanchion is a reference line moved along this vector by a calculator
        /// distance, so it must follow the order of boundary points 0 and 1.
        /// </summary>
        private readonly UnitVector3 _direction;
        private readonly PolygonGeometyCreators.Models.PolygonGeometry _geometry;

        public StanchionByPlateWithOpeningCreator(PluginSetup.PluginInput input, PlateCreators.Models.Plate leadingPlate, List<Vector3> platePoints, double leadingWidth)
        {
            _input = input;
            _leadingPlate = leadingPlate;
            _platePoints = platePoints;
            _leadingWidth = leadingWidth;
            // Its member widths (EndQ, SecondEndQ, BottomQ, TopQ, StanchionQ) set the line lengths
            // below, and Create writes the finished list back onto it.
            _frame = input.ViewModel.General.Frame;
            var plateBoundaryPoints = _platePoints.GetBoundaryPoints();
            var segment = new Segment3(plateBoundaryPoints[0], plateBoundaryPoints[1]);
            _direction = segment.Direction;
            _geometry = _input.ViewModel.General.PolygonGeometry;
        }

        public void Create()
        {
            try
            {
                // Opening-side and section stanchions come first in the list and in-opening
                // stanchions follow; the frame only receives the list if CreateStanchionsInOpening
                // does not throw.
                var resultLine = GetStanchionsSegmentsWithOpening();
                var openingLine = GetOpeningStanchions();
                resultLine.AddRange(openingLine);
                CreateStanchionsInOpening(_input, resultLine, _geometry);
                _frame.StanchionByOpeningSegments = resultLine;
            }
            catch (Exception e)
            {
                this.LogError("Error in " + nameof(Create) + " in " + nameof(StanchionByPlateWithOpeningCreator), e);
            }
        }

        /// <summary>
        /// Walks the outlines from GetOpeningPoints in Openings order and adds each opening's two
        /// side lines, then the section stanchions before it. The section after the last opening is
        /// added once, after the loop. Sections therefore lie between consecutive entries of
        /// Openings, so that order decides which gaps are filled.
        /// </summary>
        private List<StanchionSegment> GetStanchionsSegmentsWithOpening()
        {
            List<StanchionSegment> result = new();
            try
            {
                // A closest point on a segment cannot lie past its ends, so resizing the boundary
                // edges by the two end member widths sets how far along each edge a projected
                // corner can fall.
                double extendSum = _frame.EndQ.GetWidth() + _frame.SecondEndQ.GetWidth();
                var plateBoundaryPoints = _platePoints.GetBoundaryPoints();
                // The end edge 2→3 gets extendSum as its single resize argument; the start edge
                // 0→1 gets 0 and extendSum.
                var segmentRight = new Segment3(plateBoundaryPoints[2], plateBoundaryPoints[3]).ResizeFromBothSides(extendSum);
                var segmentLeft = new Segment3(plateBoundaryPoints[0], plateBoundaryPoints[1]).ResizeFromBothSides(0, extendSum);
                var openingPoints = GetOpeningPoints(plateBoundaryPoints);
                for (int index = 0; index < openingPoints.Count; index++)
                {
                    var openingPoint = openingPoints[index];
                    // The left side line runs from opening corner 0, projected onto the start
                    // edge, to corner 3, projected onto the end edge, and is then resized by the
                    // bottom and top member widths; the right side line uses corners 1 and 2 in
                    // the same way.
                    var resultLeftSegment = new Segment3(DistanceSegment3.ClosestPointTo(segmentLeft, openingPoint[0]), DistanceSegment3.ClosestPointTo(segmentRight, openingPoint[3])).ResizeFromBothSides(_frame.BottomQ.GetWidth(), _frame.TopQ.GetWidth());
                    var resultRightSegment = new Segment3(DistanceSegment3.ClosestPointTo(segmentLeft, openingPoint[1]), DistanceSegment3.ClosestPointTo(segmentRight, openingPoint[2])).ResizeFromBothSides(_frame.BottomQ.GetWidth(), _frame.TopQ.GetWidth());
                    // For inside plates, the opening whose contour is nearest this outline's
                    // centroid is chosen; on equal distances Aggregate keeps the later one. When
                    // it has an adjustment frame, the left line moves by its LeftQ width along
                    // AxisX and the right line by its RightQ width against AxisX, so if AxisX runs
                    // left to right both lines move into the opening.
                    if (_leadingPlate.PlateSide == PlateSide.Inside)
                    {
                        var openingC = _input.ViewModel.General.Openings.Aggregate((s1, s2) => s1.Contour.DistanceTo(openingPoint.GetCentroid()) < s2.Contour.DistanceTo(openingPoint.GetCentroid()) ? s1 : s2);
                        if (openingC.WindowFrame.AdjustmentFrame.Create)
                        {
                            double leftWidth = openingC.WindowFrame.AdjustmentFrame.LeftQ.GetWidth();
                            double rightWidth = openingC.WindowFrame.AdjustmentFrame.RightQ.GetWidth();
                            resultLeftSegment = resultLeftSegment.Translate(leftWidth * _input.PickerInput.AxisX);
                            resultRightSegment = resultRightSegment.Translate(rightWidth * -_input.PickerInput.AxisX);
                        }
                    }
                    result.Add(new(resultLeftSegment)
                    {
                        StanchionPosition = Enums.StanchionPosition.OpeningLine
                    });
                    result.Add(new(resultRightSegment)
                    {
                        StanchionPosition = Enums.StanchionPosition.OpeningLine
                    });
                    // Only the first opening fills the section from the plate side; the possibly
                    // shifted left line is passed, so spacing is measured to its moved position.
                    if (index == 0)
                    {
                        AddStanchionsForFirstSection(resultLeftSegment, result);
                    }
                    // Every later opening fills the gap back to the previous opening; the upper
                    // bound always holds inside the loop.
                    if (index > 0 && index < openingPoints.Count)
                    {
                        AddStanchionsForMiddleSections(openingPoints, index, resultLeftSegment, result);
                    }
                }
                // With no openings nothing is added, not even a section spanning the whole plate.
                if (openingPoints.Count > 0)
                {
                    AddStanchionsForLastSection(openingPoints, result);
                }
            }
            catch (Exception e)
            {
                // On an exception, the lines for openings already handled stay in the returned
                // list.
                this.LogError("Error in " + nameof(GetStanchionsSegmentsWithOpening) + " in " + nameof(StanchionByPlateCreator), e);
            }
            return result;
        }

        /// <summary>
        /// Measures from the plate side between boundary points 0 and 3, resized by the bottom and
        /// top widths, to the origin of the first opening's left line. With a leading width of
        /// 1250, a gap of 600 is under 625 and adds nothing. A wider gap adds a copy of the side
        /// line moved along _direction by each Middle or EndLine distance; other positions are
        /// ignored.
        /// </summary>
        private void AddStanchionsForFirstSection(Segment3 leftSegment, List<StanchionSegment> result)
        {
            try
            {
                var plateBoundaryPoints = _platePoints.GetBoundaryPoints();
                var segmentLeft = new Segment3(plateBoundaryPoints[0], plateBoundaryPoints[3]).ResizeFromBothSides(_frame.BottomQ.GetWidth(), _frame.TopQ.GetWidth());
                var firstDistance = segmentLeft.DistanceTo(leftSegment.Origin);
                if (firstDistance < _leadingWidth * 0.5)
                {
                    return;
                }
                // The calculator receives the gap, the target width, and the plate's minimum width
                // and split offset; only the Position and Distance of each entry are used.
                var distances = new StanchionCalculators.StanchionCalculator(firstDistance, _leadingWidth, _leadingPlate.MinPlateWidth, _leadingPlate.SplitLineOffset).Create();
                var tmpSegmentLeft = segmentLeft;
                foreach (var stanchionDistance in distances)
                {
                    if (stanchionDistance.StanchionPosition is Enums.StanchionPosition.Middle)
                    {
                        var resultSegment = tmpSegmentLeft.Translate(_direction * stanchionDistance.Distance);
                        result.Add(new(resultSegment)
                        {
                            StanchionPosition = Enums.StanchionPosition.Middle
                        });
                    }

                    if (stanchionDistance.StanchionPosition is Enums.StanchionPosition.EndLine)
                    {
                        var resultSegment = tmpSegmentLeft.Translate(_direction * stanchionDistance.Distance);
                        result.Add(new(resultSegment)
                        {
                            StanchionPosition = Enums.StanchionPosition.EndLine
                        });
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in " + nameof(AddStanchionsForFirstSection) + " in " + nameof(StanchionByPlateWithOpeningCreator), e);
            }
        }

        /// <summary>
        /// Mirrors the first section but starts from the previous opening's right line, rebuilt
        /// from its corners 1 and 2, and ends at the current opening's left line origin. There is
        /// no early return for narrow gaps.
        /// </summary>
        private void AddStanchionsForMiddleSections(List<List<Vector3>> openingPoints, int index, Segment3 leftSegment, List<StanchionSegment> result)
        {
            try
            {
                double extendSum = _frame.EndQ.GetWidth() + _frame.SecondEndQ.GetWidth();
                var plateBoundaryPoints = _platePoints.GetBoundaryPoints();
                var segmentRight = new Segment3(plateBoundaryPoints[2], plateBoundaryPoints[3]).ResizeFromBothSides(extendSum);
                var segmentLeft = new Segment3(plateBoundaryPoints[0], plateBoundaryPoints[1]).ResizeFromBothSides(0, extendSum);
                var previousOpening = openingPoints[index - 1];
                var resultRightSegment = new Segment3(DistanceSegment3.ClosestPointTo(segmentLeft, previousOpening[1]), DistanceSegment3.ClosestPointTo(segmentRight, previousOpening[2])).ResizeFromBothSides(_frame.BottomQ.GetWidth(), _frame.TopQ.GetWidth());
                var firstDistance = resultRightSegment.DistanceTo(leftSegment.Origin);
                var distances = new StanchionCalculators.StanchionCalculator(firstDistance, _leadingWidth, _leadingPlate.MinPlateWidth, _leadingPlate.SplitLineOffset).Create();
                var tmpSegmentRight = resultRightSegment;
                // For inside plates with an adjustment frame, the start line is moved against
                // AxisX by the previous opening's RightQ width, matching the shift given to that
                // opening's right line in GetStanchionsSegmentsWithOpening. firstDistance has
                // already been measured from the unshifted line.
                if (_leadingPlate.PlateSide == PlateSide.Inside)
                {
                    var openingC = _input.ViewModel.General.Openings.Aggregate((s1, s2) => s1.Contour.DistanceTo(previousOpening.GetCentroid()) < s2.Contour.DistanceTo(previousOpening.GetCentroid()) ? s1 : s2);
                    if (openingC.WindowFrame.AdjustmentFrame.Create)
                    {
                        double rightWidth = openingC.WindowFrame.AdjustmentFrame.RightQ.GetWidth();
                        tmpSegmentRight = tmpSegmentRight.Translate(rightWidth * -_input.PickerInput.AxisX);
                    }
                }
                foreach (var stanchionDistance in distances)
                {
                    if (stanchionDistance.StanchionPosition is Enums.StanchionPosition.Middle)
                    {
                        // A Middle stanchion is kept only when its distance exceeds half the
                        // leading width minus 5, for example more than 620 for a width of 1250;
                        // EndLine entries are always added.
                        if (stanchionDistance.Distance > _leadingWidth * 0.5 - 5)
                        {
                            var resultSegment = tmpSegmentRight.Translate(_direction * stanchionDistance.Distance);
                            result.Add(new(resultSegment)
                            {
                                StanchionPosition = Enums.StanchionPosition.Middle
                            });
                        }
                    }

                    if (stanchionDistance.StanchionPosition is Enums.StanchionPosition.EndLine)
                    {
                        var resultSegment = tmpSegmentRight.Translate(_direction * stanchionDistance.Distance);
                        result.Add(new(resultSegment)
                        {
                            StanchionPosition = Enums.StanchionPosition.EndLine
                        });
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in " + nameof(AddStanchionsForMiddleSections) + " in " + nameof(StanchionByPlateWithOpeningCreator), e);
            }
        }

        /// <summary>
        /// Fills the space from the last opening's right line to the polygon's right side, taken
        /// from PolygonContour points 1 and 2.
        /// </summary>
        private void AddStanchionsForLastSection(List<List<Vector3>> openingPoints, List<StanchionSegment> result)
        {
            try
            {
                double extendSum = _frame.EndQ.GetWidth() + _frame.SecondEndQ.GetWidth();
                // Adding the StanchionQ width makes both the edge resize and the inward move of
                // the right side larger than in the other passes.
                extendSum += _frame.StanchionQ.GetWidth();
                var plateBoundaryPoints = _platePoints.GetBoundaryPoints();
                var segmentRight = new Segment3(plateBoundaryPoints[2], plateBoundaryPoints[3]).ResizeFromBothSides(extendSum);
                var segmentLeft = new Segment3(plateBoundaryPoints[0], plateBoundaryPoints[1]).ResizeFromBothSides(0, extendSum);
                var lastOpening = openingPoints.Last();
                var resultRightSegment = new Segment3(DistanceSegment3.ClosestPointTo(segmentLeft, lastOpening[1]), DistanceSegment3.ClosestPointTo(segmentRight, lastOpening[2])).ResizeFromBothSides(_frame.BottomQ.GetWidth(), _frame.TopQ.GetWidth());
                var rightPolygon = new Segment3(_input.ViewModel.General.PolygonGeometry.PolygonContour[1], _input.ViewModel.General.PolygonGeometry.PolygonContour[2]);
                // Moves the polygon side against AxisX by extendSum, so the gap ends that far
                // inside the contour; gaps under half the leading width add nothing.
                rightPolygon = rightPolygon.Translate(extendSum * -_input.PickerInput.AxisX);
                var firstDistance = resultRightSegment.DistanceTo(rightPolygon.Origin);
                if (firstDistance < _leadingWidth * 0.5)
                {
                    return;
                }
                var distances = new StanchionCalculators.StanchionCalculator(firstDistance, _leadingWidth, _leadingPlate.MinPlateWidth, _leadingPlate.SplitLineOffset).Create();
                var tmpSegmentRight = resultRightSegment;
                // As in the middle sections, an inside plate with an adjustment frame starts from
                // the line moved against AxisX by the nearest opening's RightQ width.
                if (_leadingPlate.PlateSide == PlateSide.Inside)
                {
                    var openingC = _input.ViewModel.General.Openings.Aggregate((s1, s2) => s1.Contour.DistanceTo(lastOpening.GetCentroid()) < s2.Contour.DistanceTo(lastOpening.GetCentroid()) ? s1 : s2);
                    if (openingC.WindowFrame.AdjustmentFrame.Create)
                    {
                        double rightWidth = openingC.WindowFrame.AdjustmentFrame.RightQ.GetWidth();
                        tmpSegmentRight = tmpSegmentRight.Translate(rightWidth * -_input.PickerInput.AxisX);
                    }
                }
                foreach (var stanchionDistance in distances)
                {
                    if (stanchionDistance.StanchionPosition is Enums.StanchionPosition.Middle)
                    {
                        var resultSegment = tmpSegmentRight.Translate(_direction * stanchionDistance.Distance);
                        result.Add(new(resultSegment)
                        {
                            StanchionPosition = Enums.StanchionPosition.Middle
                        });
                    }

                    if (stanchionDistance.StanchionPosition is Enums.StanchionPosition.EndLine)
                    {
                        var resultSegment = tmpSegmentRight.Translate(_direction * stanchionDistance.Distance);
                        result.Add(new(resultSegment)
                        {
                            StanchionPosition = Enums.StanchionPosition.EndLine
                        });
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in " + nameof(AddStanchionsForLastSection) + " in " + nameof(StanchionByPlateWithOpeningCreator), e);
            }
        }

        /// <summary>
        /// Get additional stanchions to openings
        /// </summary>
        private List<StanchionSegment> GetOpeningStanchions()
        {
            List<StanchionSegment> result = new();
            try
            {
                // Uses each opening's raw Contour, not the offset outline from GetOpeningPoints,
                // and spaces stanchions across the opening from its left line to its right line
                // origin.
                double extendSum = _frame.EndQ.GetWidth() + _frame.SecondEndQ.GetWidth();
                var plateBoundaryPoints = _platePoints.GetBoundaryPoints();
                var segmentRight = new Segment3(plateBoundaryPoints[2], plateBoundaryPoints[3]).ResizeFromBothSides(extendSum);
                var segmentLeft = new Segment3(plateBoundaryPoints[0], plateBoundaryPoints[1]).ResizeFromBothSides(0, extendSum);
                foreach (var opening in _input.ViewModel.General.Openings)
                {
                    var openingPoints = opening.Contour;
                    var resultLeftSegment = new Segment3(DistanceSegment3.ClosestPointTo(segmentLeft, openingPoints[0]), DistanceSegment3.ClosestPointTo(segmentRight, openingPoints[3])).ResizeFromBothSides(_frame.BottomQ.GetWidth(), _frame.TopQ.GetWidth());
                    var resultRightSegment = new Segment3(DistanceSegment3.ClosestPointTo(segmentLeft, openingPoints[1]), DistanceSegment3.ClosestPointTo(segmentRight, openingPoints[2])).ResizeFromBothSides(_frame.BottomQ.GetWidth(), _frame.TopQ.GetWidth());
                    var firstDistance = resultLeftSegment.DistanceTo(resultRightSegment.Origin);
                    var distances = new StanchionCalculators.StanchionCalculator(firstDistance, _leadingWidth, _leadingPlate.MinPlateWidth, _leadingPlate.SplitLineOffset).Create();
                    // All stanchions in an opening are measured from its unshifted left line; no
                    // adjustment-frame shift applies here.
                    var tmpSegmentLeft = resultLeftSegment;
                    foreach (var stanchionDistance in distances)
                    {
                        if (stanchionDistance.StanchionPosition is Enums.StanchionPosition.Middle)
                        {
                            var resultSegment = tmpSegmentLeft.Translate(_direction * stanchionDistance.Distance);
                            result.Add(new(resultSegment)
                            {
                                StanchionPosition = Enums.StanchionPosition.Middle
                            });
                        }

                        // Unlike the section passes, an EndLine stanchion inside an opening is
                        // pushed a further SplitLineOffset along _direction; for example, a
                        // distance of 600 with an offset of 20 places it 620 from the left line.
                        if (stanchionDistance.StanchionPosition is Enums.StanchionPosition.EndLine)
                        {
                            var resultSegment = tmpSegmentLeft.Translate(_direction * stanchionDistance.Distance);
                            resultSegment = resultSegment.Translate(_direction * _leadingPlate.SplitLineOffset);
                            result.Add(new(resultSegment)
                            {
                                StanchionPosition = Enums.StanchionPosition.EndLine
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in " + nameof(GetOpeningPoints) + " in " + nameof(StanchionByPlateWithOpeningCreator), e);
            }

            return result;
        }

        /// <summary>
        /// Gets opening contour points on the plate
        /// </summary>
        public List<List<Vector3>> GetOpeningPoints(List<Vector3> platePoints)
        {
            // One entry is added per opening in Openings order, which
            // GetStanchionsSegmentsWithOpening relies on when it pairs entries with sections; an
            // exception leaves the remaining openings out.
            List<List<Vector3>> result = new();
            try
            {
                foreach (var opening in _input.ViewModel.General.Openings)
                {
                    // Each contour corner is replaced by its closest point from platePoints,
                    // keeping the corner order that later code indexes as 0 to 3.
                    var points = opening.Contour.Select(s => platePoints.ClosestPointTo(s)).ToList();
                    // Plate offsets are negated before use, so each value moves the outline the
                    // opposite way to its sign.
                    var offsets = opening.GetPlateOffsets(_leadingPlate).Select(s => -s).ToList();
                    // With exactly four offsets, each side gets its own value and the result is
                    // projected onto the plate's plane. Any other non-empty count uses only the
                    // first value as a single offset, without the plane projection. With no
                    // offsets, the projected corners are used unchanged.
                    if (offsets.Count == 4)
                    {
                        points = new Framework.BaseLogics.OffsetLogics.OffsetCreator(points, offsets, 0).GetPoints();
                        result.Add(points.Select(s => new Face3(platePoints).Plane.ClosestPointTo(s)).ToList());
                    }
                    else
                    {
                        if (offsets.Any())
                        {
                            var left = offsets.First();
                            points = new Framework.BaseLogics.OffsetLogics.OffsetCreator(points, new List<double>(), left).GetPoints();
                            result.Add(points);
                        }
                        else
                        {
                            result.Add(points);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in " + nameof(GetOpeningPoints) + " in " + nameof(StanchionByPlateCreator), e);
            }

            return result;
        }
    }
}
