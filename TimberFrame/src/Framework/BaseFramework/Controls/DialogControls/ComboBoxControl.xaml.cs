/*
 * Provides a general dialog combo box field whose items, chosen value and displayed member are
 * dependency properties that default to two-way binding. Label is turned into LocalizedLabel
 * through the localization lookup. When Value changes while it is data-bound, the binding path is
 * passed to the filter check box and that check box is checked. Attribute is forwarded to the same
 * check box, and AllowFilterCheckBox shows or hides it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberFrame.Framework.BaseFramework.Interfaces;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseFramework.StaticHelpers;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    /// Interaction logic for ComboBoxControl.xaml
    /// </summary>
    public partial class ComboBoxControl : IBritemexControl
    {
        public ComboBoxControl()
        {
            InitializeComponent();
        }



        #region Label Property

        /// <summary>
        /// Each change runs OnLabelSet, which fills LocalizedLabel from the localization lookup of
        /// the new text.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label", typeof(string), typeof(ComboBoxControl),
            new FrameworkPropertyMetadata(OnLabelSet)
            {
                BindsTwoWayByDefault = true
            });

        public string Label
        {
            get => (string) GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ComboBoxControl comboBoxControl)
            {
                comboBoxControl.LocalizedLabel = BritemexLocalization.GetText(comboBoxControl.Label);
            }
        }

        public static readonly DependencyProperty LocalizedLabelProperty =
            DependencyProperty.Register("LocalizedLabel", typeof(string),
                typeof(ComboBoxControl));

        public string LocalizedLabel
        {
            get => (string)GetValue(LocalizedLabelProperty);
            private set => SetValue(LocalizedLabelProperty, value);
        }

        #endregion

        /// <summary>
        /// Typed as IEnumerable&lt;object&gt;: that covariance covers only reference types, so a
        /// collection of strings or other objects is accepted, but a collection of value types such
        /// as List&lt;int&gt; is not a valid value.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable<object>), typeof(ComboBoxControl),
            new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true
            });

        public IEnumerable<object> ItemsSource
        {
            get => (IEnumerable<object>) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Typed as object so any item can be the selection; the callback below runs on every
        /// change of value.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(ComboBoxControl),
            new FrameworkPropertyMetadata(OnPropertySet)
            {
                BindsTwoWayByDefault = true
            });

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ComboBoxControl comboBox)
            {
                // Without a binding on Value there is no path to report, so the check box is left
                // alone.
                Binding valueBinding = BindingOperations.GetBinding(comboBox, ValueProperty);

                if (valueBinding != null)
                {
                    var checkBox = ChildControlHelper<ComboBoxControl>.GetBindingProperty(d, ValueProperty);
                    if (checkBox != null)
                    {
                        // Hands the bound property's path text to the check box and checks it, so
                        // any change to a bound value leaves the check box checked, even if it had
                        // been unchecked.
                        checkBox.Attribute = valueBinding.Path.Path;
                        checkBox.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Has no change callback, so setting it triggers nothing in this class.
        /// </summary>
        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(
            "DisplayMember", typeof(object), typeof(ComboBoxControl),
            new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true
            });

        public object DisplayMember
        {
            get => GetValue(DisplayMemberProperty);
            set => SetValue(DisplayMemberProperty, value);
        }
        
        // Using a DependencyProperty as the backing store for Attribute.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AttributeProperty =
            DependencyProperty.Register("Attribute", typeof(string), typeof(ComboBoxControl), new FrameworkPropertyMetadata("", OnMyTextChanged));
        
        public string Attribute
        {
            get => (string)GetValue(AttributeProperty);
            set => SetValue(AttributeProperty, value);
        }

        /// <summary>
        /// Copies each new attribute text to the filter check box; a non-string value arrives there
        /// as null. The callback does not fire for the default empty string, so the check box keeps
        /// its own attribute until Attribute is first changed.
        /// </summary>
        private static void OnMyTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is ComboBoxControl comboboxControl)
                comboboxControl.FilterCheckBox.Attribute = e.NewValue as string;
         }
        
        /// <summary>
        /// Defaults to true, and the callback fires only on an actual change, so the markup decides
        /// the initial visibility.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty = DependencyProperty.Register("AllowFilterCheckBox", typeof(bool), typeof(ComboBoxControl),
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

        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only true shows the check box; false collapses it.
            if (d is ComboBoxControl filter)
                filter.FilterCheckBox.Visibility = e.NewValue != null && (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
