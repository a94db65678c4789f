/*
 * WPF window code-behind; its constructor only builds the window from the paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace TimberFrame.PanelCode.SubWindows.CopyWindows
{
    /// <summary>
    /// Interaction logic for CopyWindow.xaml
    /// </summary>
    public partial class CopyWindow : Window
    {
        public CopyWindow()
        {
            InitializeComponent();
        }
    }
}
