using System.Windows;

namespace TimberFrame.PanelCode.SubWindows.UdaWindows
{
    /// <summary>
    /// Interaction logic for UdaWindow.xaml
    /// </summary>
    public partial class UdaWindow : Window
    {
        /// <summary>
        /// Paired with UdaWindowViewModel through the UdaWindow view registration.
        /// </summary>
        public UdaWindow()
        {
            InitializeComponent();
        }

       
    }
}
