/*
 * Places stanchion lines across a plate area at a fixed centre-to-centre spacing and inserts them
 * into the frame. Create gets the leading plate from the base class and builds the lines in
 * GetStanchionsSegments. When the model has openings it hands all lines to
 * CreateStanchionsInOpening; otherwise it inserts each line itself, trimmed to the polygon, with a
 * fitting at both ends. The end lines are stepped by the plate width plus the split-line offset.
 * The interval lines are stepped by the frame's centre-to-centre distance and skipped when closer
 * than StanchionMargin to an existing line. The final list is stored on the frame as
 * StanchionByOpeningSegments.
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
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators;
using TimberFrame.PluginCode.Plugin.Creators.PolygonGeometyCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByDistanceCreators
{
    public class StanchionByDistanceCreator : BaseStanchionCreator
    {
        private readonly PluginInput _input;
        private readonly List<Vector3> _points;
        private readonly Frame _frame;
        private readonly PolygonGeometry _geometry;

        public StanchionByDistanceCreator(PluginInput input, List<Vector3> points)
        {
            _input = input;
            _points = points;
            _frame = input.ViewModel.General.Frame;
            _geometry = input.ViewModel.General.PolygonGeometry;
        }

        public void Create()
        {
            try
            {

                // Without a leading plate there is no plate width or split offset to space by, so
                // nothing is created and the frame's segment list is left as it was.
                var plate = GetLeadingPlate(_input);
                if (plate == null)
                {
                    this.LogError("No plate could be found to act as an leading plate in GetLeadingPlateWidth in StanchionByDistanceCreator. Create a plate so this properties could be used in the calculation.");
                    return;
                }

                var plateBounds = _input.ViewModel.General.PolygonGeometry.PolygonContour;
                var stanchionSegments = GetStanchionsSegments(plate, plateBounds);
                // With openings the whole list goes to the base class method, including numbers
                // listed in HideStanchionsByNumber; the hide list is only applied in the loop
                // below.
                if (_input.ViewModel.General.Openings.Any())
                    CreateStanchionsInOpening(_input, stanchionSegments, _geometry);
                else
                    for (var index = 0; index < stanchionSegments.Count; index++)
                    {
                        // HideStanchionsByNumber is 1-based, so the first segment, at index 0, is
                        // checked as number 1.
                        if (_frame.HideStanchionsByNumber.Contains(index + 1)) continue;

                        var segment = stanchionSegments[index];
                        // Trims the line to where it crosses the offset polygon contour; if it
                        // does not cross in exactly two points, the untrimmed line is used.
                        var resizedSegment = StanchionHelper.FindIntersections(segment.GetSegment(), _geometry);
                        var stanchion = _frame.StanchionQ.Insert(resizedSegment, _frame.Zone);
                        // A fitting is inserted at each end of the trimmed line, positive end
                        // first.
                        _input.ViewModel.General.PolygonGeometry.InsertFitting(_input, stanchion, resizedSegment.PositiveEnd);
                        _input.ViewModel.General.PolygonGeometry.InsertFitting(_input, stanchion, resizedSegment.NegativeEnd);
                        OutsideProfileCreator.AddSegment(stanchion);
                    }

                // The stored list also holds hidden lines, so it contains every computed segment.
                _frame.StanchionByOpeningSegments = stanchionSegments;
            }
            catch (Exception e)
            {
                this.LogError("Error in Create in StanchionByDistanceCreator", e);
            }
        }

        /// <summary>
        /// Returns the lines in creation order, with all end lines first and then the interval
        /// lines. On an exception it logs and returns the lines built so far.
        /// </summary>
        private List<StanchionSegment> GetStanchionsSegments(Plate leadingPlate, List<Vector3> platePoints)
        {
            var stanchionsSegments = new List<StanchionSegment>();
            try
            {
                var planeOffset = new OffsetCreator(platePoints, leadingPlate.OutsideOffsets).GetPoints();
                var boundaryPoints = planeOffset.GetBoundaryPoints();
                var startLine = new Segment3(boundaryPoints[0], boundaryPoints[3]);

                var xSegment = new Segment3(boundaryPoints[0], boundaryPoints[1]);
                var direction = xSegment.Direction;
                // The rounded edge length is reduced by both end member widths plus a fixed 50;
                // for example, 6200 with ends of 45 each leaves 6060.
                var width = xSegment.Length().Round();

                var endWidth = _frame.EndQ.GetWidth() + _frame.SecondEndQ.GetWidth() + 50;
                width -= endWidth;

                var currentWidth = _frame.GetCenterToCenterDistance();

                // The start line is resized at its two ends by the bottom and top member widths,
                // and every translated copy inherits that span.
                startLine = startLine.ResizeFromBothSides(_frame.BottomQ.GetWidth(), _frame.TopQ.GetWidth());
                var result = startLine;
                var index = 0;

                // Create end stanchions
                var endCount = Math.Floor(width / leadingPlate.PlateWidth);
                // endCount is the number of whole plate widths that fit, for example 6060 / 1200
                // floors to 5. Each step moves result along the picker X axis by the plate width
                // plus the split offset, using only half the offset on the first step. With width
                // 1200 and offset 4 the lines sit at 1202, 2406 and 3610 from the start line.
                for (var i = 0; i < endCount; i++)
                {
                    var stanchionWidth = leadingPlate.PlateWidth;
                    if (i == 0)
                    {
                        stanchionWidth += leadingPlate.SplitLineOffset * 0.5;
                    }
                    else
                    {
                        stanchionWidth += leadingPlate.SplitLineOffset;
                    }
                    result = result.Translate(stanchionWidth * _input.PickerInput.AxisX);

                    stanchionsSegments.Add(new StanchionSegment(result)
                    {
                        StanchionPosition = StanchionPosition.EndLine

                    });
                }

                // currentWidth starts at one centre-to-centre distance and grows by it each pass.
                // With spacing 600 and width 6060 the loop runs for 600 through 6000, which is ten
                // passes.
                while (currentWidth < width) // Create interval stanchions
                {
                    // Each candidate is one spacing past the current startLine, which advances
                    // even when a candidate is skipped.
                    var nextLine = startLine.Translate(direction * _frame.GetCenterToCenterDistance());
                    var position = StanchionPosition.Middle;
                    // Only the first candidate (index 0) is shifted back against the direction;
                    // later candidates carry that shift through startLine.
                    if (index == 0)
                        if (leadingPlate.StartWithHalfPlate)
                        {
                            // Halfs start point with plate split
                            var offset = leadingPlate.SplitLineOffset;
                            nextLine = nextLine.Translate(direction * -offset);
                        }
                        else
                        {
                            // Offset by half the split line offset
                            var offset = leadingPlate.SplitLineOffset * 0.5;
                            nextLine = nextLine.Translate(direction * -offset);
                        }

                    if (stanchionsSegments.Any())
                    {
                        // Finds the existing line nearest to the candidate's origin. This includes
                        // the end lines, so intervals that land near an end line are dropped.
                        var closestStanchion = stanchionsSegments.Aggregate((s1, s2) =>
                            s1.GetSegment().DistanceTo(nextLine.Origin) < s2.GetSegment().DistanceTo(nextLine.Origin) ? s1 : s2);

                        var closestDistance = closestStanchion.GetSegment().DistanceTo(nextLine.Origin);

                        // Candidates closer than StanchionMargin are not added, but startLine,
                        // currentWidth and index still advance.
                        if (closestDistance >= _frame.StanchionMargin)
                            stanchionsSegments.Add(new StanchionSegment(nextLine)
                            {
                                StanchionPosition = position
                            });

                        startLine = nextLine;
                        currentWidth += _frame.GetCenterToCenterDistance();
                        index++;
                    }
                    else
                    {
                        // With no lines placed yet there is nothing to clash with, so the
                        // candidate is added unconditionally.
                        stanchionsSegments.Add(new StanchionSegment(nextLine)
                        {
                            StanchionPosition = position
                        });


                        startLine = nextLine;
                        currentWidth += _frame.GetCenterToCenterDistance();
                        index++;
                    }

                }
            }
            catch (Exception e)
            {
                this.LogError("Error in GetStanchionsSegments in StanchionByDistanceCreator", e);
            }

            return stanchionsSegments;
        }
    }
}
