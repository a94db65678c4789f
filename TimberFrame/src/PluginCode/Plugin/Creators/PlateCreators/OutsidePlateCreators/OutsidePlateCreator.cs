/*
 * Creates the model objects for a frame's outside plates. It walks the frame's outside plate list,
 * skips plates not flagged for creation, sets each plate's split lines, and then hands the plate
 * to a creator chosen by its object type. Each creator gets the polygon contour and the plate's
 * list index. Any exception is logged, and it also ends the loop for the plates that follow.
 */
using System;
using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateBoardCreators;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.OutsidePlateCreators
{
    public class OutsidePlateCreator : BasePlateCreator
    {
        private readonly PluginInput _input;
        private readonly Frame _frame;

        public OutsidePlateCreator(PluginInput input)
        {
            this._input = input;
            // The frame is read once here, so Create and SetSplitlines both work on the frame that
            // was current when this object was built.
            this._frame = input.ViewModel.General.Frame;
        }

        public void Create()
        {
            try
            {
                List<Vector3> coordinates = _input.ViewModel.General.PolygonGeometry.PolygonContour;

                // The index i counts every plate, skipped ones included, so the creators receive
                // the plate's position in OutsidePlates and not a count of created plates.
                for (int i = 0; i < _frame.OutsidePlates.Count; i++)
                {
                    Plate plate = _frame.OutsidePlates[i];
                    if (!plate.PlateQ.Create) continue;

                    // Split lines are set before dispatch, so every creator below sees the plate's
                    // final SplitLines.
                    SetSplitlines(plate);

                    // Each plate has a single type, so at most one branch runs; a type matching
                    // none of the five makes nothing.
                    if (plate.ObjectPlateType == ObjectPlateType.Plate)
                    {
                        new OutsidePlateLogic(_input, plate).Create(coordinates, i);
                    }
                    if (plate.ObjectPlateType == ObjectPlateType.ProfileHorizontal)
                    {
                        new OutsideHorizontalProfileCreator(_input, plate, coordinates, i).Create();
                    }
                    if (plate.ObjectPlateType == ObjectPlateType.ProfileVertical)
                    {
                        new OutsideVerticalProfileCreator(_input, plate, coordinates, i).Create();
                    }
                    if (plate.ObjectPlateType == ObjectPlateType.BoardVertical)
                    {
                        new OutsideVerticalBoardCreator(_input, plate, coordinates, i).Create();
                    }
                    if (plate.ObjectPlateType == ObjectPlateType.BoardHorizontal)
                    {
                        new OutsideHorizontalBoardCreator(_input, plate, coordinates, i).Create();
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in Create in OutsidePlateCreator", e);
            }
        }

        private void SetSplitlines(Plate plate)
        {
            try
            {
                // With manual split lines this null check is what leaves the plate with an empty
                // list rather than null.
                if (plate.SplitLines == null)
                {
                    plate.SplitLines = new List<StanchionSegment>();
                }
                // Without manual split lines, any existing lines are replaced by the frame's
                // stanchion-by-opening segments.
                if (!plate.ManualSplitLines)
                    plate.SplitLines = this._frame.StanchionByOpeningSegments;
            }
            catch (Exception e)
            {
                this.LogError("Error in SetSplitlines in OutsidePlateCreator", e);
            }
        }
    }
}
