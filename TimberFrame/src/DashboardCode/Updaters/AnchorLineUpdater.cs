/*
 * Pushes dashboard anchor settings into every frame plugin in the list. For each plugin component
 * it loads the main window view model, adds the anchor lines from AnchorData, and overrides the
 * default anchor part attributes of all its anchor lines. It then reports progress, writes the
 * view model back and modifies the component. A value from AnchorData.AnchorBeamQ replaces the
 * current one only when the BaseUpdater helpers accept it.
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
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Models;
using Britemex.Logger.BaseLogger.Extensions;
using System.Threading;

namespace TimberFrame.DashboardCode.Updaters
{
    public class AnchorLineUpdater : BaseUpdater
    {
        private readonly AnchorData _data;
        private readonly List<Component> _framePlugins;
        private readonly CancellationToken _cancellationToken;

        public AnchorLineUpdater(AnchorData data, List<Component> framePlugins, CancellationToken cancellationToken)
        {
            _data = data;
            _framePlugins = framePlugins;
            _cancellationToken = cancellationToken;
        }

        public void Update()
        {
            try
            {
                // count is read once as the progress divisor; with an empty list the loop never
                // runs and no progress is raised.
                var count = _framePlugins.Count;

                for (int i = 0; i < _framePlugins.Count; i++)
                {
                    // Checked only between plugins, so a plugin already started is finished, and
                    // those before it keep their changes.
                    if (_cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    Component framePlugin = _framePlugins[i];
                    var viewModel = framePlugin.GetMainWindowViewModel<MainWindowViewModel>();

                    foreach (var item in _data.AnchorLines)
                    {
                        viewModel.General.AnchorLines.Add(item);
                    }

                    // Covers every anchor line in the view model, both the ones it already had and
                    // the ones just added, so existing lines also get the new defaults.
                    foreach (var item in viewModel.General.AnchorLines)
                    {
                        UpdateAnchorProfile(item.DefaultAnchorQ);
                    }

                    // Example: with 4 plugins the first reports 25 and the last 100; progress is
                    // raised before the write-back below.
                    var progress = (double)(i + 1) / count * 100;
                    OnProgressChanged(progress);

                    framePlugin.AppendLineToDatabase(viewModel);
                    framePlugin.Modify();
                }
            }
            catch (Exception ex)
            {
                // Caught outside the loop, so one failure ends the run: earlier plugins stay
                // modified and the rest are skipped.
                this.LogError("Error in Update in OpeningUpdater", ex);
            }
        }
        private void UpdateAnchorProfile(AnchorQ frameBeam)
        {
            try
            {
                // A string is taken only if it is non-empty and an int only if it is positive, so
                // a Class of 3 with a wanted 0 stays 3.
                frameBeam.Profile = UpdateString(frameBeam.Profile, _data.AnchorBeamQ.Profile);
                frameBeam.Material = UpdateString(frameBeam.Material, _data.AnchorBeamQ.Material);
                frameBeam.Finish = UpdateString(frameBeam.Finish, _data.AnchorBeamQ.Finish);
                frameBeam.Class = UpdatInt(frameBeam.Class, _data.AnchorBeamQ.Class);
                frameBeam.PartPrefix = UpdateString(frameBeam.PartPrefix, _data.AnchorBeamQ.PartPrefix);
                frameBeam.PartNumber = UpdatInt(frameBeam.PartNumber, _data.AnchorBeamQ.PartNumber);
                frameBeam.AssemblyPrefix = UpdateString(frameBeam.AssemblyPrefix, _data.AnchorBeamQ.AssemblyPrefix);
                frameBeam.AssemblyNumber = UpdatInt(frameBeam.AssemblyNumber, _data.AnchorBeamQ.AssemblyNumber);
            }
            catch (Exception ex)
            {
                // Fields set before a failure keep their new values, and the caller moves on to
                // the next anchor line.
                this.LogError("Error in UpdateAnchorProfile in OpeningUpdater", ex);
            }
        }
    }
}
