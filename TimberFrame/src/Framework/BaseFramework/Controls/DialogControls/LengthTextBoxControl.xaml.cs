using System.Windows;
using System.Windows.Controls;

using Fusion;

using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberFrame.Framework.BaseFramework.Localization;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    /// Interaction logic for LengthTextBoxControl.xaml
    /// </summary>
    public partial class LengthTextBoxControl : UserControl
    {
        #region Property definitions

        /// <summary>
        /// Dependancy property for the Label property
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(LengthTextBoxControl),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnLabelSet)) { BindsTwoWayByDefault = true }
        );

        /// <summary>
        /// Dependancy property for the LocalizedLabel property
        /// </summary>
        public static readonly DependencyProperty LocalizedLabelProperty =
            DependencyProperty.Register("LocalizedLabel", typeof(string), typeof(LengthTextBoxControl)
        );

        /// <summary>
        /// Dependancy property for the Value property
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(LengthTextBoxControl),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnPropertySet)) { BindsTwoWayByDefault = true }
        );

        /// <summary>
        /// Dependancy property for the Attribute property
        /// </summary>
        public static readonly DependencyProperty AttributeProperty =
            DependencyProperty.Register("Attribute", typeof(string), typeof(LengthTextBoxControl),
            new FrameworkPropertyMetadata("", new PropertyChangedCallback(OnMyTextChanged))
        );

        /// <summary>
        /// Dependancy property for the MinLength property
        /// </summary>
        public static readonly DependencyProperty MinLengthProperty =
            DependencyProperty.Register("MinLength", typeof(Length), typeof(LengthTextBoxControl),
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = true }
        );

        /// <summary>
        /// Dependancy property for the MaxLength property
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register("MaxLength", typeof(Length), typeof(LengthTextBoxControl),
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = true }
        );

        /// <summary>
        /// Dependancy property for the AllowFilter property
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty =
            DependencyProperty.Register("AllowFilterCheckBox", typeof(bool), typeof(LengthTextBoxControl),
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
        public LengthTextBoxControl()
        {
            // InitializeComponent creates FilterCheckBox, which the Attribute and
            // AllowFilterCheckBox callbacks write to.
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
            // Each change of Label is localized into LocalizedLabel, and that localized text is
            // what the XAML shows.
            LengthTextBoxControl control = d as LengthTextBoxControl;
            if (control != null)
                control.LocalizedLabel = BritemexLocalization.GetText(control.Label);
        }

        /// <summary>
        /// LocalizedLabel property
        /// </summary>
        public string LocalizedLabel
        {
            get { return (string)GetValue(LocalizedLabelProperty); }
            // The setter is private, so only OnLabelSet writes the shown label.
            private set { SetValue(LocalizedLabelProperty, value); }
        }

        /// <summary>
        /// Value property
        /// </summary>
        public double Value
        {
            // Value is a double bound to the text box. Text that cannot convert leaves Value at
            // its previous number.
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
            LengthTextBoxControl control = d as LengthTextBoxControl;
            if (control != null)
            {
                // Only a bound Value updates the filter check box. Values set directly in code,
                // with no binding, do not tick it.
                System.Windows.Data.Binding binding = System.Windows.Data.BindingOperations.GetBinding(control, ValueProperty);
                if (binding != null)
                {
                    // The check box found for this binding receives the binding path as its
                    // attribute and is ticked. For example, {Binding Length} gives the attribute
                    // "Length".
                    CustomCheckBox CheckBox = Framework.BaseFramework.StaticHelpers.ChildControlHelper<LengthTextBoxControl>.GetBindingProperty(d, ValueProperty);
                    if (CheckBox != null)
                    {
                        CheckBox.Attribute = binding.Path.Path;
                        CheckBox.IsChecked = true;
                    }
                }
            }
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
            // A change to Attribute is copied to the filter check box. The callback does not fire
            // for the default value.
            var myControl = dependencyObject as LengthTextBoxControl;
            myControl.FilterCheckBox.Attribute = e.NewValue as string;
        }

        /// <summary>
        /// MinLength property
        /// </summary>
        public Length MinLength
        {
            // MinLength and MaxLength are registered without a default value, so the Length type's
            // default applies until a value is set or bound.
            get { return (Length)GetValue(MinLengthProperty); }
            set { SetValue(MinLengthProperty, value); }
        }

        /// <summary>
        /// MaxLength property
        /// </summary>
        public Length MaxLength
        {
            get { return (Length)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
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
            LengthTextBoxControl control = d as LengthTextBoxControl;
            // A null or false value collapses the check box and frees its Auto column. True makes
            // it visible again.
            control.FilterCheckBox.Visibility = (e.NewValue != null && (bool)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion
    }
}
