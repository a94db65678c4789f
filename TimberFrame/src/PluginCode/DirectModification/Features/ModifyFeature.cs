/*
 * Handles the modify command for the same component type. Activation finds the host, shows the
 * plugin's panel tab and panel, and starts the logger. Each refresh clears the manipulators and
 * drawings, then builds a ViewModelSetup for each selected component and asks the host to activate
 * the overlay and main controls. When session data exists, it also draws the point texts and
 * activates the one control named by the session's active control. Deactivation clears the
 * communicator state through the host.
 */
using System;
using System.Linq;
using System.Windows;
using Fusion;
using Tekla.BIM.DirectManipulation.Features;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.DirectModification.Session;
using TimberFrame.Communicators;
using TimberFrame.Framework.BaseDirectModification.ManipulatorSets.TwoPointSet;

namespace TimberFrame.PluginCode.DirectModification.Features
{
    public class ModifyFeature : DirectManipulationFeature
    {
        private readonly ObjectTypeDescription _objectDescription = new ObjectTypeDescription(-100000, "Britemex_Timber_Frame");
        /// <summary>
        /// Set in OnActivated and read by the refresh and by deactivation. While it is null, every
        /// host call below is skipped.
        /// </summary>
        private IHost _host; 
        
        protected override ActivationDefinitionCollection<FeatureActivationDefinition> GetActivationDefinitions()
        {
            return new ActivationDefinitionCollection<FeatureActivationDefinition>
            {
                FeatureActivationDefinition.RequireModifyCommand(_objectDescription)
            };
        }

        protected override void OnActivated(FeatureActivationEventArgs eventArgs)
        {
            _host = App.Current.Features.FirstOrDefault(feature => feature.Host != null)?.Host; ;

            _host?.Invoke<Communicator.Panels_SetIsTabVisible>(m => m.Invoke("BritemexTimberFramePanel", true));
            _host?.Invoke<Communicator.Panels_Show>(m => m.Invoke("BritemexTimberFramePanel", null));
            _host?.ActivateLogger("Britemex_Timber_Frame");
        }

        protected override void OnRefreshSuggested(FeatureActivationEventArgs eventArgs)
        {
            try
            {
                // Clearing first keeps manipulators and drawings from an earlier refresh from
                // piling up with the new ones.
                eventArgs.Connection.ManipulatorManager.Clear();
                eventArgs.Connection.GraphicsDrawer.Clear();
                var selected = eventArgs.GetSelectedObjects<Tekla.Structures.Model.Component>(_objectDescription).ToList();

                foreach (var component in selected)
                {
                    // The host receives the same setup object for every control activated for this
                    // component.
                    var viewModelSetup = new ViewModelSetup(component, eventArgs);
                    _host?.Invoke<Communicator.Activate_BritemexTimberFrame_OverlayControl>(m => m.Invoke(viewModelSetup));
                    _host?.Invoke<Communicator.Activate_BritemexTimberFrame_MainControl>(m => m.Invoke(viewModelSetup));

                    // Without session data, only the overlay and main controls are activated, with
                    // no point text and no specific control.
                    if (viewModelSetup.SessionData != null)
                    {
                        var pluginPointText = new PluginPointText(viewModelSetup, eventArgs);
              
                        pluginPointText.Create();

                        // A value with no case here activates no further control.
                        switch (viewModelSetup.SessionData.ActiveControl)
                        {
                            case ActiveControl.General:
                                _host?.Invoke<Communicator.Activate_BritemexTimberFrame_GeneralControl>(m => m.Invoke(viewModelSetup));
                                break;
                            case ActiveControl.Opening:
                                _host?.Invoke<Communicator.Activate_BritemexTimberFrame_OpeningControl>(m =>  m.Invoke(viewModelSetup));
                                break;
                            case ActiveControl.Plate:
                                _host?.Invoke<Communicator.Activate_BritemexTimberFrame_PlateControl>(m =>  m.Invoke(viewModelSetup));
                                break;
                            case ActiveControl.AnchorLine:
                                _host?.Invoke<Communicator.Activate_BritemexTimberFrame_AnchorControl>(m =>  m.Invoke(viewModelSetup));
                                break;
                            case ActiveControl.Profile:
                                _host?.Invoke<Communicator.Activate_BritemexTimberFrame_ProfileControl>(m =>  m.Invoke(viewModelSetup));
                                break;
                            case ActiveControl.Random:
                                _host?.Invoke<Communicator.Activate_BritemexTimberFrame_RandomControl>(m =>  m.Invoke(viewModelSetup));
                                break;
                            case ActiveControl.Detail:
                                _host?.Invoke<Communicator.Activate_BritemexTimberFrame_DetailControl>(m =>  m.Invoke(viewModelSetup));
                                break;
                            case ActiveControl.NailLine:
                                _host?.Invoke<Communicator.Activate_BritemexTimberFrame_NailLineControl>(m =>  m.Invoke(viewModelSetup));
                                break;
                            case ActiveControl.Electra:
                                _host?.Invoke<Communicator.Activate_BritemexTimberFrame_ElectraControl>(m =>  m.Invoke(viewModelSetup));
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while handling one component ends the refresh for all components that
                // follow it.
                ShowError(e);
            }
        }

        /// <summary>
        /// Kept apart from the refresh, so that the refresh loads the message box's library only
        /// when it has an error to show.
        /// </summary>
        private static void ShowError(Exception e)
        {
            MessageBox.Show(e.ToString());
        }

        protected override void OnDeactivated()
        {
            try
            {
                // Without a host, for example when OnActivated found none, there is nothing to
                // clear.
                if (_host != null)
                {
                    Communicator.Clear(_host);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnDeactivated in ModifyFeature", e);
            }
        }
    }
}
