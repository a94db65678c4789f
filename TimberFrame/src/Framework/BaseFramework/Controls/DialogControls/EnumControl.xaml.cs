/*
 * Shows an enum value as a localized, labelled combo box with a filter checkbox. LocalizedEnum
 * wraps each enum value with its description, displays the translated description, and treats two
 * wrappers as equal when their descriptions match. That equality lets a freshly built wrapper
 * select the matching list item. The list comes either from VisibleOptions or, if still empty,
 * from every value of the bound Value's enum type. A user's selection is mapped back to Value by
 * matching Description attributes or field names on the Type property, and SelectionChanged is
 * then raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberFrame.Framework.BaseFramework.Converters;
using TimberFrame.Framework.BaseFramework.Localization;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseFramework.StaticHelpers;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    /// Wraps one enum value for display in the combo box. Equality is by Description alone.
    /// </summary>
    public class LocalizedEnum
    {
        public Enum Enum { get; set; }
        public string Description { get; set; }

        public LocalizedEnum(Enum name)
        {
            Enum = name;
            // The description is computed once here and is what Equals and the selection code
            // compare against.
            Description = name.GetDescriptionFromEnumValue();
        }

        /// <summary>
        /// The combo box shows this translated text, while Description stays untranslated for
        /// matching.
        /// </summary>
        public override string ToString() => BritemexLocalization.GetText(Description);

        /// <summary>
        /// Two wrappers with the same Description are equal even when they come from different enum
        /// types or values.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is LocalizedEnum))
                return false;

            var description = (LocalizedEnum)obj;
            return description.Description == Description;
        }

        /// <summary>
        /// A constant hash keeps equal wrappers hash-equal, but it puts every wrapper in the same
        /// bucket of a hashed collection.
        /// </summary>
        public override int GetHashCode() => 0;
    }

    /// <summary>
    ///     Interaction logic for EnumControl.xaml
    /// </summary>
    public partial class EnumControl : UserControl
    {
        /// <summary>
        /// Restricts the combo box to these entries. Every element is cast to Enum, so a non-enum
        /// entry throws inside the callback and is only logged.
        /// </summary>
        public static readonly DependencyProperty VisibleOptionsProperty = DependencyProperty.Register(
            "VisibleOptions",
            typeof(List<object>),
            typeof(EnumControl),
            new FrameworkPropertyMetadata(OnVisibleOptionsChanged)
            {
                BindsTwoWayByDefault = true
            });

        /// <summary>
        /// The enum type used to map a selection back to Value. If it is not set, a selection
        /// changes nothing but still raises SelectionChanged.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type",
            typeof(Type),
            typeof(EnumControl),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true
            });

        /// <summary>
        /// Two-way by default. A change recomputes LocalizedLabel.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label",
            typeof(string),
            typeof(EnumControl),
            new FrameworkPropertyMetadata(OnLabelSet)
            {
                BindsTwoWayByDefault = true
            });

        public static readonly DependencyProperty LocalizedLabelProperty = DependencyProperty.Register(
            nameof(LocalizedLabel),
            typeof(string),
            typeof(EnumControl));

        /// <summary>
        /// Typed as the Enum base class, so any enum value can be bound. OnPropertySet derives the
        /// item list and the selection from it.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(Enum),
            typeof(EnumControl),
            new FrameworkPropertyMetadata(OnPropertySet)
            {
                BindsTwoWayByDefault = true
            });

        /// <summary>
        /// Defaults to true. Because callbacks only run on change, the checkbox keeps its XAML
        /// visibility until this becomes false.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty = DependencyProperty.Register(
            nameof(AllowFilterCheckBox),
            typeof(bool),
            typeof(EnumControl),
            new FrameworkPropertyMetadata
            {
                DefaultValue = true,
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnAllowFilterCheckBoxChanged
            });


        /// <summary>
        ///     Initializes a new instance of the <see cref="EnumControl" /> class.
        /// </summary>
        public EnumControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the combo items from VisibleOptions and, if nothing is selected yet, selects
        /// the first option. A null list, an empty list (index 0) or a non-enum element throws, and
        /// the catch logs the error without rethrowing.
        /// </summary>
        private static void OnVisibleOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (d is EnumControl control)
                {
                    var localizedEnums = new List<LocalizedEnum>();
                    foreach (Enum a in control.VisibleOptions)
                    {
                        localizedEnums.Add(new LocalizedEnum(a));
                    }

                    // Assigned before OnPropertySet can fill the list, so these options take its
                    // place, since that method only fills an empty ItemsSource.
                    control.EnumCombo.ItemsSource = localizedEnums;

                    var evaluateNewValue = e.NewValue as List<object>;
                    if (evaluateNewValue != null)
                    {
                        if (control.EnumCombo.SelectedItem == null)
                        {
                            // With options [A, B] and no current selection, A is selected. An
                            // existing selection is kept.
                            var item = new LocalizedEnum((Enum)evaluateNewValue[0]);
                            if (item.Enum != null)
                            {
                                control.EnumCombo.SelectedItem = item;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogError("Error in OnVisibleOptionsChanged in EnumControl", ex);
            }
        }

        #region Dependency properties

        public List<object> VisibleOptions
        {
            get => (List<object>)GetValue(VisibleOptionsProperty);
            set => SetValue(VisibleOptionsProperty, value);
        }

        [TypeConverter(typeof(StringToTypeConverter))]
        public Type Type
        {
            get => (Type)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Stores the translation of the new Label in LocalizedLabel.
        /// </summary>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EnumControl control)
            {
                control.LocalizedLabel = BritemexLocalization.GetText(control.Label);
            }
        }

        public string LocalizedLabel
        {
            get => (string)GetValue(LocalizedLabelProperty);
            private set => SetValue(LocalizedLabelProperty, value);
        }

        public Enum Value
        {
            get => (Enum)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        #endregion

        /// <summary>
        ///     When the Value property changes, the combobox is filled with the values of the value's enum type
        ///     (if it has no items yet) and the current value is selected in it.
        /// </summary>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is EnumControl control)) return;
            // The same binding-path sync as in the other dialog controls: a bound Value copies its
            // path into the helper's object and checks it.
            var binding = BindingOperations.GetBinding(control, ValueProperty);
            if (binding != null)
            {
                var chk = ChildControlHelper<EnumControl>.GetBindingProperty(d, ValueProperty);
                if (chk != null)
                {
                    chk.Attribute = binding.Path.Path;
                    chk.IsChecked = true;
                }
            }

            if (e.NewValue == null) return;
            var enums = new List<LocalizedEnum>();
            // Lists every member of the runtime enum type of the new value, whether or not
            // VisibleOptions is set.
            foreach (Enum a in Enum.GetValues(e.NewValue.GetType()))
                enums.Add(new LocalizedEnum(a));
            if (control.EnumCombo.ItemsSource == null) control.EnumCombo.ItemsSource = enums;
            // This is a new wrapper, and the combo box matches it to a list item through the
            // Description-based Equals.
            var item = new LocalizedEnum((Enum)e.NewValue);
            if (item.Enum != null)
            {
                control.EnumCombo.SelectedItem = item;
            }
        }


        /// <summary>
        /// Scans the fields of Type for the one matching the selected item: by DescriptionAttribute
        /// text when the field has one, otherwise by field name. A match assigns that field's value
        /// to Value. Assigning the value Value already holds does not rerun OnPropertySet, because
        /// dependency properties call back only on change.
        /// </summary>
        private void EnumCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                var enumType = Type;
                if (enumType != null)
                {
                    var All = enumType.GetFields();
                    foreach (var field in All)
                    {
                        if (comboBox.SelectedItem != null)
                        {
                            var desc = comboBox.SelectedItem as LocalizedEnum;
                            if (desc != null)
                            {
                                var attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                                if (attribute != null)
                                {
                                    if (attribute.Description == desc.Description)
                                    {
                                        Value = (Enum)field.GetValue(null);
                                    }
                                }
                                else
                                {
                                    if (field.Name == desc.Description)
                                    {
                                        Value = (Enum)field.GetValue(null);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Raised for every selection change, with the combo box as sender, whether or not
            // Value was updated.
            SelectionChanged?.Invoke(sender, e);
        }

        public bool AllowFilterCheckBox
        {
            get { return (bool)GetValue(AllowFilterCheckBoxProperty); }
            set { SetValue(AllowFilterCheckBoxProperty, value); }
        }

        /// <summary>
        /// Shows the checkbox for true and collapses it for false or null.
        /// </summary>
        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EnumControl control)
            {
                control.FilterCheckBox.Visibility = e.NewValue != null && (bool)e.NewValue
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Lets owners react to the user's choice after Value has been synchronized.
        /// </summary>
        public event EventHandler SelectionChanged;
    }
}
