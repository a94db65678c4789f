using System;
using System.Linq;
using Fusion;
using TimberFrame.PanelCode;
using TimberFrame.PanelCode.SubControls.AnchorControls;
using TimberFrame.PanelCode.SubControls.DetailControls;
using TimberFrame.PanelCode.SubControls.ElectraControls;
using TimberFrame.PanelCode.SubControls.GeneralControls;
using TimberFrame.PanelCode.SubControls.NailLineControls;
using TimberFrame.PanelCode.SubControls.OpeningControls;
using TimberFrame.PanelCode.SubControls.PlateControls;
using TimberFrame.PanelCode.SubControls.ProfilesControls;
using TimberFrame.PanelCode.SubControls.RandomControls;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.Tests.DirectModification;
using static TimberFrame.Communicators.Communicator;

namespace TimberFrame.Tests.Panel
{
    /// <summary>
    /// A selected wall (<see cref="SelectedWall"/>) whose host has loaded the side panel's feature:
    /// the host shows the panel's views and passes the section messages, as the main control does.
    /// </summary>
    public class OpenPanel
    {
        public OpenPanel(string settings = "{}", string wall = null)
        {
            Wall = new SelectedWall(settings, wall: wall);
            Host = (Host)Wall.Panel.Host;
            Host.Load(Feature);
        }

        public SelectedWall Wall { get; }

        public Host Host { get; }

        public StartUpFeature Feature { get; } = new StartUpFeature();

        /// <summary>Shows a section's view and activates the section for the wall, as the main control does (one method a section below).</summary>
        private T Section<T, TActivate>(string viewName) where T : WindowViewModel where TActivate : Delegate
        {
            var viewModel = (T)Host.Show(viewName);
            Host.Invoke<TActivate>(m => m.DynamicInvoke(Wall.Setup));
            return viewModel;
        }

        public GeneralControlViewModel General() => Section<GeneralControlViewModel, Activate_BritemexTimberFrame_GeneralControl>("Britemex.Timber.Frame.GeneralControl");

        public OpeningControlViewModel Openings() => Section<OpeningControlViewModel, Activate_BritemexTimberFrame_OpeningControl>("Britemex.Timber.Frame.Opening");

        public PlateControlViewModel Plates() => Section<PlateControlViewModel, Activate_BritemexTimberFrame_PlateControl>("Britemex.Timber.Frame.Plate");

        public ProfileControlViewModel Profiles() => Section<ProfileControlViewModel, Activate_BritemexTimberFrame_ProfileControl>("Britemex.Timber.Frame.Profile");

        public AnchorControlViewModel Anchors() => Section<AnchorControlViewModel, Activate_BritemexTimberFrame_AnchorControl>("Britemex.Timber.Frame.AnchorLine");

        public RandomControlViewModel Random() => Section<RandomControlViewModel, Activate_BritemexTimberFrame_RandomControl>("Britemex.Timber.Frame.Random");

        public DetailControlViewModel Details() => Section<DetailControlViewModel, Activate_BritemexTimberFrame_DetailControl>("Britemex.Timber.Frame.Detail");

        public NailLineControlViewModel NailLines() => Section<NailLineControlViewModel, Activate_BritemexTimberFrame_NailLineControl>("Britemex.Timber.Frame.NailLineOutside");

        public ElectraControlViewModel Electra() => Section<ElectraControlViewModel, Activate_BritemexTimberFrame_ElectraControl>("Britemex.Timber.Frame.Electra");

        /// <summary>The wall selected again: a new setup, which reads the wall's session.</summary>
        public ViewModelSetup SelectedAgain() => new ViewModelSetup(Wall.Wall.Component, Wall.Args);

        /// <summary>What the user does in the next dialog shown.</summary>
        public void OnDialog(Action<WindowViewModel> user)
        {
            Action<WindowViewModel> once = null;
            once = viewModel =>
            {
                Host.UI.DialogShown -= once;
                user(viewModel);
            };
            Host.UI.DialogShown += once;
        }
    }

    /// <summary>What a view does with its view model: runs a command, reads or writes a bound value.</summary>
    public static class View
    {
        public static void Command(this object viewModel, string name, object parameter = null)
        {
            var method = viewModel.GetType().GetMethod(name);
            method.Invoke(viewModel, method.GetParameters().Any() ? new[] { parameter } : null);
        }

        public static T Value<T>(this object viewModel, string name) => (T)viewModel.GetType().GetProperty(name).GetValue(viewModel);

        public static void Set(this object viewModel, string name, object value) => viewModel.GetType().GetProperty(name).SetValue(viewModel, value);
    }
}
