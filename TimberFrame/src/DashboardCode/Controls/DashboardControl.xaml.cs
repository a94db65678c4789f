/*
 * Dashboard window whose constructor only loads the content declared in its XAML through
 * InitializeComponent. No other state or behaviour is defined in this class.
 */
using TimberFrame.DashboardCode.Controls.Creators.ConstructionObjectRemovers;
using TimberFrame.DashboardCode.Controls.Creators.PhaseEqualizers;
using TimberFrame.DashboardCode.Controls.Creators.PhaseEqualizers.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TimberFrame.DashboardCode.Controls
{
    /// <summary>
    /// Interaction logic for DashboardControl.xaml
    /// </summary>
    public partial class DashboardControl : Window
    {
        public DashboardControl()
        {
            InitializeComponent();
        }
    }
}
