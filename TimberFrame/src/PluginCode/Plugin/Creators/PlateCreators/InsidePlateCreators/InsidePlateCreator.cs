/*
 * Creates the frame's inside plates, skipping any plate whose PlateQ.Create is false. The polygon
 * contour is shifted once along the picker's Y axis by the frame's default profile height. That
 * contour is handed, together with the plate's index, to a new InsidePlateLogic for each enabled
 * plate. Before that, the plate's split lines are set: they come from the frame's
 * stanchion-by-opening segments unless the plate has manual split lines. An exception thrown while
 * creating a plate is logged and stops the remaining plates.
 */
using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.Statics;
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.PluginCode.Plugin.Trackers;
using Britemex.Logger;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.InsidePlateCreators
{
    public class InsidePlateCreator : BasePlateCreator
    {
        readonly PluginInput _input;
        readonly Frame _frame;
        public InsidePlateCreator(PluginInput input)
        {
            _input = input;
            _frame = input.ViewModel.General.Frame;
        }
        public void Create()
        {
            try
            {
                // The contour is translated once before the loop, so every plate gets the same
                // shifted contour. For example, a default profile height of 45 moves each point 45
                // along AxisY.
                var translatedPolygonPoints = _input.ViewModel.General.PolygonGeometry.PolygonContour
                    .Translate(_frame.DefaultProfileHeight * _input.PickerInput.AxisY);

                // The loop uses an index rather than foreach because the position i is passed on
                // to InsidePlateLogic.
                for (int i = 0; i < _frame.InsidePlates.Count; i++)
                {
                    Plate plate = _frame.InsidePlates[i];
                    if (!plate.PlateQ.Create) { continue; }
                    SetSplitlines(plate);
                    new InsidePlateLogic(_input, plate).Create(translatedPolygonPoints, i);
                }
            }
            catch (Exception e) { this.LogError("Error in Create in InsidePlateCreator", e); }
        }

        void SetSplitlines(Plate plate)
        {
            try
            {
                // This runs before the manual check, so even manual plates end up with a non-null
                // list.
                if (plate.SplitLines == null) { plate.SplitLines = new List<StanchionSegment>(); }
                if (plate.ManualSplitLines) { return; }
                // Automatic plates replace whatever split lines they held with the frame's
                // stanchion-by-opening segments.
                plate.SplitLines = _frame.StanchionByOpeningSegments;

            }
            catch (Exception e) { this.LogError("Error in SetSplitlines in OutsidePlateCreator", e); }
        }
    }
}
