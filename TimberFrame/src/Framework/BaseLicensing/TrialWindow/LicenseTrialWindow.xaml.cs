using System.Windows;

namespace TimberFrame.Framework.BaseLicensing.TrialWindow
{
    /// <summary>
    /// Interaction logic for LicenseTrialWindow.xaml
    /// </summary>
    public partial class LicenseTrialWindow : Window
    {
        /// <summary>
        /// The XAML for this window declares no child content.
        /// </summary>
        public LicenseTrialWindow()
        {
            InitializeComponent();
        }
    }
}
