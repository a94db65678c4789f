/*
 * Code-behind for a WPF window whose constructor only loads its XAML layout and adds nothing else.
 */
using System.Windows;

namespace TimberFrame.PanelCode.SubWindows.PartPropertiesWindows
{
    /// <summary>
    /// Interaction logic for PartPropertiesWindow.xaml
    /// </summary>
    public partial class PartPropertiesWindow : Window
    {
        public PartPropertiesWindow()
        {
            InitializeComponent();
        }

      
    }
}
