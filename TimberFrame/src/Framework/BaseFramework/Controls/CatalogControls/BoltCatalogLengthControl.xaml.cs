/*
 * Lets a user pick a bolt length from the catalog lengths for the bolt standard and size given to
 * the control. When BoltSize changes, the size callback finds the catalog group whose standard
 * equals BoltStandard and takes the lengths of the bolt whose size is within 0.01 of BoltSize. It
 * publishes a copy of those lengths as ItemsSource and snaps Value to the first length if Value is
 * not already in the list. Changing BoltStandard alone does nothing, so the standard has to be set
 * before the size for the list to fill. Value changes mark a bound filter object with the binding
 * path, and Attribute and AllowFilterCheckBox are passed on to the FilterCheckBox element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TimberFrame.Framework.BaseFramework.Localization;

using Tekla.Structures.Model;
using TimberFrame.Framework.BaseFramework.StaticHelpers;
using System.Collections;
using Tekla.Structures.Datatype;

namespace TimberFrame.Framework.BaseFramework.Controls.CatalogControls
{
    /// <summary>
    /// Interaction logic for BoltCatalogLengthControl.xaml
    /// </summary>
    public partial class BoltCatalogLengthControl : UserControl
    {
        public BoltCatalogLengthControl()
        {
            InitializeComponent();
            // The return value is not used; the call is made for its effect on StaticCatalogs,
            // whose BoltItems the size callback reads.
            StaticCatalogs.GetBoltItems();
        }

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(
                "Label",
                typeof(string),
                typeof(BoltCatalogLengthControl),
                new FrameworkPropertyMetadata(default(string), OnLabelSet) { BindsTwoWayByDefault = true });
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
        /// <summary>
        /// Re-localizes on every Label change; this is the only place in the class that writes
        /// LocalizedLabel, whose setter is private.
        /// </summary>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Check if the object d is an instance of BoltCatalogLengthControl
            if (d is BoltCatalogLengthControl c)
            {
                c.LocalizedLabel = BritemexLocalization.GetText(c.Label);
            }
        }

        public static readonly DependencyProperty LocalizedLabelProperty =
            DependencyProperty.Register(
                "LocalizedLabel",
                typeof(string),
                typeof(BoltCatalogLengthControl));

        public string LocalizedLabel
        {
            get { return (string)GetValue(LocalizedLabelProperty); }
            private set { SetValue(LocalizedLabelProperty, value); }
        }







        public static readonly DependencyProperty BoltStandardProperty = DependencyProperty.Register(
            "BoltStandard",
            typeof(string),
            typeof(BoltCatalogLengthControl),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnBoltStandardChanged
            }
        );

        public string BoltStandard
        {
            get { return (string)GetValue(BoltStandardProperty); }
            set { SetValue(BoltStandardProperty, value); }
        }

        /// <summary>
        /// Left empty, so a new standard does not refresh ItemsSource or Value until BoltSize next
        /// changes.
        /// </summary>
        private static void OnBoltStandardChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }


        public static readonly DependencyProperty BoltSizeProperty = DependencyProperty.Register(
            "BoltSize",
            typeof(double),
            typeof(BoltCatalogLengthControl),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnBoltSizeChanged
            }
        );

        /// <summary>
        /// Compared against catalog sizes with a tolerance of 0.01, not by exact equality.
        /// </summary>
        public double BoltSize
        {
            get { return (double)GetValue(BoltSizeProperty); }
            set { SetValue(BoltSizeProperty, value); }
        }

        private static void OnBoltSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BoltCatalogLengthControl userControl)
            {
                var allBolts = StaticCatalogs.BoltItems;

                if (!string.IsNullOrEmpty(userControl.BoltStandard))
                {
                    // Find bolts matching the standard and size
                    var boltGroup = allBolts
                    .GroupBy(s => s.Standard) // Group the bolts by standard
                    .FirstOrDefault(s => s.Key.Equals(userControl.BoltStandard)); // Select the first group of items with this standard
                    // With no catalog group for the standard, ItemsSource and Value keep their
                    // previous contents.
                    if (boltGroup == null)
                    {
                        return;
                    }
                    var boltsWithStandard = boltGroup.ToList(); // Convert the grouped item to a list

                    // Find bolt matching size
                    List<double> bs = new List<double>();
                    // Every bolt whose size is within 0.01 of BoltSize replaces bs, so the last
                    // match wins, and with no match bs stays empty. Example: BoltSize 16.0 against
                    // sizes 12, 16 and 20 picks the lengths of the 16 bolt.
                    foreach (var bolt in boltsWithStandard)
                    {
                        if (Math.Abs(bolt.Size - userControl.BoltSize) < 0.01)
                        {
                            bs = bolt.Lengths;
                        }
                    }

                    // Check if any s in bs matches userControl.Value (considering a tolerance)
                    var isWithinTolerance = bs.Select(s => Math.Abs(s - userControl.Value) < 0.01);

                    // A Value already in the list is kept. Otherwise it snaps to the first length,
                    // so Value 75 against lengths 40, 50 and 60 becomes 40. An empty list leaves
                    // Value unchanged.
                    if (isWithinTolerance.Any(s => s))
                    {
                    }
                    else if (bs.Count > 0)
                    {
                        userControl.Value = bs.First();
                    }

                    // A new list instance is assigned, so bindings see a change and the catalog
                    // bolt's Lengths list is not shared with the view.
                    userControl.ItemsSource = new List<double>(bs);
                }
            }
        }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource",
            typeof(IEnumerable<double>),
            typeof(BoltCatalogLengthControl),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true
            }
        );

        public IEnumerable<double> ItemsSource
        {
            get { return (IEnumerable<double>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }




        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(double),
            typeof(BoltCatalogLengthControl),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnPropertySet,
            }
        );

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Runs on every Value change, including the snap made in OnBoltSizeChanged. When Value is
        /// data-bound, the object that ChildControlHelper returns for this property gets the
        /// binding path as its Attribute and is checked.
        /// </summary>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BoltCatalogLengthControl dx)
            {
                var binding = BindingOperations.GetBinding(dx, BoltCatalogLengthControl.ValueProperty);
                if (binding != null)
                {
                    var newControl = ChildControlHelper<BoltCatalogLengthControl>.GetBindingProperty(d, BoltCatalogLengthControl.ValueProperty);
                    if (newControl != null)
                    {
                        newControl.Attribute = binding.Path.Path;
                        newControl.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to an empty string; each change is copied to FilterCheckBox.Attribute, and a
        /// null value arrives there as null.
        /// </summary>
        public static readonly DependencyProperty AttributeProperty =
            DependencyProperty.Register("Attribute", typeof(string), typeof(BoltCatalogLengthControl),
                new FrameworkPropertyMetadata(string.Empty, OnMyTextChanged));
        public string Attribute
        {
            get { return (string)GetValue(AttributeProperty); }
            set { SetValue(AttributeProperty, value); }
        }
        private static void OnMyTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Check to ensure the dependency object is of the correct class
            if (dependencyObject is BoltCatalogLengthControl userControl)
            {
                // Pass the attribute on to the filter check box
                userControl.FilterCheckBox.Attribute = e.NewValue as string;
            }
        }

        // Dependency Property definition for the visibility of the filter check box
        public static readonly DependencyProperty AllowFilterCheckBoxProperty = DependencyProperty.Register(
            "AllowFilterCheckBox",
            typeof(bool),
            typeof(BoltCatalogLengthControl),
            new FrameworkPropertyMetadata
            {
                DefaultValue = true,
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnAllowFilterCheckBoxChanged
            }
        );

        // Wrapper property to access the dependency property in XAML
        public bool AllowFilterCheckBox
        {
            get { return (bool)GetValue(AllowFilterCheckBoxProperty); }
            set { SetValue(AllowFilterCheckBoxProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when the value changes, not for the default of true. The check box
        /// keeps its markup visibility until the property is first set to false, which collapses
        /// it.
        /// </summary>
        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Show or hide the filter check box according to the current dependency property value
            if (d is BoltCatalogLengthControl userControl)
            {
                userControl.FilterCheckBox.Visibility = (e.NewValue != null && (bool)e.NewValue == true) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
