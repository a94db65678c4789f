/*
 * Provides a labelled input with a string Value, an integer SecondValue and a filter checkbox that
 * records which setting the control stands for. Label changes go through the localization lookup
 * into LocalizedLabel. A bound Value change writes its binding path into the checkbox and checks
 * it. Setting Attribute writes its text straight to the same checkbox, so whichever of these ran
 * last decides the checkbox's Attribute. AllowFilterCheckBox only switches the checkbox's
 * visibility, and OnFocus selects a text box's contents when it gains focus.
 */
using System.ComponentModel;
using System.Windows;
using TimberFrame.Framework.BaseFramework.StaticHelpers;
using TimberFrame.Framework.BaseFramework.Localization;
using TextBox = System.Windows.Controls.TextBox;

namespace TimberFrame.Framework.BaseFramework.Controls.ProfileControls
{
    public partial class PartNumberingControl
    {
        public PartNumberingControl()
        {
            // This builds FilterCheckBox, which the Attribute and AllowFilterCheckBox callbacks
            // use without a null check, so those properties only work after construction.
            InitializeComponent();
        }

        #region DependencyProperty Label
        /// <summary>
        /// Label is two-way by default, so a binding to it can write back to its source without
        /// setting Mode.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register
        (
            "Label",
            typeof(string),
            typeof(PartNumberingControl),
            new FrameworkPropertyMetadata(OnLabelSet)
            {
                BindsTwoWayByDefault = true,
            }
        );

        /// <summary>
        /// LocalizedLabel has no metadata, so it has no callback and stays null until Label is
        /// first set.
        /// </summary>
        public static readonly DependencyProperty LocalizedLabelProperty = DependencyProperty.Register
        (
            "LocalizedLabel",
            typeof(string),
            typeof(PartNumberingControl)
        );

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as PartNumberingControl;
            if (control != null)
            {
                // control.Label already holds e.NewValue when this callback runs, so the lookup
                // gets the new text.
                control.LocalizedLabel = BritemexLocalization.GetText(control.Label);
            }
        }

        public string LocalizedLabel
        {
            get => (string)GetValue(LocalizedLabelProperty);
            private set => SetValue(LocalizedLabelProperty, value);
        }
        #endregion

        #region DependencyProperty Property
        /// <summary>
        /// Value is two-way by default, so edits in the text box flow back to the source, and each
        /// change, from either side, runs OnPropertySet.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register
        (
            "Value",
            typeof(string),
            typeof(PartNumberingControl),
            new FrameworkPropertyMetadata(OnPropertySet)
            {
                BindsTwoWayByDefault = true,
            }
        );

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// When Value is bound, the filter checkbox takes the binding path and is checked so that
        /// value is marked for saving.
        /// </summary>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as PartNumberingControl;
            if (control != null)
            {
                // GetBinding returns null when Value is set locally or through an expression other
                // than a Binding, such as a MultiBinding, and then the checkbox is left unchanged.
                var binding = System.Windows.Data.BindingOperations.GetBinding(control, ValueProperty);
                if (binding != null)
                {
                    var filterCheckbox = ChildControlHelper<PartNumberingControl>.GetBindingProperty(d, ValueProperty);
                    if (filterCheckbox != null)
                    {
                        // For example, a binding with Path "Numbering.Prefix" stores
                        // "Numbering.Prefix" as the checkbox Attribute. Because this runs on every
                        // Value change, the box is checked again even after the user has unchecked
                        // it.
                        filterCheckbox.Attribute = binding.Path.Path;
                        filterCheckbox.IsChecked = true;
                    }
                }
            }
        }
        #endregion

        #region DependencyProperty SecondProperty
        /// <summary>
        /// The second box shows a whole number that starts at 0; text that won't parse as int fails
        /// the binding and leaves the source unchanged.
        /// </summary>
        public static readonly DependencyProperty SecondValueProperty = DependencyProperty.Register
        (
            "SecondValue",
            typeof(int),
            typeof(PartNumberingControl),
            new FrameworkPropertyMetadata(OnSecondPropertySet)
            {
                BindsTwoWayByDefault = true,
                DefaultValue = 0
            }
        );

        /// <summary>
        /// The callback is empty, so SecondValue changes reach the UI only through the XAML
        /// bindings.
        /// </summary>
        private static void OnSecondPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public int SecondValue
        {
            get => (int)GetValue(SecondValueProperty);
            set => SetValue(SecondValueProperty, value);
        }
        #endregion

        #region DependencyProperty MyText
        /// <summary>
        /// Passes its text straight to the filter checkbox, so a setting can be named without
        /// binding Value; a later bound Value change overwrites it with the binding path.
        /// </summary>
        public static readonly DependencyProperty AttributeProperty = DependencyProperty.Register
        (
            "Attribute",
            typeof(string),
            typeof(PartNumberingControl),
            new FrameworkPropertyMetadata("", OnMyTextChanged)
        );

        public string Attribute
        {
            get => (string) GetValue(AttributeProperty);
            set => SetValue(AttributeProperty, value);
        }
        private static void OnMyTextChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            // The cast result is used without a null check; the callback only fires for this
            // control type.
            var control = dependencyObject as PartNumberingControl;
            // Setting Attribute to null passes null on, and ClearValue passes on the registered
            // default.
            control.FilterCheckBox.Attribute = e.NewValue as string;
        }

        #endregion

        #region DependencyProperty AllowFilterCheckBox
        /// <summary>
        /// Defaults don't fire the callback, so the checkbox keeps the visibility set in XAML until
        /// this property is actually set.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty = DependencyProperty.Register
        (
            "AllowFilterCheckBox",
            typeof(bool),
            typeof(PartNumberingControl),
            new FrameworkPropertyMetadata
            {
                DefaultValue = true,
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnAllowFilterCheckBoxChanged
            }
        );

        public bool AllowFilterCheckBox
        {
            get => (bool)GetValue(AllowFilterCheckBoxProperty);
            set => SetValue(AllowFilterCheckBoxProperty, value);
        }

        /// <summary>
        /// False or null collapses the checkbox; true shows it.
        /// </summary>
        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as PartNumberingControl;
            if (control != null)
                control.FilterCheckBox.Visibility = e.NewValue != null && ((bool)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion

        // select all text when focus the textbox
        private void OnFocus(object sender, RoutedEventArgs e)
        {
            // The handler can be shared by several controls; senders that are not a TextBox are
            // ignored.
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.SelectAll();
            }

        }
    }
}
