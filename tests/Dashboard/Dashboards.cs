using System.Collections;
using System.Linq;
using Fusion;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using TimberFrame.DashboardCode;
using TimberFrame.DashboardCode.Controls;
using TimberFrame.DashboardCode.DrawingControls;
using TimberFrame.DashboardCode.Windows.DrawingDetailWindows;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.ViewModels;
using TimberFrame.Tests.Plugin;

namespace TimberFrame.Tests.Dashboard
{
    /// <summary>
    /// A wall placed through the example host and a host that has loaded the dashboards' features;
    /// the host shows their views as the dashboard commands do.
    /// </summary>
    public class Dashboards
    {
        public Dashboards(string settings = "{}")
        {
            App.Current.Features.Clear();
            Host.Load(new StartUpFeature());
            Host.Load(new StartUpDrawingFeature());
            Wall = new Wall(Wall.Rectangle(6000, 2700, settings));
        }

        public Host Host { get; } = new Host();

        public Wall Wall { get; }

        public DashboardControlViewModel Dashboard() => (DashboardControlViewModel)Host.Show("BritemexTimberFrameDashboard");

        public DrawingDashboardControlViewModel DrawingDashboard() => (DrawingDashboardControlViewModel)Host.Show("BritemexTimberFrameDrawingDashboard");

        public DrawingDetailWindowViewModel DetailDrawings() => (DrawingDetailWindowViewModel)Host.Show("Britemex.Timber.Dashboard.Windows.DrawingDetailWindow");

        /// <summary>What the user selects in the model.</summary>
        public static void Select(params ModelObject[] objects) => new ModelObjectSelector().Select(new ArrayList(objects));

        /// <summary>The wall's objects as its plug-in made them in its last run.</summary>
        public Wall Now => new Wall(Wall.Component);

        /// <summary>The settings stored for the wall now, those its plug-in runs with.</summary>
        public MainWindowViewModel Stored => Wall.Component.GetMainWindowViewModel<MainWindowViewModel>();

        public static string[] Materials(Wall wall, string name) => wall.Beams(name).Select(b => b.Material.MaterialString).Distinct().ToArray();
    }
}
