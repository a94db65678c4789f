/*
 * Lays stanchion lines across the plate area at every half leading width and inserts them,
 * labelling them alternately Middle and EndLine. Create builds a start line from the boundary
 * points of the given contour and resizes it by the bottom and top member widths. It then asks
 * GetStanchionsSegments for the lines. When openings exist it hands them to
 * CreateStanchionsInOpening; otherwise it inserts each trimmed line with fittings at both ends.
 * The list is then stored on the frame as StanchionByOpeningSegments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators;
using TimberFrame.PluginCode.Plugin.Creators.PolygonGeometyCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;

namespace TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators
{
    public class StanchionByPlateFlagCreator : BaseStanchionCreator
    {
        private readonly PluginInput _input;
        private readonly Plate _leadingPlate;
        private readonly List<Vector3> _platePoints;
        private readonly double _leadingWidth;
        private readonly Frame _frame;
        private readonly PolygonGeometry _geometry;

        public StanchionByPlateFlagCreator(PluginInput input, Plate leadingPlate, List<Vector3> platePoints, double leadingWidth)
        {
            _input = input;
            _leadingPlate = leadingPlate;
            _platePoints = platePoints;
            _leadingWidth = leadingWidth;
            _frame = input.ViewModel.General.Frame;
            _geometry = input.ViewModel.General.PolygonGeometry;
        }

        public void Create()
        {
            try
            {
                var boundaryPoints = _platePoints.GetBoundaryPoints();
                var startLine = new Segment3(boundaryPoints[0], boundaryPoints[3]);
                // Resizing by the bottom and top member widths sets the span that every translated
                // copy inherits.
                startLine = startLine.ResizeFromBothSides(_frame.BottomQ.GetWidth(), _frame.TopQ.GetWidth());
                var segments = GetStanchionsSegments(startLine);
                if (_input.ViewModel.General.Openings.Any())
                {
                    // Hidden stanchion numbers are not filtered on this path.
                    CreateStanchionsInOpening(_input, segments, _geometry);
                }
                else
                {
                    for (var index = 0; index < segments.Count; index++)
                    {
                        // Numbers in HideStanchionsByNumber are 1-based, matching index + 1.
                        if (_frame.HideStanchionsByNumber.Contains(index + 1)) continue;

                        var segment = segments[index];
                        // The line is trimmed to the offset contour when it crosses it in exactly
                        // two points; otherwise it is used as is.
                        var resizedSegment = StanchionHelper.FindIntersections(segment.GetSegment(), _geometry);
                        var stanchion = _frame.StanchionQ.Insert(resizedSegment, _frame.Zone);
                        _input.ViewModel.General.PolygonGeometry.InsertFitting(_input, stanchion, resizedSegment.PositiveEnd);
                        _input.ViewModel.General.PolygonGeometry.InsertFitting(_input, stanchion, resizedSegment.NegativeEnd);
                        OutsideProfileCreator.AddSegment(stanchion);
                    }
                }

                // The stored list includes any lines that were hidden above.
                _frame.StanchionByOpeningSegments = segments;
            }
            catch (Exception e)
            {
                this.LogError("Error in Create in StanchionByPlateFlagCreator", e);
            }
        }

        /// <summary>
        /// No margin check is done here, so every step yields a line. On an exception it logs and
        /// returns the lines built so far.
        /// </summary>
        private List<StanchionSegment> GetStanchionsSegments(Segment3 startLine)
        {
            var stanchionsSegments = new List<StanchionSegment>();
            try
            {
                var boundaryPoints = _platePoints.GetBoundaryPoints();
                var xSegment = new Segment3(boundaryPoints[0], boundaryPoints[1]);
                // The step is half the leading width, so a width of 1200 gives a step of 600.
                var currentWidth = _leadingWidth * 0.5;
                var direction = xSegment.Direction;
                var width = xSegment.Length().Round();

                // The usable width is the rounded edge length less both end member widths, with no
                // extra allowance.
                var endWidth = _frame.EndQ.GetWidth() + _frame.SecondEndQ.GetWidth();
                width -= endWidth;

                // index is a running distance (a double) and result counts the lines. With a step
                // of 600 and a width of 6000, index takes the values 600 through 5400, giving nine
                // lines.
                var index = currentWidth;
                var result = 0;
                while (index < width)
                {
                    // Each line is one step past the previous one, because startLine is replaced
                    // by it below.
                    var nextLine = startLine.Translate(direction * currentWidth);
                    var position = StanchionPosition.EndLine;
                    // Only the first line can be shifted. It moves back by half the split offset
                    // unless the plate starts with a half plate, and that shift carries to every
                    // later line.
                    if (result == 0)
                        if (_leadingPlate.StartWithHalfPlate)
                        {
                        }
                        else
                        {
                            var offset = _leadingPlate.SplitLineOffset * 0.5;
                            nextLine = nextLine.Translate(direction * -offset);
                        }

                    if (result % 2 == 0) position = StanchionPosition.Middle;
                    stanchionsSegments.Add(new StanchionSegment(nextLine)
                    {
                        StanchionPosition = position
                    });

                    index += currentWidth;
                    startLine = nextLine;
                    result++;
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in GetStanchionsSegments in StanchionByPlateFlagCreator", e);
            }

            return stanchionsSegments;
        }
    }
}
