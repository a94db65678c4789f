/*
 * Places stanchion beams across a plate that has no opening. GetStanchionsSegments walks along the
 * plate boundary in steps of half the leading width and produces one vertical line per step,
 * alternating between Middle and EndLine. Create clips each line to the polygon geometry, inserts
 * a beam with fittings at both ends, and registers the beam with OutsideProfileCreator. It then
 * stores every computed segment on the frame.
 */
using System;
using System.Collections.Generic;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators;
using TimberFrame.PluginCode.Plugin.Creators.PolygonGeometyCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;
using TimberFrame.PluginCode.PluginSetup;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using BaseExtensions = TimberFrame.Framework.BaseExtensions;
using Tekla.BIM.Geometry;

namespace TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators
{
    public class StanchionByPlateWithoutOpeningCreator
    {
        private readonly PluginInput _input;
        private readonly Plate _leadingPlate;
        private readonly List<Vector3> _platePoints;
        private readonly double _leadingWidth;
        private readonly Frame _frame;
        private readonly PolygonGeometry _geometry;

        public StanchionByPlateWithoutOpeningCreator(PluginInput input, Plate leadingPlate, List<Vector3> platePoints, double leadingWidth)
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
                var stanchionSegments = GetStanchionsSegments();
                for (int i = 0; i < stanchionSegments.Count; i++)
                {
                    // HideStanchionsByNumber holds 1-based positions, hence i + 1. Hidden
                    // stanchions get no beam but remain in the list stored on the frame.
                    if (_frame.HideStanchionsByNumber.Contains(i + 1))
                    {
                        continue;
                    }

                    var segment = stanchionSegments[i];
                    // The line is clipped to the polygon geometry first, and the fittings go on
                    // the ends of the clipped line rather than the original one.
                    var intersectionSegment = StanchionHelper.FindIntersections(segment.GetSegment(), _geometry);
                    var beam = _frame.StanchionQ.Insert(intersectionSegment, _frame.Zone);
                    _input.ViewModel.General.PolygonGeometry.InsertFitting(_input, beam, intersectionSegment.PositiveEnd);
                    _input.ViewModel.General.PolygonGeometry.InsertFitting(_input, beam, intersectionSegment.NegativeEnd);
                    OutsideProfileCreator.AddSegment(beam);
                }

                _frame.StanchionByOpeningSegments = stanchionSegments;
            }
            catch (Exception ex)
            {
                this.LogError("Error in Create in StanchionByPlateWithoutOpeningCreator", ex);
            }
        }

        private List<StanchionSegment> GetStanchionsSegments()
        {
            var segments = new List<StanchionSegment>();
            try
            {
                // plNegative is resized by the combined width of the two end members, and its
                // rounded length sets how far the loop below runs.
                var quantityWidth = _frame.EndQ.GetWidth() + _frame.SecondEndQ.GetWidth();
                var points = _platePoints.GetBoundaryPoints();
                var plNegative = new Segment3(points[0], points[1]).ResizeFromBothSides(0, quantityWidth);
                // plPositive, from boundary point 0 to point 3, is the template line that gets
                // shifted. It is first resized by the bottom and top member widths.
                var plPositive = new Segment3(points[0], points[3]);
                var halfLength = _leadingWidth * 0.5;
                var direction = plNegative.Direction;
                var totalLength = Segment3Extensions.Length(plNegative).Round(0);
                var currentLength = halfLength;
                plPositive = plPositive.ResizeFromBothSides(_frame.BottomQ.GetWidth(), (_frame.TopQ.GetWidth()));
                var index = 0;
                // Each pass moves the previous line by half a leading width, and positions
                // alternate Middle on even indexes and EndLine on odd ones. For example, a total
                // of 3000 with width 1200 steps while 600, 1200, 1800 and 2400 are below 3000,
                // giving four lines: Middle, EndLine, Middle, EndLine.
                while (currentLength < totalLength)
                {
                    var placePositive = plPositive.Translate(direction * (halfLength));
                    var position = StanchionPosition.EndLine;
                    if (index == 0)
                    {
                        // Only the first line is pulled back by half the split line offset, but
                        // each later line is built from the one before, so the shift carries
                        // through to all of them.
                        var lengthOffset = _leadingPlate.SplitLineOffset * 0.5;
                        placePositive = placePositive.Translate(direction * (-lengthOffset));
                    }

                    if (index % 2 == 0)
                    {
                        position = StanchionPosition.Middle;
                    }

                    segments.Add(new StanchionSegment(placePositive) { StanchionPosition = position });
                    currentLength += halfLength;
                    plPositive = placePositive;
                    index++;
                }
            }
            catch (Exception ex)
            {
                // On error the segments found so far are returned, and Create places those.
                this.LogError("Error in GetStanchionsSegments in StanchionByPlateCreator", ex);
            }

            return segments;
        }
    }
}
