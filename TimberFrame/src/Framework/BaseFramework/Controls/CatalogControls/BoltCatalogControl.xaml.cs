using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TimberFrame.Framework.BaseFramework.Localization;

using Tekla.Structures.Catalogs;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseFramework.StaticHelpers;
using Tekla.Structures.Datatype;

namespace TimberFrame.Framework.BaseFramework.Controls.CatalogControls
{
    /// <summary>
    /// Interaction logic for BoltCatalogControl.xaml
    /// </summary>
    public partial class BoltCatalogControl : UserControl
    {
        public BoltCatalogControl()
        {
            InitializeComponent();
            // Loads the shared bolt catalog before any property callback reads
            // StaticCatalogs.BoltItems.
            StaticCatalogs.GetBoltItems();
        }

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(
                "Label",
                typeof(string),
                typeof(BoltCatalogControl),
                new FrameworkPropertyMetadata(default(string), OnLabelSet) { BindsTwoWayByDefault = true });
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Check if the object d is an instance of BoltCatalogControl
            if (d is BoltCatalogControl c)
            {
                // The shown text follows Label through the translation lookup; LocalizedLabel has
                // a private setter so only this path changes it.
                c.LocalizedLabel = BritemexLocalization.GetText(c.Label);
            }
        }

        public static readonly DependencyProperty LocalizedLabelProperty =
            DependencyProperty.Register(
                "LocalizedLabel",
                typeof(string),
                typeof(BoltCatalogControl));

        public string LocalizedLabel
        {
            get { return (string)GetValue(LocalizedLabelProperty); }
            private set { SetValue(LocalizedLabelProperty, value); }
        }

        public static readonly DependencyProperty LabelSettingProperty =
    DependencyProperty.Register(
        "LabelSetting",
        typeof(string),
        typeof(BoltCatalogControl));
        public string LabelSetting
        {
            get { return (string)GetValue(LabelSettingProperty); }
            set { SetValue(LabelSettingProperty, value); }
        }






        public static readonly DependencyProperty BoltStandardProperty = DependencyProperty.Register(
            "BoltStandard",
            typeof(string),
            typeof(BoltCatalogControl),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnValueChanged
            }
        );

        public string BoltStandard
        {
            get { return (string)GetValue(BoltStandardProperty); }
            set { SetValue(BoltStandardProperty, value); }
        }

        private bool _copyingFromValue;

        /// <summary>
        /// Runs when BoltStandard changes and rebuilds Value from the standard and a size that
        /// exists for it in the catalog. Setting Value here calls OnComponentItemChanged, which
        /// sets BoltStandard back to the same string, so no second rebuild follows.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Check if the object d is an instance of BoltCatalogControl
            if (d is BoltCatalogControl comboBox)
            {
                // An empty or null standard is ignored, so clearing the standard never rebuilds
                // Value.
                if (!string.IsNullOrEmpty(comboBox.BoltStandard) && !comboBox._copyingFromValue)
                {
                    // Create a new instance of CustomBolt
                    CustomBolt customBolt = new CustomBolt();

                    // Set customBolt properties based on the selected BoltStandard from comboBox
                    customBolt.Standard = comboBox.BoltStandard;

                    // Find bolts matching the standard
                    var allBolts = StaticCatalogs.BoltItems;

                    // Group the bolts by standard
                    var groupedBolts = allBolts.GroupBy(s => s.Standard).ToList();

                    // Access the bolts with a specific group key (e.g., standard)
                    var boltsWithStandard = GetBoltByStandard(groupedBolts, comboBox.BoltStandard);
                    // An unknown standard leaves Value and BoltSize untouched rather than clearing
                    // them.
                    if (boltsWithStandard == null)
                    {
                        return;
                    }

                    List<Double> bs = new List<double>();

                    // Iterate through the boltsWithStandard collection
                    foreach (var bolt in boltsWithStandard)
                    {
                        bs.Add(bolt.Size);
                    }

                    // Check if any s in bs matches comboBox.BoltSize (considering a tolerance)
                    var isWithinTolerance = bs.Select(s => Math.Abs(s - comboBox.BoltSize.Value) < 0.01);

                    if (isWithinTolerance.Any(s => s))
                    {
                        // Set customBolt properties based on the selected BoltSize from comboBox
                        customBolt.Size = comboBox.BoltSize.Value;
                    }
                    else
                    {
                        // The standard's first catalog size is the fallback when the current size
                        // is not listed; writing it back to BoltSize keeps the two properties in
                        // step with the Value built here.
                        customBolt.Size = bs.First();
                        // BoltSize has no coercion of its own, so this is the only place an
                        // unlisted size is corrected, and it happens only when BoltStandard
                        // changes.
                        comboBox.BoltSize = new Distance(bs.First());
                    }

                    // Set the value of the comboBox to the new instance of CustomBolt
                    comboBox.Value = customBolt;
                }
            }
        }
        // Function to access bolts with a specific group key
        private static IGrouping<string, BoltItem> GetBoltByStandard(List<IGrouping<string, BoltItem>> groupedBolts, string standard)
        {
            // Iterate through the grouped bolts
            foreach (var group in groupedBolts)
            {
                // Key comparison is exact and case sensitive.
                if (group.Key.Equals(standard))
                {
                    // Return the grouped bolts that match the specified standard
                    return group;
                }
            }

            // If no matching group found, return null
            return null;
        }




        public static readonly DependencyProperty BoltSizeProperty = DependencyProperty.Register(
            "BoltSize",
            typeof(Distance),
            typeof(BoltCatalogControl),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnBoltSizeValueChanged
            }
        );

        private static void OnBoltSizeValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Check if the object d is an instance of BoltCatalogControl
            if (d is BoltCatalogControl comboBox) { }
        }

        public Distance BoltSize
        {
            get { return (Distance)GetValue(BoltSizeProperty); }
            set { SetValue(BoltSizeProperty, value); }
        }







        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(CustomBolt),
            typeof(BoltCatalogControl),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnComponentItemChanged,
            }
        );

        public CustomBolt Value
        {
            get { return (CustomBolt)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// When Value is bound, marks the matching filter tick box with the binding path and ticks
        /// it, so the bound setting is saved. Then copies the bolt's standard and size down into
        /// the parts the user edits.
        /// </summary>
        private static void OnComponentItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BoltCatalogControl boltCatalog)
            {
                var binding = BindingOperations.GetBinding(boltCatalog, BoltCatalogControl.ValueProperty);
                if (binding != null)
                {
                    var filterCheckBox = ChildControlHelper<BoltCatalogControl>.GetBindingProperty(d, BoltCatalogControl.ValueProperty);
                    if (filterCheckBox != null)
                    {
                        filterCheckBox.Attribute = binding.Path.Path;
                        filterCheckBox.IsChecked = true;
                    }
                }

                if (boltCatalog.Value != null)
                {

                    // The standard is copied while the standard callback is held off, so Value is
                    // not rebuilt from it.
                    boltCatalog._copyingFromValue = true;
                    try
                    {
                        if (!string.IsNullOrEmpty(boltCatalog.Value.Standard))
                        {
                            boltCatalog.BoltStandard = boltCatalog.Value.Standard;
                        }
                    }
                    finally
                    {
                        boltCatalog._copyingFromValue = false;
                    }
                    // A size of zero or below is treated as unset and keeps the current BoltSize.
                    if (boltCatalog.Value.Size > 0)
                    {
                        boltCatalog.BoltSize = new Distance(boltCatalog.Value.Size);
                    }
                }

            }
        }

        // Dependency Property definition for the visibility of the filter check box
        public static readonly DependencyProperty AllowFilterCheckBoxProperty = DependencyProperty.Register(
            "AllowFilterCheckBox",
            typeof(bool),
            typeof(BoltCatalogControl),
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

        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Show or hide the filter check box according to the current dependency property value
            if (d is BoltCatalogControl userControl)
            {
                // Any value other than true, including null, collapses the tick box.
                userControl.FilterCheckBox.Visibility = (e.NewValue != null && (bool)e.NewValue == true) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
