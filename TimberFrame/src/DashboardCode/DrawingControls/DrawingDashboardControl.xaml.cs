/*
 * Code-behind for the drawing dashboard WPF window, whose only work here is building the layout
 * declared in its XAML.
 */
using Fusion;
using TimberFrame.DashboardCode.DrawingControls.SubSettings;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using Tekla.Structures.Drawing;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Solid;
using System.Windows;
using TimberFrame.DashboardCode.DrawingControls.Creators.FrameDimensionCreators.Models;
using TimberFrame.DashboardCode.DrawingControls.Creators.GridDimensionCreators.Models;
using TimberFrame.DashboardCode.DrawingControls.Models;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.DashboardCode.DrawingControls
{
    public partial class DrawingDashboardControl : Window
    {
        public DrawingDashboardControl()
        {
            // Builds the visual tree from the XAML and assigns its named elements, so it must run
            // before any of them is used.
            InitializeComponent();
        }
    }
}
