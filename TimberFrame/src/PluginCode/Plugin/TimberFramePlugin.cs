/*
 * Defines the wall-frame component's input and builds the frame from it. DefineInput asks for two
 * base points and then an outline polygon, and Run receives that input in the same order. Run
 * reads the stored settings and bundles them with the component and the picked input into one
 * PluginInput. It hands that to PluginCreator and only afterwards appends the settings to the
 * external database. Any exception is logged and turns into a false result.
 */
using System;
using System.Collections.Generic;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Plugins;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;
using TimberFrame.PluginCode.Plugin.ViewModels;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin
{
    /// <summary>
    /// The wall-frame plug-in that Tekla Structures runs for each wall component: the two base
    /// points and the outline are its input, the settings are the component's stored view model.
    /// </summary>
    [Plugin("Britemex_Timber_Frame")]
    [PluginUserInterface("TimberFrame.PluginCode.PluginUI.MainWindow")]
    public class TimberFramePlugin : PluginBase
    {
        public override List<InputDefinition> DefineInput()
        {
            var picker = new Picker();
            var basePoints = picker.PickPoints(Picker.PickPointEnum.PICK_TWO_POINTS, "Kies 2 punten voor de frame basis.");
            var outline = picker.PickPoints(Picker.PickPointEnum.PICK_POLYGON, "Kies de omtrek van het frame.");
            // The order of this list, with the base points before the outline, is the order Run
            // passes on to PickerInput.
            return new List<InputDefinition> { new InputDefinition(basePoints), new InputDefinition(outline) };
        }

        public override bool Run(List<InputDefinition> input)
        {
            try
            {
                var viewModel = Component.GetMainWindowViewModel<MainWindowViewModel>();
                var pluginInput = new PluginInput
                {
                    ViewModel = viewModel,
                    Component = Component,
                    PickerInput = new PickerInput(input, Component, viewModel)
                };
                new PluginCreator(pluginInput).Create();
                // This is reached only when Create returned without throwing, so a failed build
                // appends nothing.
                Component.AppendLineToDatabase(viewModel);
                return true;
            }
            catch (Exception e)
            {
                this.LogError("Error in Run in TimberFramePlugin", e);
                return false;
            }
        }
    }
}
