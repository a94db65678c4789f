/*
 * Exposes a labelled string combo box with a filter check box as bindable properties. Label is
 * translated into LocalizedLabel, while ItemsSource and Value carry the list and the selected
 * string. Attribute and AllowFilterCheckBox are pushed onto the FilterCheckBox element. When a
 * bound Value changes, its binding path is written into a custom check box, which is then ticked.
 * Apart from these property callbacks, the control has no logic of its own.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Binding = System.Windows.Data.Binding;
using CheckBox = TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls.CustomCheckBox;

using Tekla.Structures.Dialog.UIControls;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseFramework.StaticHelpers;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    /// Interaction logic for StringComboBoxControl.xaml
    /// </summary>
    public partial class StringComboBoxControl : UserControl
    {
        #region Label

        /// <summary>
        /// Two-way by default. Each change is translated into LocalizedLabel by OnLabelSet.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(
                nameof(Label), typeof(string), typeof(StringComboBoxControl),
                new FrameworkPropertyMetadata(OnLabelSet) { BindsTwoWayByDefault = true});


        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }


        /// <summary>
        /// Uses control.Label, which already holds the new value when the callback runs.
        /// LocalizedLabel stays at its default until Label is first set.
        /// </summary>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            StringComboBoxControl control = d as StringComboBoxControl;
            if (control != null)
            {
                 control.LocalizedLabel = BritemexLocalization.GetText(control.Label);
            }
        }

        /// <summary>
        /// Holds the displayed label text. The setter is private, so it is written only from
        /// OnLabelSet.
        /// </summary>
        public static readonly DependencyProperty LocalizedLabelProperty =
            DependencyProperty.Register(
                nameof(LocalizedLabel), typeof(string), typeof(StringComboBoxControl));


        public string LocalizedLabel
        {
            get => (string)GetValue(LocalizedLabelProperty);
            private set => SetValue(LocalizedLabelProperty, value);
        }

        #endregion

        #region ItemsSource
        /// <summary>
        /// Has no change callback, so the code here only stores the sequence. Like the other
        /// properties, it binds two-way by default.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                nameof(ItemsSource), typeof(IEnumerable<string>), typeof(StringComboBoxControl),
                new FrameworkPropertyMetadata() {BindsTwoWayByDefault = true });


        public IEnumerable<string> ItemsSource
        {
            get => (IEnumerable<string>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
        #endregion

        #region Value

        /// <summary>
        /// Two-way by default, so the chosen string flows back to the bound source. Every change
        /// runs OnPropertySet.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                nameof(Value), typeof(string), typeof(StringComboBoxControl),
                new FrameworkPropertyMetadata(OnPropertySet)
                { BindsTwoWayByDefault = true });


        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Acts only when Value is data-bound. The check box returned by ChildControlHelper gets
        /// the binding path as its Attribute and is ticked; for example, a Path of "Settings.Grade"
        /// becomes Attribute "Settings.Grade". An unbound Value, or a null result from the helper,
        /// changes nothing.
        /// </summary>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            StringComboBoxControl control = d as StringComboBoxControl;
            if (control != null)
            {
                Binding binding = BindingOperations.GetBinding(control, ValueProperty);
                if (binding != null)
                {
                    CheckBox checkBox = ChildControlHelper<StringComboBoxControl>.GetBindingProperty( d, ValueProperty);
                    if (checkBox != null)
                    {
                        checkBox.Attribute = binding.Path.Path;
                        checkBox.IsChecked = true;
                    }
                }
            }
        }
        #endregion

        #region Attribute
    
        /// <summary>
        /// Defaults to an empty string. The callback runs only on a real change, so FilterCheckBox
        /// keeps its own Attribute until a different value is set.
        /// </summary>
        public static readonly DependencyProperty AttributeProperty =
            DependencyProperty.Register(
                nameof(Attribute), typeof(string), typeof(StringComboBoxControl),
                new FrameworkPropertyMetadata(string.Empty, OnMyTextChanged));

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
        /// Mirrors each new Attribute onto FilterCheckBox. The copy is one-way; edits made on the
        /// check box are not copied back.
        /// </summary>
        private static void OnMyTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            StringComboBoxControl control = dependencyObject as StringComboBoxControl;
            if (control != null)
                control.FilterCheckBox.Attribute = e.NewValue as string;
        }
        #endregion

        #region AllowLockCheckBox
        /// <summary>
        /// Defaults to true. Because the default never triggers the callback, FilterCheckBox keeps
        /// its initial visibility until this property changes.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty =
            DependencyProperty.Register(
                nameof(AllowFilterCheckBox), typeof(bool), typeof(StringComboBoxControl),
                new FrameworkPropertyMetadata()
                {
                    DefaultValue = true,
                    BindsTwoWayByDefault = true,
                    PropertyChangedCallback = OnAllowFilterCheckBoxChanged
                });


        public bool AllowFilterCheckBox
        {
            get => (bool)GetValue(AllowFilterCheckBoxProperty);
            set => SetValue(AllowFilterCheckBoxProperty, value);
        }

        /// <summary>
        /// True shows FilterCheckBox; false collapses it so it takes up no layout space.
        /// </summary>
        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            StringComboBoxControl control = d as StringComboBoxControl;
            if (control != null) control.FilterCheckBox.Visibility = e.NewValue != null && (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        public StringComboBoxControl()
        {
            InitializeComponent();
        }
    }
}
