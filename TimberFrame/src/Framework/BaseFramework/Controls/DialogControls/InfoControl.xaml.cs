using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using TimberFrame.Framework.BaseFramework.Localization;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    /// Interaction logic for InfoControl.xaml
    /// </summary>
    public partial class InfoControl : UserControl
    {
        #region Property definitions

        /// <summary>
        /// Dependancy property for the DateLabel property
        /// </summary>
        public static readonly DependencyProperty DateLabelProperty =
            DependencyProperty.Register("DateLabel", typeof(string), typeof(InfoControl),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnLabelSet)) { BindsTwoWayByDefault = true }
        );

        /// <summary>
        /// Dependancy property for the LocalizedDateLabel property
        /// </summary>
        public static readonly DependencyProperty LocalizedDateLabelProperty =
            DependencyProperty.Register("LocalizedDateLabel", typeof(string), typeof(ProfileControl)
        );

        /// <summary>
        /// Dependancy property for the Date property
        /// </summary>
        public static readonly DependencyProperty DateProperty =
            DependencyProperty.Register("Date", typeof(string), typeof(InfoControl),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnDateSet)) { BindsTwoWayByDefault = true }
        );

        /// <summary>
        /// Dependancy property for the LocalizedDate property
        /// </summary>
        public static readonly DependencyProperty LocalizedDateProperty =
            DependencyProperty.Register("LocalizedDate", typeof(string), typeof(ProfileControl)
        );

        /// <summary>
        /// Dependancy property for the VersionLabel property
        /// </summary>
        public static readonly DependencyProperty VersionLabelProperty =
            DependencyProperty.Register("VersionLabel", typeof(string), typeof(InfoControl)
        );

        /// <summary>
        /// Dependancy property for the Version property
        /// </summary>
        public static readonly DependencyProperty VersionProperty =
            DependencyProperty.Register("Version", typeof(string), typeof(InfoControl)
        );

        /// <summary>
        /// Dependancy property for the Image property
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(InfoControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Dependancy property for the ImageHeight property
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
          DependencyProperty.Register("ImageHeight", typeof(double), typeof(InfoControl), new UIPropertyMetadata(double.NaN));

        /// <summary>
        /// Dependancy property for the ImageWidth property
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(InfoControl), new UIPropertyMetadata(double.NaN));

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor method
        /// </summary>
        public InfoControl()
        {
            // The constructor builds the image, date and version text blocks that the properties
            // below bind to.
            InitializeComponent();
        }

        #endregion

        #region Accesors

        /// <summary>
        /// DateLabel property
        /// </summary>
        public string DateLabel
        {
            get { return (string)GetValue(DateLabelProperty); }
            set { SetValue(DateLabelProperty, value); }
        }
        /// <summary>
        /// DateLabel property static Set event
        /// </summary>
        /// <param name="d">d</param>
        /// <param name="e">e</param>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // DateLabel is run through localization on every change. The result goes to
            // LocalizedDateLabel, which the XAML displays in place of DateLabel.
            InfoControl control = d as InfoControl;
            if (control != null)
                control.LocalizedDateLabel = BritemexLocalization.GetText(control.DateLabel);
        }

        /// <summary>
        /// LocalizedDateLabel property
        /// </summary>
        public string LocalizedDateLabel
        {
            // The setter is private, so only OnLabelSet writes this value. Callers change it
            // through DateLabel.
            get { return (string)GetValue(LocalizedDateLabelProperty); }
            private set { SetValue(LocalizedDateLabelProperty, value); }
        }

        /// <summary>
        /// Date property
        /// </summary>
        public string Date
        {
            get { return (string)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }
        /// <summary>
        /// Date property static Set event
        /// </summary>
        /// <param name="d">d</param>
        /// <param name="e">e</param>
        private static void OnDateSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Date is also passed through localization, so the date string is treated as a text
            // key. A string with no translation is shown in whatever form GetText returns for it.
            InfoControl control = d as InfoControl;
            if (control != null)
                control.LocalizedDate = BritemexLocalization.GetText(control.Date);
        }

        /// <summary>
        /// LocalizedDate property
        /// </summary>
        public string LocalizedDate
        {
            // The setter is private, so only OnDateSet writes this value. Callers change it
            // through Date.
            get { return (string)GetValue(LocalizedDateProperty); }
            private set { SetValue(LocalizedDateProperty, value); }
        }

        /// <summary>
        /// VersionLabel property
        /// </summary>
        public string VersionLabel
        {
            // VersionLabel and Version are shown exactly as set, without the localization that the
            // date fields go through.
            get { return (string)GetValue(VersionLabelProperty); }
            set { SetValue(VersionLabelProperty, value); }
        }


        /// <summary>
        /// Version property
        /// </summary>
        public string Version
        {
            get { return (string)GetValue(VersionProperty); }
            set { SetValue(VersionProperty, value); }
        }

        #endregion

        #region Image Accessors

        /// <summary>
        /// Image property
        /// </summary>
        public ImageSource Image
        {
            // Bound to the Image element's source. While the value is null, no picture is drawn.
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// ImageHeight property
        /// </summary>
        public double ImageHeight
        {
            // ImageHeight and ImageWidth size the Image element directly, so the picture is scaled
            // to these numbers.
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        /// ImageWidth property
        /// </summary>
        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        #endregion
    }
}
