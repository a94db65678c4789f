/*
 * Raises OnOkClicked with the button's sender and routed event arguments each time the button is
 * clicked; nothing happens without subscribers.
 */
using System;
using System.Windows;
using TimberFrame.Framework.BaseFramework.Interfaces;

namespace TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls
{
    /// <summary>
    /// Interaction logic for OkButton.xaml
    /// </summary>
    public partial class OkButton
    {
        public event EventHandler OnOkClicked;

        public OkButton()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            OnOkClicked?.Invoke(sender, e);
        }
    }
}
