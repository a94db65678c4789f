/*
 * Code-behind for a WPF user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace TimberFrame.PanelCode.SubControls.ProfilesControls;

public partial class ProfileControl : UserControl
{
    public ProfileControl()
    {
        InitializeComponent();
    }
}
