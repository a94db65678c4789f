/*
 * Code-behind for a WPF user control whose constructor only loads its markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace TimberFrame.PanelCode.SubControls.AnchorControls
{
    /// <summary>
    /// Interaction logic for AnchorControl.xaml
    /// </summary>
    public partial class AnchorControl : UserControl
    {
        public AnchorControl()
        {
            InitializeComponent();
        }
    }
}
