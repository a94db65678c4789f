/*
 * Pushes one set of frame settings into each frame plugin component in turn and then saves it. For
 * each component it reads the main view model and copies frame height, default profile sizes,
 * phase and assembly attributes when those are set. It then passes every frame and opening profile
 * through UpdateProfile, reports progress, appends the view model to the database and modifies the
 * component. The FrameData and the cancellation token are fixed at construction, and the token is
 * checked once per component. An exception outside UpdateProfile is logged and ends the loop for
 * all components that remain.
 */
using TimberFrame.DashboardCode.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.ViewModels;
using TimberFrame.PluginCode.Plugin.Profiles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Tekla.Structures.Model;
using Britemex.Logger;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;
using TimberFrame.Framework.BaseFramework.Helpers;

namespace TimberFrame.DashboardCode.Updaters
{
    public class FrameUpdater : BaseUpdater
    {
        /// <summary>
        /// Source values: a height or size of zero or less, a null or zero-numbered phase, or an
        /// empty attribute set each leave the plugin's own value in place.
        /// </summary>
        private readonly FrameData _frameData;
        private readonly List<Component> _framePlugins;
        private readonly CancellationToken _cancellationToken;

        public FrameUpdater(FrameData frameData, List<Component> framePlugins, CancellationToken cancellationToken)
        {
            _frameData = frameData;
            _framePlugins = framePlugins;
            _cancellationToken = cancellationToken;
        }

        public void Update()
        {
            try
            {
                int totalCount = _framePlugins.Count;

                for (int i = 0; i < _framePlugins.Count; i++)
                {
                    // Checked before each component, so a cancel stops between components and
                    // those already modified stay modified.
                    if (_cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    Component plugin = _framePlugins[i];

                    MainWindowViewModel viewModel = plugin.GetMainWindowViewModel<MainWindowViewModel>();

                    if (_frameData.Height > 0)
                    {
                        viewModel.General.Frame.Height = _frameData.Height;
                    }

                    if (_frameData.DefaultProfileHeight > 0)
                    {
                        viewModel.General.Frame.DefaultProfileHeight = _frameData.DefaultProfileHeight;
                    }
                    
                    if (_frameData.DefaultProfileWidth > 0)
                    {
                        viewModel.General.Frame.DefaultProfileWidth = _frameData.DefaultProfileWidth;
                    }

                    // Needs both a non-null Phase and a non-zero PhaseNumber before the custom
                    // phase replaces the selected one.
                    if (_frameData.CustomPhase?.Phase != null && _frameData.CustomPhase.Phase.PhaseNumber != 0)
                    {
                        viewModel.General.SelectedPhase = _frameData.CustomPhase;
                    }

                    // The view model's attributes are replaced as a whole, and only when the
                    // source holds at least one attribute.
                    if (_frameData.AssemblyProperty.UserDefinedAttributes.Any())
                    {
                        viewModel.General.AssemblyProperty.UserDefinedAttributes = _frameData.AssemblyProperty.UserDefinedAttributes;
                    }

                    // The eight frame profiles, then the eight fixed profiles of each opening plus
                    // every left and right extra profile, all receive the same values.
                    UpdateProfile(viewModel.General.Frame.BottomQ);
                    UpdateProfile(viewModel.General.Frame.EndQ);
                    UpdateProfile(viewModel.General.Frame.SecondEndQ);
                    UpdateProfile(viewModel.General.Frame.TopQ);
                    UpdateProfile(viewModel.General.Frame.TopSecondQ);
                    UpdateProfile(viewModel.General.Frame.StartQ);
                    UpdateProfile(viewModel.General.Frame.SecondStartQ);
                    UpdateProfile(viewModel.General.Frame.StanchionQ);

                    foreach (Opening opening in viewModel.General.Openings)
                    {
                        UpdateProfile(opening.BottomQ);
                        UpdateProfile(opening.BottomRightQ);
                        UpdateProfile(opening.BottomLeftQ);
                        UpdateProfile(opening.RightQ);
                        UpdateProfile(opening.TopQ);
                        UpdateProfile(opening.TopRightQ);
                        UpdateProfile(opening.TopLeftQ);
                        UpdateProfile(opening.LeftQ);

                        foreach (var frameBeam in opening.LeftProfiles)
                        {
                            UpdateProfile(frameBeam);
                        }
                        
                        foreach (var frameBeam in opening.RightProfiles)
                        {
                            UpdateProfile(frameBeam);
                        }
                    }

                    // Completed components as a percentage; for the 2nd of 4, (1+1)/4*100 = 50. It
                    // is reported before that component is saved.
                    double progress = ((double)(i + 1) / totalCount) * 100;
                    OnProgressChanged(progress);

                    // The view model is recorded in the database first, and Modify then applies
                    // the component to the model.
                    plugin.AppendLineToDatabase(viewModel);
                    plugin.Modify();
                }
            }
            catch (Exception e)
            {
                // Because the catch is outside the loop, the first failure skips every later
                // component.
                this.LogError("Error in Update in FrameUpdater", e);
            }
        }

        /// <summary>
        /// Passes each field's current value and the FrameData value to the base helpers and stores
        /// what they return; height and width use the default profile sizes, the other fields use
        /// FrameData.FrameBeamQ.
        /// </summary>
        private void UpdateProfile(FrameBeamQ frameBeam)
        {
            // A failure is logged and skips the rest of this profile's fields; fields set before
            // it keep their new values, and Update goes on to the next profile.
            try
            {
                frameBeam.Height = UpdateDouble(frameBeam.Height, _frameData.DefaultProfileHeight);
                frameBeam.Width = UpdateDouble(frameBeam.Width, _frameData.DefaultProfileWidth);
                frameBeam.Material = UpdateString(frameBeam.Material, _frameData.FrameBeamQ.Material);
                frameBeam.Finish = UpdateString(frameBeam.Finish, _frameData.FrameBeamQ.Finish);
                frameBeam.Class = UpdatInt(frameBeam.Class, _frameData.FrameBeamQ.Class);
                frameBeam.PartPrefix = UpdateString(frameBeam.PartPrefix, _frameData.FrameBeamQ.PartPrefix);
                frameBeam.PartNumber = UpdatInt(frameBeam.PartNumber, _frameData.FrameBeamQ.PartNumber);
                frameBeam.AssemblyPrefix = UpdateString(frameBeam.AssemblyPrefix, _frameData.FrameBeamQ.AssemblyPrefix);
                frameBeam.AssemblyNumber = UpdatInt(frameBeam.AssemblyNumber, _frameData.FrameBeamQ.AssemblyNumber);
            }
            catch (Exception e)
            {
                this.LogError("Error in UpdateProfile in FrameUpdater", e);
            }
        }
    }
}
