/*
 * Code-behind for the plate panel; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace TimberFrame.PanelCode.SubControls.PlateControls;

public partial class PlateControl : UserControl
{
    public PlateControl()
    {
        InitializeComponent();
    }
}
