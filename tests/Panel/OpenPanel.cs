using System;
using System.Linq;
using Fusion;
using TimberFrame.PanelCode;
using TimberFrame.Tests.DirectModification;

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

        /// <summary>Shows a section's view and activates the section for the wall.</summary>
        public T Section<T, TActivate>(string viewName) where T : WindowViewModel where TActivate : Delegate
        {
            var viewModel = (T)Host.Show(viewName);
            Host.Invoke<TActivate>(m => m.DynamicInvoke(Wall.Setup));
            return viewModel;
        }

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
