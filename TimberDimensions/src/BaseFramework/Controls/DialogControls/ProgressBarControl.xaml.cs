/*
 * Exposes a ProgressPercentage dependency property that starts at 0.0, so the XAML can bind a
 * progress display to it. The code places no limits on the value.
 */
using System.Windows;
using System.Windows.Controls;

namespace TimberDimensions.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    /// Interaction logic for ProgressBarControl.xaml
    /// </summary>
    public partial class ProgressBarControl
    {
        #region DependencyProperties

        public static readonly DependencyProperty ProgressPercentageProperty = DependencyProperty.Register
            ("ProgressPercentage", typeof(double), typeof(ProgressBarControl), new PropertyMetadata(0.0));

        #endregion

        #region Constructor

        public ProgressBarControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public double ProgressPercentage
        {
            get => (double) GetValue(ProgressPercentageProperty);
            set => SetValue(ProgressPercentageProperty, value);
        }

        #endregion

    }
}
