/*
 * Creates all stanchions for the frame by running the creator for the chosen divide option, then
 * the manual stanchion creator, each on the polygon contour. Errors are logged, not thrown.
 */
using System;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByDistanceCreators;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByManualDistanceCreators;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;
namespace TimberFrame.PluginCode.Plugin.Creators.StanchionCreators
{
    public class StanchionCreator
    {
        private readonly PluginInput _input;

        private readonly Frame _frame;


        public StanchionCreator(PluginInput input)
        {
            _input = input;
            _frame = input.ViewModel.General.Frame;
        }


        public void Create()
        {
            try
            {
                // BaseStanchionCreator calls Contains on this list when skipping hidden
                // stanchions, so a null list is replaced first and kept on the frame.
                if (_frame.HideStanchionsByNumber == null)
                {
                    _frame.HideStanchionsByNumber = new System.Collections.Generic.List<double>();
                }

                // The option holds a single value, so at most one of these three creators runs;
                // any other value runs none of them.
                if (_frame.StanchionDivideOption == StanchionDivideOption.ByDistance)
                {
                    new StanchionByDistanceCreator(_input, _input.ViewModel.General.PolygonGeometry.PolygonContour)
                        .Create();
                }


                if (_frame.StanchionDivideOption == StanchionDivideOption.ByPlates)
                {
                    new StanchionByPlateCreator(_input, _input.ViewModel.General.PolygonGeometry.PolygonContour)
                        .Create();
                }

                if (_frame.StanchionDivideOption == StanchionDivideOption.ByManualDistances)
                {
                    new StanchionByManualDistanceCreator(_input, _input.ViewModel.General.PolygonGeometry.PolygonContour)
                        .Create();
                }

                // Manual stanchions are added whatever the divide option, after the automatic
                // ones.
                new ManualStanchionCreator(_input, _input.ViewModel.General.PolygonGeometry.PolygonContour)
                    .Create();
            }
            catch (System.Exception e)
            {
                this.LogError("Error in Create in StanchionCreator", e);
            }
        }
    }
}
