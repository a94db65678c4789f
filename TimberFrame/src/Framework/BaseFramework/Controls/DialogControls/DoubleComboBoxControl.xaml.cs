/*
 * Wraps a labelled combo box of double values and a filter checkbox, and exposes Label,
 * ItemsSource, Value, Attribute and AllowFilterCheckBox as bindable dependency properties. Setting
 * Label fills the read-only LocalizedLabel through the localization lookup. Attribute is passed
 * straight to the FilterCheckBox child, and AllowFilterCheckBox switches that child's visibility.
 * When Value changes while it is data-bound, the binding path is copied to the object that
 * ChildControlHelper.GetBindingProperty returns, and that object is checked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseFramework.StaticHelpers;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    ///     Interaction logic for DoubleComboBoxControl.xaml
    /// </summary>
    public partial class DoubleComboBoxControl : UserControl
    {
        /// <summary>
        /// Binds two-way by default. Its callback recomputes LocalizedLabel, and WPF runs callbacks
        /// only when the value actually changes, so assigning the same text twice translates it
        /// once.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label",
            typeof(string),
            typeof(DoubleComboBoxControl),
            new FrameworkPropertyMetadata(OnLabelSet)
            {
                BindsTwoWayByDefault = true
            });

        /// <summary>
        /// Written only by OnLabelSet through the private CLR setter.
        /// </summary>
        public static readonly DependencyProperty LocalizedLabelProperty = DependencyProperty.Register("LocalizedLabel",
            typeof(string),
            typeof(DoubleComboBoxControl));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource",
            typeof(IEnumerable<double>),
            typeof(DoubleComboBoxControl),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true
            });

        /// <summary>
        /// No default is given, so Value starts at the double default of 0.0. A binding that first
        /// supplies exactly 0.0 is not a change and does not run OnPropertySet; a first value of
        /// 2.5 does.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(double),
            typeof(DoubleComboBoxControl),
            new FrameworkPropertyMetadata(OnPropertySet)
            {
                BindsTwoWayByDefault = true
            });

        /// <summary>
        /// Defaults to an empty string. OnMyTextChanged forwards each new value to FilterCheckBox.
        /// </summary>
        public static readonly DependencyProperty AttributeProperty = DependencyProperty.Register("Attribute",
            typeof(string),
            typeof(DoubleComboBoxControl),
            new FrameworkPropertyMetadata("",
                OnMyTextChanged));

        /// <summary>
        /// Defaults to true. The callback runs only on a change, so the checkbox keeps its XAML
        /// visibility until this becomes false, which collapses it.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty = DependencyProperty.Register(
            nameof(AllowFilterCheckBox),
            typeof(bool),
            typeof(DoubleComboBoxControl),
            new FrameworkPropertyMetadata
            {
                DefaultValue = true,
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnAllowFilterCheckBoxChanged
            });

        public DoubleComboBoxControl()
        {
            InitializeComponent();
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Translates the new Label text and stores the result in LocalizedLabel.
        /// </summary>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DoubleComboBoxControl control)
            {
                control.LocalizedLabel = BritemexLocalization.GetText(control.Label);
            }
        }

        public string LocalizedLabel
        {
            get => (string)GetValue(LocalizedLabelProperty);
            private set => SetValue(LocalizedLabelProperty, value);
        }

        public IEnumerable<double> ItemsSource
        {
            get => (IEnumerable<double>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
        
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        
        /// <summary>
        /// Runs on each Value change. Only when Value is data-bound does it fetch the helper object
        /// for this property, copy the binding path into its Attribute (a binding with path Width
        /// gives "Width") and set IsChecked. An unbound Value leaves that object untouched.
        /// </summary>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DoubleComboBoxControl control)
            {
                var binding = BindingOperations.GetBinding(control, ValueProperty);
                if (binding != null)
                {
                    var chk = ChildControlHelper<DoubleComboBoxControl>.GetBindingProperty(d, ValueProperty);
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
        /// The property is typed string, so the as-cast yields null only for a null value, and
        /// FilterCheckBox receives it as is.
        /// </summary>
        private static void OnMyTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is DoubleComboBoxControl control)
                control.FilterCheckBox.Attribute = e.NewValue as string;
        }

        public bool AllowFilterCheckBox
        {
            get => (bool)GetValue(AllowFilterCheckBoxProperty);
            set => SetValue(AllowFilterCheckBoxProperty, value);
        }

        /// <summary>
        /// True makes the checkbox visible and false collapses it. The null test comes before the
        /// unboxing cast.
        /// </summary>
        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DoubleComboBoxControl control)
                control.FilterCheckBox.Visibility = e.NewValue != null && (bool)e.NewValue
                    ? Visibility.Visible
                    : Visibility.Collapsed;
        }
    }
}
