using System.Windows;
using System.Windows.Controls;

using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberFrame.Framework.BaseFramework.Localization;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    /// Interaction logic for HeightTextBoxControl.xaml
    /// </summary>
    public partial class HeightTextBoxControl : UserControl
    {
        #region Property definitions

        /// <summary>
        /// Dependancy property for the Label property
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(HeightTextBoxControl),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnLabelSet)) { BindsTwoWayByDefault = true }
        );

        /// <summary>
        /// Dependancy property for the LocalizedLabel property
        /// </summary>
        public static readonly DependencyProperty LocalizedLabelProperty =
            DependencyProperty.Register("LocalizedLabel", typeof(string), typeof(HeightTextBoxControl)
        );

        /// <summary>
        /// Dependancy property for the Value property
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(HeightTextBoxControl),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnPropertySet)) { BindsTwoWayByDefault = true }
        );

        /// <summary>
        /// Dependancy property for the MinValue property
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(DoubleTextBoxControl),
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = true, DefaultValue = 0d }
        );

        /// <summary>
        /// Dependancy property for the MaxValue property
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(DoubleTextBoxControl),
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = true, DefaultValue = double.MaxValue }
        );

        /// <summary>
        /// Dependancy property for the Attribute property
        /// </summary>
        public static readonly DependencyProperty AttributeProperty =
            DependencyProperty.Register("Attribute", typeof(string), typeof(HeightTextBoxControl),
            new FrameworkPropertyMetadata("", new PropertyChangedCallback(OnMyTextChanged))
        );

        /// <summary>
        /// Dependancy property for the AllowFilter property
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty =
            DependencyProperty.Register("AllowFilterCheckBox", typeof(bool), typeof(HeightTextBoxControl),
            new FrameworkPropertyMetadata
            {
                DefaultValue = true,
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = new PropertyChangedCallback(OnAllowFilterCheckBoxChanged),
            }
        );
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor method
        /// </summary>
        public HeightTextBoxControl()
        {
            // InitializeComponent creates FilterCheckBox from the XAML. The Attribute and
            // AllowFilterCheckBox callbacks write to it, so they depend on this having run first.
            InitializeComponent();
        }

        #endregion

        #region Accesors

        /// <summary>
        /// Label property
        /// </summary>
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
        /// <summary>
        /// Label property static Set event
        /// </summary>
        /// <param name="d">d</param>
        /// <param name="e">e</param>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // d is the instance whose Label changed. Each change is run through localization, so
            // Label acts as a text key and LocalizedLabel holds the text that is shown.
            HeightTextBoxControl control = d as HeightTextBoxControl;
            if (control != null)
                control.LocalizedLabel = BritemexLocalization.GetText(control.Label);
        }

        /// <summary>
        /// LocalizedLabel property
        /// </summary>
        public string LocalizedLabel
        {
            get { return (string)GetValue(LocalizedLabelProperty); }
            // The setter is private, so only OnLabelSet writes the shown text. Callers change it
            // by setting Label.
            private set { SetValue(LocalizedLabelProperty, value); }
        }

        /// <summary>
        /// Value property
        /// </summary>
        public double Value
        {
            // Value is a double. If the text box holds text that cannot convert to a double, the
            // binding does not update Value, and it keeps its last value.
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        } 
        /// <summary>
        /// Value property static Set event
        /// </summary>
        /// <param name="d">d</param>
        /// <param name="e">e</param>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HeightTextBoxControl control = d as HeightTextBoxControl;
            if (control != null)
            {
                // Only a Value that comes through a binding marks the filter check box. A value
                // set directly in code, with no binding, leaves the check box untouched.
                System.Windows.Data.Binding binding = System.Windows.Data.BindingOperations.GetBinding(control, ValueProperty);
                if (binding != null)
                {
                    // The helper looks up the check box linked to this binding. The path string
                    // becomes that check box's attribute, and the box is ticked. For example,
                    // {Binding Height} gives the attribute "Height".
                    CustomCheckBox CheckBox = Framework.BaseFramework.StaticHelpers.ChildControlHelper<HeightTextBoxControl>.GetBindingProperty(d, ValueProperty);
                    if (CheckBox != null)
                    {
                        CheckBox.Attribute = binding.Path.Path;
                        CheckBox.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// MinValue property
        /// </summary>
        public double MinValue
        {
            // The range defaults to 0 through double.MaxValue. With those defaults only negative
            // values fall outside the range.
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// MaxValue property
        /// </summary>
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Attribute property
        /// </summary>
        public string Attribute
        {
            get
            {
                return (string)GetValue(AttributeProperty);
            }

            set
            {
                SetValue(AttributeProperty, value);
            }
        }
        /// <summary>
        /// Attribute property static Text Changed event
        /// </summary>
        /// <param name="dependencyObject">Dependency Object</param>
        /// <param name="e">Dependency Property Changed Event Arguments</param>
        private static void OnMyTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // A change to Attribute is forwarded to this control's own filter check box. This
            // callback does not run for the default value, only for values set later.
            var myControl = dependencyObject as HeightTextBoxControl;
            myControl.FilterCheckBox.Attribute = e.NewValue as string;
        }

        /// <summary>
        /// AllowFilterCheckBox property
        /// </summary>
        public bool AllowFilterCheckBox
        {
            get { return (bool)GetValue(AllowFilterCheckBoxProperty); }
            set { SetValue(AllowFilterCheckBoxProperty, value); }
        }
        /// <summary>
        /// AllowFilterCheckBox static Set event
        /// </summary>
        /// <param name="d">d</param>
        /// <param name="e">e</param>
        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HeightTextBoxControl control = d as HeightTextBoxControl;
            // A null or false value collapses the check box. Collapsed gives up the Auto column's
            // width, so the label moves to the left edge.
            control.FilterCheckBox.Visibility = (e.NewValue != null && (bool)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion
    }
}
