/*
 * Lets the user choose a bolt size from the Tekla bolt catalog, with StaticCatalogs.GetBoltItems
 * called at construction. When BoltStandard changes, the sizes of that standard become
 * ItemsSource, and Value moves to the first size if it matches none of them. Label is turned into
 * LocalizedLabel. A bound Value marks the filter check box with its binding path. Attribute and
 * AllowFilterCheckBox are passed on to FilterCheckBox.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Tekla.Structures.Dialog.UIControls;
using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseFramework.StaticHelpers;

namespace TimberFrame.Framework.BaseFramework.Controls.CatalogControls
{
    /// <summary>
    /// Interaction logic for BoltCatalogSizeControl.xaml
    /// </summary>
    public partial class BoltCatalogSizeControl : UserControl
    {
        public BoltCatalogSizeControl()
        {
            this.InitializeComponent();
            // The catalog call comes right after InitializeComponent. OnBoltStandardChanged later
            // reads StaticCatalogs.BoltItems instead of loading anything itself.
            StaticCatalogs.GetBoltItems();
        }
       #region Label
        /// <summary>
        /// Every change to Label runs OnLabelSet, which recomputes LocalizedLabel from
        /// BritemexLocalization.GetText for the new Label.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(BoltCatalogSizeControl), new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnLabelSet
            });
        /// <summary>
        /// Registered without metadata, so it has no callback and stays null until Label is first
        /// set. Its setter is private, which leaves OnLabelSet as its only writer in this class.
        /// </summary>
        public static readonly DependencyProperty LocalizedLabelProperty =
            DependencyProperty.Register("LocalizedLabel", typeof(string), typeof(BoltCatalogSizeControl));

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BoltCatalogSizeControl control)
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
        public static readonly DependencyProperty BoltStandardProperty =
            DependencyProperty.Register("BoltStandard", typeof(string), typeof(BoltCatalogSizeControl), new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnBoltStandardChanged
            });

        public string BoltStandard
        {
            get => (string)GetValue(BoltStandardProperty);
            set => SetValue(BoltStandardProperty, value);
        }

        /// <summary>
        /// Works only with a non-empty standard, so null or empty leaves ItemsSource and Value
        /// untouched. The lookup compares Standard with string.Equals, so the match is
        /// case-sensitive.
        /// </summary>
        private static void OnBoltStandardChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BoltCatalogSizeControl userControl)
            {
                List<Tekla.Structures.Catalogs.BoltItem> bolts = StaticCatalogs.BoltItems;
                if (!string.IsNullOrEmpty(userControl.BoltStandard))
                {
                    // A standard that no catalog bolt carries leaves the list and Value as they
                    // were.
                    var selectedGroup = bolts.GroupBy(s => s.Standard).FirstOrDefault(s => s.Key.Equals(userControl.BoltStandard));
                    if (selectedGroup == null)
                    {
                        return;
                    }
                    List<Tekla.Structures.Catalogs.BoltItem> selectedStandardBolts = selectedGroup.ToList();
                    // Sizes keep catalog order and duplicates are not removed, so sizes.First() is
                    // the first bolt of that standard in StaticCatalogs.BoltItems.
                    List<double> sizes = new List<double>();
                    foreach (Tekla.Structures.Catalogs.BoltItem size in selectedStandardBolts)
                    {
                        sizes.Add(size.Size);
                    }
                    // A size counts as the current Value when the two differ by less than 0.01.
                    // For sizes 12, 16 and 20, a Value of 16.005 is kept, while a Value of 14
                    // matches none and is replaced by 12.
                    var check = sizes.Select(s => Math.Abs(s - userControl.Value) < 0.01);
                    if (!check.Any(s => s))
                    {
                        // Assigning Value here runs OnPropertySet when the number changes, and
                        // this happens before ItemsSource is replaced on the next step.
                        userControl.Value = sizes.First();
                    }
                    userControl.ItemsSource = sizes;
                }
            }
        }

        /// <summary>
        /// Written only by OnBoltStandardChanged in this class, so it stays null until a standard
        /// found in the catalog is set.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register("ItemsSource", typeof(IEnumerable<double>), typeof(BoltCatalogSizeControl), new FrameworkPropertyMetadata()
        {
            BindsTwoWayByDefault = true
        });

        public IEnumerable<double> ItemsSource
        {
            get => (IEnumerable<double>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
        #endregion

        #region Value
        /// <summary>
        /// The callback runs only when the stored double actually changes, so assigning the same
        /// size again does not mark the filter check box again.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(BoltCatalogSizeControl), new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnPropertySet
            });

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Acts only when Value has a Binding. The CustomCheckBox that ChildControlHelper returns
        /// for ValueProperty gets the binding's path as its Attribute and is checked. For a binding
        /// with Path BoltSize, Attribute becomes BoltSize.
        /// </summary>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BoltCatalogSizeControl userControl)
            {
                Binding expression = BindingOperations.GetBinding(userControl, BoltCatalogSizeControl.ValueProperty);

                if (expression != null)
                {
                    CustomCheckBox filterComboBox = ChildControlHelper<BoltCatalogSizeControl>.GetBindingProperty(d, BoltCatalogSizeControl.ValueProperty);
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

        /// <summary>
        /// Defaults to an empty string. OnMyTextChanged copies each new value to
        /// FilterCheckBox.Attribute.
        /// </summary>
        public static readonly DependencyProperty AttributeProperty =
            DependencyProperty.Register("Attribute", typeof(string), typeof(BoltCatalogSizeControl), new FrameworkPropertyMetadata(("")
               , OnMyTextChanged));

        private static void OnMyTextChanged
               (DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var control = dependencyObject as BoltCatalogSizeControl;
            if (control != null)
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
        /// Defaults to true. Because the callback fires only on a change, the default never reaches
        /// FilterCheckBox, which keeps its markup Visibility until this property changes.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty =
            DependencyProperty.Register("AllowFilterCheckBox", typeof(bool), typeof(BoltCatalogSizeControl), new FrameworkPropertyMetadata()
            {
                DefaultValue = true,
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnAllowFilterCheckBoxChanged
            });

        /// <summary>
        /// False collapses the check box, so it also gives up its layout space.
        /// </summary>
        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BoltCatalogSizeControl control)
                control.FilterCheckBox.Visibility = (e.NewValue != null && (bool)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion

    }
}
