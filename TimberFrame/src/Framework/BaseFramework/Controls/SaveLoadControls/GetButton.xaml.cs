/*
 * Forwards a click on this button to the OnGetClicked event, handing subscribers the click's
 * sender and routed arguments unchanged.
 */
using System;
using System.Windows;

namespace TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls
{
    public partial class GetButton
    {
        public GetButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised with the button as the sender.
        /// </summary>
        public event EventHandler OnGetClicked;

        private void GetButton_Click(object sender, RoutedEventArgs e)
        {
            // A click with no subscribers does nothing.
            OnGetClicked?.Invoke(sender, e);
        }
    }
}
