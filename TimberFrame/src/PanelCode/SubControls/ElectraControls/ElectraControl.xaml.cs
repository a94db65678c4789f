/*
 * Code-behind for an XAML user control; it only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace TimberFrame.PanelCode.SubControls.ElectraControls
{
    public partial class ElectraControl : System.Windows.Controls.UserControl
    {
        public ElectraControl()
        {
            InitializeComponent();
        }
    }
}
