using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Statics;
using TimberFrame.PluginCode.Plugin.Trackers;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.OutsidePlateCreators
{
    /// <summary>
    /// Places one outside sheathing layer on the outer face of the frame: one plate, or plates split
    /// at the studs' end lines around the openings.
    /// </summary>
    public class OutsidePlateLogic : BasePlateCreator
    {
        private readonly PluginInput _input;
        private readonly Plate _plate;
        private readonly Frame _frame;

        public OutsidePlateLogic(PluginInput input, Plate plate)
        {
            _input = input;
            _plate = plate;
            _frame = input.ViewModel.General.Frame;
        }

        /// <summary>
        /// Create outside plate
        /// </summary>
        public void Create(List<Vector3> framePoints, int index)
        {
            try
            {
                // The plate's offsets first, then its outside offsets, as the other outside layers.
                var plateContourPoints = new OffsetCreator(framePoints, _plate.GetOffsets(_input)).GetPoints();
                plateContourPoints = new OffsetCreator(plateContourPoints, _plate.OutsideOffsets).GetPoints();

                // Layers before this one lie underneath it, so it moves outward (-AxisY) by their
                // plate thickness or batten width.
                var offsetMove = _frame.OutsidePlates.Take(index).Sum(s => s.ObjectPlateType == ObjectPlateType.Plate
                    ? s.PlateQ.Thickness
                    : s.OutsideProfile.BattenQ.GetWidth());
                plateContourPoints = plateContourPoints.Translate(offsetMove * -_input.PickerInput.AxisY)
                    .GetReorderedPointsInDirection(_input.PickerInput.StartPointForReordering, _input.PickerInput.AxisX);
                _plate.Contour = plateContourPoints;

                var openingPoints = GetOpeningPoints(_input, _plate, plateContourPoints);
                openingPoints.AddRange(GetOpeningDoorPoints(_input, _plate, plateContourPoints));

                if (_plate.PlateSplitOption != PlateSplitOption.SplitPlate)
                {
                    var plate = _plate.PlateQ.Insert(plateContourPoints.Select(s => new PolyPointQ(s)), _plate.Zone);
                    PartTracker.AddOutsidePlateWithIndex(plate, index);
                    foreach (var opening in openingPoints)
                    {
                        CutHelper.CutWithPoints(plate, opening, _plate.PlateQ.Thickness * 3, Depth.Middle);
                    }

                    return;
                }

                // The studs' end lines, on this plate's face, split the plate; each line is doubled
                // SplitLineOffset apart so neighbouring plates do not touch.
                var plane = new Face3(plateContourPoints).Plane;
                var splitSegments = new List<Segment3>();
                foreach (var splitLine in (_plate.SplitLines ?? new List<StanchionSegment>())
                             .Where(s => s.StanchionPosition == StanchionPosition.EndLine))
                {
                    var segment = splitLine.GetSegment().GetProjectedSegment(plane).ResizeFromBothSides(-1500, -1500);
                    splitSegments.Add(segment.Translate(0.5 * _plate.SplitLineOffset * -_input.PickerInput.AxisX));
                    splitSegments.Add(segment.Translate(0.5 * _plate.SplitLineOffset * _input.PickerInput.AxisX));
                }

                var flagBased = _frame.PlateSplitType == PlateSplitType.FlagBased || !_input.ViewModel.General.Openings.Any();
                var contours = new SplitContourCreator(plateContourPoints, openingPoints, splitSegments, _plate.SplitLineOffset,
                    flagBased, _plate.PlateHeight).GetContours();

                foreach (var contourPoints in contours)
                {
                    var contour = new OffsetCreator(contourPoints, new List<double>()).GetPoints();
                    // Slivers left between the doubled split lines are not plates.
                    if (contour.Count < 3 || contour.ToLinkedSegmentList().Min(s => s.Length()) <= 20)
                    {
                        continue;
                    }

                    var plate = _plate.PlateQ.Insert(contour.Select(s => new PolyPointQ(s)), _plate.Zone);
                    PartTracker.AddOutsidePlateWithIndex(plate, index);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in Create in OutsidePlateLogic", e);
            }
        }
    }
}
