using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.InsidePlateCreators;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Statics;
using TimberFrame.PluginCode.Plugin.Trackers;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.OutsidePlateCreators
{
    /// <summary>
    /// Places one outside sheathing layer on the outer face of the frame: one plate, or plates split
    /// as the inside layers are.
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

                var doorPoints = GetOpeningDoorPoints(_input, _plate, plateContourPoints);
                var openingPoints = GetOpeningPoints(_input, _plate, plateContourPoints).Concat(doorPoints).ToList();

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

                // Split as the inside layers are (their code), the doors cut out of the outline first.
                var insidePlateLogic = new InsidePlateLogic(_input, _plate);
                foreach (var contour in insidePlateLogic.GetSplitContours(insidePlateLogic.GetPlateFace(_input, _plate, plateContourPoints)))
                {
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
