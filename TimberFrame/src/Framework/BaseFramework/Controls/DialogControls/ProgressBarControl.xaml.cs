/*
 * Exposes a ProgressPercentage dependency property, defaulting to 0.0, for the control's XAML to
 * bind to; the code-behind only registers it and loads the component.
 */
using System.Windows;
using System.Windows.Controls;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    public partial class ProgressBarControl
    {
        #region Dependency Properties

        /// <summary>
        /// No coercion or validation is registered, so any double, including negative values or
        /// values above 100, is stored as given.
        /// </summary>
        public static readonly DependencyProperty ProgressPercentageProperty = DependencyProperty.Register(
            nameof(ProgressPercentage),
            typeof(double),
            typeof(ProgressBarControl),
            new PropertyMetadata(0.0));

        public double ProgressPercentage
        {
            get => (double)GetValue(ProgressPercentageProperty);
            set => SetValue(ProgressPercentageProperty, value);
        }
        #endregion
        #region Ctor

        public ProgressBarControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
