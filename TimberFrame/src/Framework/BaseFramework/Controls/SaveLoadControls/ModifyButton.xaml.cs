/*
 * Forwards a click on this button to the OnModifiedClicked event with the click's sender and
 * arguments, and offers ModifyCommand as a bindable dependency property.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls
{
    public partial class ModifyButton
    {
        public ModifyButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised on click. ModifyCommand is stored but is not used by the click handler.
        /// </summary>
        public event EventHandler OnModifiedClicked;

        private void ModifyButton_Click(object sender, RoutedEventArgs e)
        {
            // A click with no subscribers does nothing.
            OnModifiedClicked?.Invoke(sender, e);
        }


        public ICommand ModifyCommand
        {
            get => (ICommand)GetValue(ModifyCommandProperty);
            set => SetValue(ModifyCommandProperty, value);
        }

        /// <summary>
        /// The default is null, so ModifyCommand reads as null until something is bound or set.
        /// </summary>
        public static readonly DependencyProperty ModifyCommandProperty =
            DependencyProperty.Register("ModifyCommand", typeof(ICommand), typeof(ModifyButton), new PropertyMetadata(null));
    }
}
