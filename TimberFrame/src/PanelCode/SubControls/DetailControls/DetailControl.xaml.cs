using System.Windows.Controls;

namespace TimberFrame.PanelCode.SubControls.DetailControls;

/// <summary>
/// Interaction logic for DetailControl.xaml
/// </summary>
public partial class DetailControl : UserControl
{
    /// <summary>
    /// Loads the XAML, which declares no content of its own.
    /// </summary>
    public DetailControl()
    {
        InitializeComponent();
    }
}
