/*
 * Applies dashboard opening settings to every frame plugin in the list. For each plugin component
 * it loads the main window view model, and for each opening it overwrites part attributes on
 * sixteen frame beams. It then reports progress, appends the view model to the database and
 * modifies the component. The four beams of the opening's adjustment frame and the four of its
 * window frame's adjustment frame take OpeningData.AdjustmentBeamQ values, and both day sides take
 * DaySideQ values. A value replaces the existing one only if it is a non-empty string or a
 * positive integer.
 */
using System;
using System.Collections.Generic;
using TimberFrame.DashboardCode.Models;
using TimberFrame.Framework.BaseExtensions;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Model;
using TimberFrame.PluginCode.Plugin.ViewModels;
using static System.Net.Mime.MediaTypeNames;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;
using Tekla.Structures.Geometry3d;
using TimberFrame.PluginCode.Plugin.Profiles;
using Britemex.Logger.BaseLogger.Extensions;
using System.Threading;

namespace TimberFrame.DashboardCode.Updaters
{
    public class OpeningUpdater : BaseUpdater
    {
        private readonly OpeningData _openingData;
        private readonly List<Component> _framePlugins;
        private readonly CancellationToken _cancellationToken;

        public OpeningUpdater(OpeningData openingData, List<Component> framePlugins, CancellationToken cancellationToken)
        {
            _openingData = openingData;
            _framePlugins = framePlugins;
            _cancellationToken = cancellationToken;
        }

        public void Update()
        {
            try
            {
                // count fixes the progress divisor; with no plugins nothing is reported and
                // nothing is modified.
                var count = _framePlugins.Count;

                for (int i = 0; i < _framePlugins.Count; i++)
                {
                    // Cancellation is seen only between plugins, so plugins already handled stay
                    // modified and the current one is never cut short.
                    if (_cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    Component framePlugin = _framePlugins[i];
                    var viewModel = framePlugin.GetMainWindowViewModel<MainWindowViewModel>();

                    // The beam objects are reached through the view model and changed in place,
                    // which is why the write-back below carries the changes. A null frame or day
                    // side throws here, outside the per-beam try, and ends the whole run.
                    foreach (var item in viewModel.General.Openings)
                    {
                        UpdateAdjustmentProfile(item.AdjustmentFrame.BottomQ);
                        UpdateAdjustmentProfile(item.AdjustmentFrame.LeftQ);
                        UpdateAdjustmentProfile(item.AdjustmentFrame.TopQ);
                        UpdateAdjustmentProfile(item.AdjustmentFrame.RightQ);
                        UpdateAdjustmentProfile(item.WindowFrame.AdjustmentFrame.BottomQ);
                        UpdateAdjustmentProfile(item.WindowFrame.AdjustmentFrame.LeftQ);
                        UpdateAdjustmentProfile(item.WindowFrame.AdjustmentFrame.TopQ);
                        UpdateAdjustmentProfile(item.WindowFrame.AdjustmentFrame.RightQ);

                        UpdateDaySideProfile(item.DaySide.BottomQ);
                        UpdateDaySideProfile(item.DaySide.LeftQ);
                        UpdateDaySideProfile(item.DaySide.TopQ);
                        UpdateDaySideProfile(item.DaySide.RightQ);

                        UpdateDaySideProfile(item.WindowFrame.DaySide.BottomQ);
                        UpdateDaySideProfile(item.WindowFrame.DaySide.LeftQ);
                        UpdateDaySideProfile(item.WindowFrame.DaySide.TopQ);
                        UpdateDaySideProfile(item.WindowFrame.DaySide.RightQ);
                    }

                    // Example: 3 plugins report about 33.3, 66.7 and 100, each before that plugin
                    // is written back.
                    var progress = (double)(i + 1) / count * 100;
                    OnProgressChanged(progress);

                    framePlugin.AppendLineToDatabase(viewModel);
                    framePlugin.Modify();
                }
            } catch (Exception ex)
            {
                // Caught outside the loop, so a failure skips all remaining plugins while those
                // already handled keep their changes.
                this.LogError("Error in Update in OpeningUpdater", ex);
            }
        }
        /// <summary>
        /// Sets only material, finish, class and numbering and leaves Profile untouched. For
        /// example, a wanted PartNumber of 0 leaves the beam's number as it was.
        /// </summary>
        private void UpdateAdjustmentProfile(FrameBeamQ frameBeam)
        {
            try
            {
                frameBeam.Material = UpdateString(frameBeam.Material, _openingData.AdjustmentBeamQ.Material);
                frameBeam.Finish = UpdateString(frameBeam.Finish, _openingData.AdjustmentBeamQ.Finish);
                frameBeam.Class = UpdatInt(frameBeam.Class, _openingData.AdjustmentBeamQ.Class);
                frameBeam.PartPrefix = UpdateString(frameBeam.PartPrefix, _openingData.AdjustmentBeamQ.PartPrefix);
                frameBeam.PartNumber = UpdatInt(frameBeam.PartNumber, _openingData.AdjustmentBeamQ.PartNumber);
                frameBeam.AssemblyPrefix = UpdateString(frameBeam.AssemblyPrefix, _openingData.AdjustmentBeamQ.AssemblyPrefix);
                frameBeam.AssemblyNumber = UpdatInt(frameBeam.AssemblyNumber, _openingData.AdjustmentBeamQ.AssemblyNumber);
            }
            catch (Exception ex)
            {
                // Each beam has its own try, so a failing beam is logged and the other beams of
                // the opening are still updated; fields set before the failure stay set.
                this.LogError("Error in UpdateAdjustmentProfile in OpeningUpdater", ex);
            }
        }

        /// <summary>
        /// Same merge as the adjustment beams, but the values come from DaySideQ, and Profile is
        /// again left unchanged.
        /// </summary>
        private void UpdateDaySideProfile(FrameBeamQ frameBeam)
        {
            try
            {
                frameBeam.Material = UpdateString(frameBeam.Material, _openingData.DaySideQ.Material);
                frameBeam.Finish = UpdateString(frameBeam.Finish, _openingData.DaySideQ.Finish);
                frameBeam.Class = UpdatInt(frameBeam.Class, _openingData.DaySideQ.Class);
                frameBeam.PartPrefix = UpdateString(frameBeam.PartPrefix, _openingData.DaySideQ.PartPrefix);
                frameBeam.PartNumber = UpdatInt(frameBeam.PartNumber, _openingData.DaySideQ.PartNumber);
                frameBeam.AssemblyPrefix = UpdateString(frameBeam.AssemblyPrefix, _openingData.DaySideQ.AssemblyPrefix);
                frameBeam.AssemblyNumber = UpdatInt(frameBeam.AssemblyNumber, _openingData.DaySideQ.AssemblyNumber);
            }
            catch (Exception ex)
            {
                this.LogError("Error in UpdateAdjustmentProfile in OpeningUpdater", ex);
            }

        }
    }
}
