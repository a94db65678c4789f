/*
 * Forwards a click on this button to the OnApplyClicked event, handing subscribers the click's
 * sender and routed arguments unchanged.
 */
using System;
using System.Windows;

namespace TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls
{
    public partial class ApplyButton
    {
        public ApplyButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised with the button as the sender.
        /// </summary>
        public event EventHandler OnApplyClicked;

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // A click with no subscribers does nothing.
            OnApplyClicked?.Invoke(sender, e);
        }
    }
}
