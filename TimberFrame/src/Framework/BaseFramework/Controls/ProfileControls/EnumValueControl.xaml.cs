/*
 * WPF control that edits one enum value through a combo box of localized entries, alongside a
 * caption, a filter checkbox and a double value. Setting Value fills the combo once from the
 * value's enum type and selects the matching entry. Choosing an entry works the other way: it
 * scans the public fields of Type for one whose Description attribute, or name, matches the entry,
 * writes that constant to Value and raises SelectionChanged. When Value comes from a binding, the
 * binding path is handed to a filter checkbox found through ChildControlHelper, which is then
 * checked. Type must be set for combo choices to reach Value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using TimberFrame.Framework.BaseFramework.Controls.DialogControls;
using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberFrame.Framework.BaseFramework.Converters;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseFramework.StaticHelpers;

namespace TimberFrame.Framework.BaseFramework.Controls.ProfileControls
{
    public partial class EnumValueControl
    {
        /// <summary>
        /// Raised after every combo selection change, whether or not Value was updated, with the
        /// combo box as sender and the original selection arguments.
        /// </summary>
        public event EventHandler SelectionChanged;

        public EnumValueControl()
        {
            InitializeComponent();
        }

        #region DependencyProperty Type
        /// <summary>
        /// Enum type whose public fields the selection handler scans; while it is null, picking an
        /// entry leaves Value as it is but still raises SelectionChanged.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register
        (
            "Type",
            typeof(Type),
            typeof(EnumValueControl),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true,
            }
        );

        /// <summary>
        /// Text given for this property in XAML is converted to a Type through
        /// StringToTypeConverter.
        /// </summary>
        [TypeConverter(typeof(StringToTypeConverter))]
        public Type Type
        {
            get => (Type)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }
        #endregion

        #region DependencyProperty Label
        /// <summary>
        /// Localization key; each change recomputes LocalizedLabel through OnLabelSet.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register
        (
            "Label",
            typeof(string),
            typeof(EnumValueControl),
            new FrameworkPropertyMetadata(OnLabelSet)
            {
                BindsTwoWayByDefault = true,
            }
        );

        /// <summary>
        /// Caption text for Label; only OnLabelSet writes it, through the private setter below.
        /// </summary>
        public static readonly DependencyProperty LocalizedLabelProperty = DependencyProperty.Register
        (
            "LocalizedLabel",
            typeof(string),
            typeof(EnumValueControl)
        );

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Runs only when Label actually changes, so setting the same key again skips the lookup;
        /// control.Label already holds the new key here.
        /// </summary>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as EnumValueControl;
            if (control != null)
            {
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
        /// Typed as the base Enum so a value of any enum type can be stored; two-way by default so
        /// combo choices flow back to the bound source.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register
        (
            "Value",
            typeof(Enum),
            typeof(EnumValueControl),
            new FrameworkPropertyMetadata(OnPropertySet)
            {
                BindsTwoWayByDefault = true,
            }
        );

        public Enum Value
        {
            get => (Enum)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Runs on every change of Value: it first marks the filter checkbox when Value is bound,
        /// then syncs the combo. A null new value leaves the combo as it was.
        /// </summary>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as EnumValueControl;
            if (control != null)
            {
                var binding = BindingOperations.GetBinding(control, ValueProperty);

                if (binding != null)
                {
                    // Only when Value comes from a binding: the checkbox found for this property
                    // receives the binding's path and is checked. For example, a binding to Shape
                    // sets Attribute to Shape.
                    var filterCheckbox = ChildControlHelper<EnumValueControl>.GetBindingProperty(d, ValueProperty);
                    if (filterCheckbox != null)
                    {
                        filterCheckbox.Attribute = binding.Path.Path;
                        filterCheckbox.IsChecked = true;
                    }
                }

                if (e.NewValue != null)
                {
                    // One LocalizedEnum for each defined value of the new value's runtime enum
                    // type, in Enum.GetValues order.
                    List<LocalizedEnum> items = new List<LocalizedEnum>();
                    foreach (var value in Enum.GetValues(e.NewValue.GetType()))
                    {
                        items.Add(new LocalizedEnum((Enum)value));
                    }

                    // The list is set only once, from the first non-null value; later values of
                    // another enum type keep that first list.
                    if (control.EnumCombo.ItemsSource == null)
                    {
                        control.EnumCombo.ItemsSource = items;
                    }

                    // A fresh LocalizedEnum is assigned, so the combo selects an entry only if
                    // LocalizedEnum's equality matches it to one already in the list.
                    var selectedLocalizedEnum = new LocalizedEnum((Enum)e.NewValue);
                    if (selectedLocalizedEnum.Enum != null)
                    {
                        control.EnumCombo.SelectedItem = selectedLocalizedEnum;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the chosen entry back to an enum value by field, not by position. For each public
        /// field of Type, the text of its Description attribute is compared with the entry's
        /// Description; a field without that attribute is compared by its name. For a field Left
        /// marked Description("Left side"), only an entry whose Description is "Left side" matches,
        /// while an undecorated field Right matches "Right". If several fields match, the last one
        /// wins.
        /// </summary>
        private void EnumCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo != null)
            {
                var enumType = Type;
                if (enumType != null)
                {
                    var items = enumType.GetFields();
                    foreach (var item in items)
                    {
                        if (combo.SelectedItem != null)
                        {
                            var selectedItem = combo.SelectedItem as LocalizedEnum;
                            if (selectedItem != null)
                            {
                                var attribute = Attribute.GetCustomAttribute(item, typeof(DescriptionAttribute)) as DescriptionAttribute;
                                if (attribute != null)
                                {
                                    if (attribute.Description == selectedItem.Description)
                                    {
                                        // GetValue(null) reads the static enum constant; the
                                        // pattern check skips anything that is not an Enum.
                                        if (item.GetValue(null) is Enum value)
                                            Value = value;
                                    }
                                }
                                else
                                {
                                    if (item.Name == selectedItem.Description)
                                    {
                                        if (item.GetValue(null) is Enum value)
                                            Value = value;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Raised even when Type is null or no field matched.
            SelectionChanged?.Invoke(sender, e);
        }
        #endregion

        #region DependencyProperty SecondProperty
        public static readonly DependencyProperty SecondValueProperty = DependencyProperty.Register
        (
            "SecondValue",
            typeof(double),
            typeof(EnumValueControl),
            new FrameworkPropertyMetadata(OnSecondPropertySet)
            {
                BindsTwoWayByDefault = true,
            }
        );

        private static void OnSecondPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as EnumValueControl;
            if (control != null)
            {
            }
        }

        public double SecondValue
        {
            get => (double)GetValue(SecondValueProperty);
            set => SetValue(SecondValueProperty, value);
        }
        #endregion

        #region DependencyProperty AllowFilterCheckBox
        /// <summary>
        /// Defaults to true, and the callback runs only on a change away from the current value.
        /// The checkbox therefore keeps its XAML visibility until this property is set to something
        /// different.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty = DependencyProperty.Register
        (
            "AllowFilterCheckBox",
            typeof(bool),
            typeof(EnumValueControl),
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

        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as EnumValueControl;
            // True shows the checkbox; false or null collapses it so it takes no layout space.
            if (control != null)
                control.FilterCheckBox.Visibility = e.NewValue != null && ((bool)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        // select all text when focus the textbox
        private void OnFocus(object sender, RoutedEventArgs e)
        {
            // Senders other than a TextBox are ignored.
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.SelectAll();
            }
        }
    }


}
