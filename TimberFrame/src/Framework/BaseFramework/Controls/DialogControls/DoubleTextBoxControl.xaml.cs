/*
 * Pairs a labelled text box for a double with a filter checkbox, and exposes the label, value,
 * attribute name and checkbox visibility as bindable dependency properties. Label is translated
 * into the read-only LocalizedLabel. Attribute is mirrored into FilterCheckBox, and
 * AllowFilterCheckBox shows or collapses it. A change of a bound Value writes the binding path
 * into the object from ChildControlHelper.GetBindingProperty and checks it. Focusing the text box
 * selects its whole text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseFramework.StaticHelpers;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    ///     Interaction logic for DoubleTextBoxControl.xaml
    /// </summary>
    public partial class DoubleTextBoxControl : UserControl
    {
        /// <summary>
        /// Two-way by default. OnLabelSet runs on every distinct new label text.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label",
            typeof(string),
            typeof(DoubleTextBoxControl),
            new FrameworkPropertyMetadata(OnLabelSet)
            {
                BindsTwoWayByDefault = true
            });

        /// <summary>
        /// Assigned only through the private setter in OnLabelSet.
        /// </summary>
        public static readonly DependencyProperty LocalizedLabelProperty = DependencyProperty.Register("LocalizedLabel",
            typeof(string),
            typeof(DoubleTextBoxControl));

        /// <summary>
        /// Starts at 0.0, so a bound source value of 0.0 causes no change and no OnPropertySet call
        /// until the value differs.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(double),
            typeof(DoubleTextBoxControl),
            new FrameworkPropertyMetadata(OnPropertySet)
            {
                DefaultValue = 0.0,
                BindsTwoWayByDefault = true
            });

        /// <summary>
        /// Empty by default. Each new text is copied to FilterCheckBox.Attribute.
        /// </summary>
        public static readonly DependencyProperty AttributeProperty = DependencyProperty.Register("Attribute",
            typeof(string),
            typeof(DoubleTextBoxControl),
            new FrameworkPropertyMetadata("",
                OnMyTextChanged));

        /// <summary>
        /// Defaults to true and binds two-way. Only a change runs the callback, so the XAML
        /// visibility of the checkbox holds until this is set to false.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty = DependencyProperty.Register(
            nameof(AllowFilterCheckBox),
            typeof(bool),
            typeof(DoubleTextBoxControl),
            new FrameworkPropertyMetadata
            {
                DefaultValue = true,
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnAllowFilterCheckBoxChanged
            });

        /// <summary>
        ///     Initializes a new instance of the <see cref="DoubleTextBoxControl" /> class.
        /// </summary>
        public DoubleTextBoxControl()
        {
            InitializeComponent();
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Replaces LocalizedLabel with the translated form of the current Label.
        /// </summary>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DoubleTextBoxControl control)
            {
                control.LocalizedLabel = BritemexLocalization.GetText(control.Label);
            }
        }

        public string LocalizedLabel
        {
            get => (string)GetValue(LocalizedLabelProperty);
            private set => SetValue(LocalizedLabelProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Only when Value has a binding does it take the helper's object, set its Attribute to the
        /// binding path (path Length gives "Length") and mark it checked. Without a binding, a
        /// Value change touches nothing here.
        /// </summary>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DoubleTextBoxControl control)
            {
                var binding = BindingOperations.GetBinding(control, ValueProperty);
                if (binding != null)
                {
                    var chk = ChildControlHelper<DoubleTextBoxControl>.GetBindingProperty(d, ValueProperty);
                    if (chk != null)
                    {
                        chk.Attribute = binding.Path.Path;
                        chk.IsChecked = true;
                    }
                }
            }
        }

        public string Attribute
        {
            get => (string)GetValue(AttributeProperty);
            set => SetValue(AttributeProperty, value);
        }

        /// <summary>
        /// Keeps FilterCheckBox.Attribute equal to this control's Attribute on each change.
        /// </summary>
        private static void OnMyTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is DoubleTextBoxControl control)
            {
                control.FilterCheckBox.Attribute = e.NewValue as string;
            }
        }

        public bool AllowFilterCheckBox
        {
            get => (bool)GetValue(AllowFilterCheckBoxProperty);
            set => SetValue(AllowFilterCheckBoxProperty, value);
        }

        /// <summary>
        /// Maps true to Visible and false or null to Collapsed. The null check protects the
        /// unboxing.
        /// </summary>
        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DoubleTextBoxControl control)
                control.FilterCheckBox.Visibility = e.NewValue != null && (bool)e.NewValue
                    ? Visibility.Visible
                    : Visibility.Collapsed;
        }

        /// <summary>
        /// Selects all text in the focused TextBox, so typing replaces the shown number instead of
        /// appending to it.
        /// </summary>
        private void OnFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox control)
            {
                control.SelectAll();
            }
        }
    }
}
