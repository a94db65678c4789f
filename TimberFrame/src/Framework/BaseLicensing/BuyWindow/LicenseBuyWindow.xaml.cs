/*
 * Code-behind for the license purchase window; the constructor only loads the layout defined in
 * XAML.
 */
using System.Windows.Controls;
using System.Windows;

namespace TimberFrame.Framework.BaseLicensing.BuyWindow
{
    /// <summary>
    /// Interaction logic for LicenseBuyWindow.xaml
    /// </summary>
    public partial class LicenseBuyWindow : Window
    {
        public LicenseBuyWindow()
        {
            InitializeComponent();
        }
    }
}
