/*
 * Code-behind for a WPF user control; its constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace TimberFrame.PanelCode.SubControls.OpeningControls
{
    /// <summary>
    /// Interaction logic for OpeningControl.xaml
    /// </summary>
    public partial class OpeningControl : UserControl
    {
        public OpeningControl()
        {
            InitializeComponent();
        }
    }
}
