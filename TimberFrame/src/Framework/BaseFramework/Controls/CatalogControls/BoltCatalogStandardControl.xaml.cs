/*
 * Holds a bolt standard name as a two-way string Value and does no catalog lookup of its own.
 * Label is turned into LocalizedLabel through BritemexLocalization.GetText. When a bound Value
 * changes, the filter check box found by ChildControlHelper takes the binding path as its
 * Attribute and is checked. Attribute is copied to FilterCheckBox.Attribute, and
 * AllowFilterCheckBox shows or collapses FilterCheckBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseFramework.StaticHelpers;

namespace TimberFrame.Framework.BaseFramework.Controls.CatalogControls
{
    /// <summary>
    /// Interaction logic for BoltCatalogStandardControl.xaml
    /// </summary>
    public partial class BoltCatalogStandardControl : UserControl
    {
        /// <summary>
        /// Unlike the size control, nothing is loaded from StaticCatalogs here.
        /// </summary>
        public BoltCatalogStandardControl()
        {
            this.InitializeComponent();
        }

        #region Label
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(BoltCatalogStandardControl), new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnLabelSet
            });
        /// <summary>
        /// Has no default and no callback, so LocalizedLabel is null until Label is first set. Only
        /// OnLabelSet writes it, through the private setter.
        /// </summary>
        public static readonly DependencyProperty LocalizedLabelProperty =
            DependencyProperty.Register("LocalizedLabel", typeof(string), typeof(BoltCatalogStandardControl));

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BoltCatalogStandardControl control)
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

        #region Grade
        /// <summary>
        /// The standard name, bound two-way. A change runs OnPropertySet, which touches only the
        /// filter check box and fills no list.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(BoltCatalogStandardControl), new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnPropertySet
            });

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Without a Binding on Value, the check box is left alone. With Path BoltStandard, the
        /// check box's Attribute becomes BoltStandard and it is checked.
        /// </summary>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BoltCatalogStandardControl userControl)
            {
                Binding expression = BindingOperations.GetBinding(userControl, ValueProperty);

                if (expression != null)
                {
                    CustomCheckBox filterComboBox = ChildControlHelper<BoltCatalogStandardControl>.GetBindingProperty(d, ValueProperty);
                    if (filterComboBox != null)
                    {
                        filterComboBox.Attribute = expression.Path.Path;
                        filterComboBox.IsChecked = true;
                    }
                }
            }
        }
        #endregion

        #region Attribute
        /// <summary>
        /// Gets or sets the value assigned to the control.
        /// </summary>
        public string Attribute
        {
            get { return (string)GetValue(AttributeProperty); }
            set { SetValue(AttributeProperty, value); }
        }

        public static readonly DependencyProperty AttributeProperty =
            DependencyProperty.Register("Attribute", typeof(string), typeof(BoltCatalogStandardControl), new FrameworkPropertyMetadata(("")
               , OnMyTextChanged));

        /// <summary>
        /// Copies the new Attribute to FilterCheckBox.Attribute, with a non-string value arriving
        /// there as null.
        /// </summary>
        private static void OnMyTextChanged
               (DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var control = dependencyObject as BoltCatalogStandardControl;
            control.FilterCheckBox.Attribute = e.NewValue as string;
        }
        #endregion

        #region AllowFilter
        /// <summary>
        /// Gets or sets value if checkbox for saving to filters is available.
        /// </summary>
        public bool AllowFilterCheckBox
        {
            get { return (bool)GetValue(AllowFilterCheckBoxProperty); }
            set { SetValue(AllowFilterCheckBoxProperty, value); }
        }

        /// <summary>
        /// The default of true never triggers the callback, so FilterCheckBox keeps its markup
        /// Visibility until the property is changed. False then collapses it and removes it from
        /// layout.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty =
            DependencyProperty.Register("AllowFilterCheckBox", typeof(bool), typeof(BoltCatalogStandardControl), new FrameworkPropertyMetadata()
            {
                DefaultValue = true,
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnAllowFilterCheckBoxChanged
            });

        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BoltCatalogStandardControl control)
                control.FilterCheckBox.Visibility = (e.NewValue != null && (bool)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion

    }
}
