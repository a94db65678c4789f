/*
 * Chooses and runs the stanchion layout strategy for plate-based splitting. The constructor
 * offsets the input contour by the frame's edge offsets. Create then offsets that contour again by
 * the leading plate's outside offsets and passes the result to one of three creators. When the
 * split type is OpeningBased it picks the with-opening or without-opening creator, depending on
 * whether openings exist; any other split type uses the flag creator.
 */
using System;
using System.Collections.Generic;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.Framework.BaseExtensions;
using System.Linq;

namespace TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators
{
    public class StanchionByPlateCreator : BaseStanchionCreator
    {
        private readonly PluginInput _input;
        private readonly List<Vector3> _points;
        private readonly Frame _frame;

        public StanchionByPlateCreator(PluginInput input, List<Vector3> points)
        {
            _input = input;
            _frame = input.ViewModel.General.Frame;
            _points = new OffsetCreator(points, _frame.GetEdgeOffsets()).GetPoints();
        }

        public void Create()
        {
            try
            {
                // A missing leading plate is logged as a warning, and none of the three creators
                // runs.
                var leadingPlate = GetLeadingPlate(_input);
                if (leadingPlate == null)
                {
                    this.LogWarning("No plate could be found to act as an leading plate in GetLeadingPlateWidth in StanchionByPlateCreator. Create a plate so this properties could be used in the calculation.");
                    return;
                }

                // The width is computed before branching, even though the with-opening branch does
                // not use it.
                var leadingWidth = GetLeadingPlateWidth(_input);
                var points = new OffsetCreator(_points, leadingPlate.OutsideOffsets).GetPoints();
                if (_frame.PlateSplitType == PlateSplitType.OpeningBased)
                {
                    if (_input.ViewModel.General.Openings.Any())
                    {
                        // This branch passes the plate's own PlateWidth, while the other two
                        // branches receive the value from GetLeadingPlateWidth.
                        var creator = new StanchionByPlateWithOpeningCreator(_input, leadingPlate, points, leadingPlate.PlateWidth);
                        creator.Create();
                    }
                    else
                    {
                        var creator = new StanchionByPlateWithoutOpeningCreator(_input, leadingPlate, points, leadingWidth);
                        creator.Create();
                    }
                }
                else
                {
                    var creator = new StanchionByPlateFlagCreator(_input, leadingPlate, points, leadingWidth);
                    creator.Create();
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in Create in StanchionByPlateCreator", e);
            }
        }
    }
}
