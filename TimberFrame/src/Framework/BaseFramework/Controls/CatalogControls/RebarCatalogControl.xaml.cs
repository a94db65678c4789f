/*
 * Lets the user pick a rebar by grade, size and bend radius, working from the shared
 * StaticCatalogs.RebarList that each control loads when it is constructed. Assigning a new Value
 * copies its grade into SelectedGrade. The grade callback then fills the size combo with that
 * grade's sizes, and a SelectedSize change fills the bend-radius combo and writes the first radius
 * and the size back into Value. The catalog dialog takes the other route: SelectClicked seeds the
 * catalog with the current selection, and SelectionDone builds a fresh CustomRebar from what the
 * user chose there. The Label is translated into LocalizedLabel, and the attribute and visibility
 * properties are forwarded to FilterCheckBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Dialog.UIControls;
using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberFrame.Framework.BaseFramework.StaticHelpers;

namespace TimberFrame.Framework.BaseFramework.Controls.CatalogControls
{
    /// <summary>
    /// Rebar selection with grade, size and bend radius
    /// </summary>
    public class CustomRebar
    {
        /// <summary>
        /// The properties are plain auto-properties, so every check below is true at construction.
        /// A new CustomRebar therefore starts with an empty RebarItem, grade "B500", size "8" and
        /// bend radius 0. Object-initializer values, as used in RebarCatalog_SelectionDone, are
        /// assigned after this constructor runs and override these defaults.
        /// </summary>
        public CustomRebar()
        {
            if (RebarItem == null)
            {
                RebarItem = new RebarItem();
            }

            if (string.IsNullOrEmpty(Grade))
            {
                Grade = "B500";
            }

            if (string.IsNullOrEmpty(Size))
            {
                Size = "8";
            }
        }
        /// <summary>
        /// Catalog entry the selection was matched to; SelectionDone sets it to the RebarList item
        /// found for the chosen grade and size.
        /// </summary>
        public RebarItem RebarItem { get; set; }
        public string Grade { get; set; }
        public string Size { get; set; }
        /// <summary>
        /// Updated in place by OnSelectedSizeChanged with the first bend radius listed for the
        /// chosen grade and size.
        /// </summary>
        public double BendRadius { get; set; }
    }

    /// <summary>
    /// This control contains comboboxes and a catalog to select rebars
    /// </summary>
    public partial class RebarCatalogControl : UserControl
    {
        public RebarCatalogControl()
        {
            InitializeComponent();
            // Loading here makes the rebar list available before any grade, size or catalog
            // callback reads StaticCatalogs.RebarList. That list is static and shared by every
            // instance.
            StaticCatalogs.LoadRebars();
        }

        /// <summary>
        /// Dependency property for a TextBlock label
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
                "Label", typeof(string), typeof(RebarCatalogControl),
                new FrameworkPropertyMetadata { BindsTwoWayByDefault = true, PropertyChangedCallback = OnLabelSet });

        /// <summary>
        /// Gets or sets the Label.
        /// </summary>
        public string Label
        {
            get
            {
                return (string)GetValue(LabelProperty);
            }

            set
            {
                SetValue(LabelProperty, value);
            }
        }

        /// <summary>
        /// Called if "Label" dependency property has been set
        /// </summary>
        /// <param name="d">reference to the control</param>
        /// <param name="e">the dependency property with new value</param>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RebarCatalogControl uc = d as RebarCatalogControl;

            if (uc != null)
            {
                // LocalizedLabel has a private setter, so this callback is the only place that
                // updates it from outside the property itself.
                uc.LocalizedLabel = Localization.BritemexLocalization.GetText(uc.Label);
            }
        }

        /// <summary>
        /// Dependency property for localized labels
        /// </summary>
        public static readonly DependencyProperty LocalizedLabelProperty = DependencyProperty.Register(
                "LocalizedLabel", typeof(string), typeof(RebarCatalogControl));

        /// <summary>
        /// Gets or sets the LocalizedLabel.
        /// </summary>
        public string LocalizedLabel
        {
            get
            {
                return (string)GetValue(LocalizedLabelProperty);
            }

            private set
            {
                SetValue(LocalizedLabelProperty, value);
            }
        }

        /// <summary>
        /// A two-way CustomRebar value. Its callback fires only when a different object is
        /// assigned, so changing fields of the current Value does not re-run OnRebarItemChanged.
        /// </summary>
        public static readonly DependencyProperty ValueProperty 
            = DependencyProperty.Register("Value", typeof(CustomRebar), typeof(RebarCatalogControl), 
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = true, PropertyChangedCallback = OnRebarItemChanged });

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        public CustomRebar Value
        {
            get
            {
                return (CustomRebar)GetValue(ValueProperty);
            }

            set
            {
                SetValue(ValueProperty, value);
            }
        }

        private static void OnRebarItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RebarCatalogControl uc = d as RebarCatalogControl;
            if (uc != null)
            {
                // When Value is data-bound, the CustomCheckBox linked to that binding gets the
                // binding path as its attribute name and is ticked. For example, a binding path of
                // "MainRebar" sets checkbox.Attribute to "MainRebar".
                Binding binding = BindingOperations.GetBinding(uc, ValueProperty);
                if (binding != null)
                {
                    CustomCheckBox checkbox = ChildControlHelper<RebarCatalogControl>.GetBindingProperty(d, ValueProperty);
                    if (checkbox != null)
                    {
                        checkbox.Attribute = binding.Path.Path;
                        checkbox.IsChecked = true;
                    }
                }

                if(uc.Value != null)
                {
                    // Clearing the grade first forces a real change, so the grade callback re-runs
                    // even when the new Value has the same grade as before. The empty value is
                    // harmless because OnSelectedGradeChanged ignores null or empty grades.
                    // Without this step, the size combo would keep the previous Value's selection.
                    uc.SelectedGrade = string.Empty;
                    uc.SelectedGrade = uc.Value.Grade;
                }
            }
        }
        public static readonly DependencyProperty SelectedGradeProperty 
            = DependencyProperty.Register("SelectedGrade", typeof(string), typeof(RebarCatalogControl),
                new FrameworkPropertyMetadata { BindsTwoWayByDefault = true, PropertyChangedCallback = OnSelectedGradeChanged });
        
        /// <summary>
        /// Gets or sets the Selected rebar grade.
        /// </summary>
        public string SelectedGrade
        {
            get
            {
                return (string)GetValue(SelectedGradeProperty);
            }

            set
            {
                SetValue(SelectedGradeProperty, value);
            }
        }

        private static void OnSelectedGradeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            RebarCatalogControl rebarCatalog = dependencyObject as RebarCatalogControl;
            if (rebarCatalog != null)
            {
                var rebarGrade = e.NewValue as string;

                // A null or empty grade leaves both combo boxes as they are.
                if (!string.IsNullOrEmpty(rebarGrade))
                {
                    if (StaticCatalogs.RebarList != null)
                    {
                        // Grade matching uses string.Equals, so it is exact and case-sensitive.
                        List<RebarItem> sizes = StaticCatalogs.RebarList.Where(s => s.Grade.Equals(rebarGrade)).ToList();

                        if (sizes.Any())
                        {
                            // Collects distinct sizes in the order they first appear in the list.
                            // For example, rows with sizes "8", "10", "8", "12" give ["8", "10",
                            // "12"].
                            List<string> rebarSizes = new List<string>();
                            foreach (RebarItem size in sizes)
                            {
                                if (!rebarSizes.Contains(size.Size))
                                {
                                    rebarSizes.Add(size.Size);
                                }
                            }

                            if (rebarSizes.Any())
                            {
                                rebarCatalog.RebarSizesComboBox.ItemsSource = rebarSizes;

                                // Prefers the size already held by Value and falls back to the
                                // first listed size only when Value or its Size is null.
                                if(rebarCatalog.Value?.Size != null)
                                {
                                    rebarCatalog.RebarSizesComboBox.SelectedItem = rebarCatalog.Value.Size;
                                }
                                else
                                {
                                    rebarCatalog.RebarSizesComboBox.SelectedItem = rebarSizes.First();
                                }
                            }
                        }
                    }
                }
            }
        }

        public static readonly DependencyProperty SelectedSizeProperty 
            = DependencyProperty.Register("SelectedSize", typeof(string), typeof(RebarCatalogControl),
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = true, PropertyChangedCallback = OnSelectedSizeChanged });
        
        /// <summary>
        /// Gets or sets the Selected rebar size.
        /// </summary>
        public string SelectedSize
        {
            get
            {
                return (string)GetValue(SelectedSizeProperty);
            }

            set
            {
                SetValue(SelectedSizeProperty, value);
            }
        }

        private static void OnSelectedSizeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var rebarSize = e.NewValue as string;

            // Null or empty sizes are ignored, which also covers the combo being cleared.
            if (!string.IsNullOrEmpty(rebarSize))
            {
                if (dependencyObject is RebarCatalogControl catalog)
                {
                    if (StaticCatalogs.RebarList != null)
                    {
                        // Filtering uses the current SelectedGrade, so the grade must already be
                        // set. If no rows match, no radii are found and nothing below runs.
                        var grades = StaticCatalogs.RebarList.Where(s => s.Grade.Equals(catalog.SelectedGrade)).ToList();

                        var rebars = grades.Where(s => s.Size.Equals(rebarSize)).ToList();

                        // Distinct bend radii in list order. For example, radii 32, 32, 40 give
                        // [32, 40], and 32 becomes the default.
                        var rebarRadiuses = rebars.Select(r => r.BendRadius).Distinct().ToList();

                        if (rebarRadiuses.Any())
                        {
                            catalog.RebarBendRadiusComboBox.ItemsSource = rebarRadiuses;
                            catalog.RebarBendRadiusComboBox.SelectedItem = rebarRadiuses.First();
                            // The first radius goes to the combo, to SelectedRebarRadius and,
                            // below, to Value, so all three agree after a size change.
                            catalog.SelectedRebarRadius = rebarRadiuses.First();

                            // Value is updated in place with the new radius and size but not the
                            // grade. Because the reference is unchanged, OnRebarItemChanged does
                            // not fire again.
                            if (catalog.Value != null)
                            {
                                catalog.Value.BendRadius = rebarRadiuses.First();
                                catalog.Value.Size = rebarSize;
                            }
                        }
                    }
                }
            }
        }

        private static List<RebarItem> _rebarRadiuses;

        /// <summary>
        /// Has no change callback. It is written by OnSelectedSizeChanged and read by
        /// RebarCatalog_SelectClicked.
        /// </summary>
        public static readonly DependencyProperty SelectedRebarRadiusProperty 
            = DependencyProperty.Register("SelectedRebarRadius", typeof(double), typeof(RebarCatalogControl),
                new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        /// <summary>
        /// Gets or sets the Selected rebar radius
        /// </summary>
        public double SelectedRebarRadius
        {
            get
            {
                return (double)GetValue(SelectedRebarRadiusProperty);
            }

            set
            {
                SetValue(SelectedRebarRadiusProperty, value);
            }
        }

        public static readonly DependencyProperty RebarGradeAttributeProperty
    = DependencyProperty.Register("RebarGradeAttribute", typeof(string), typeof(RebarCatalogControl), 
        new FrameworkPropertyMetadata { BindsTwoWayByDefault = true, PropertyChangedCallback = OnRebarGradeAttributeChanged });

        /// <summary>
        /// Gets or sets the Grade attribute.
        /// </summary>
        public string RebarGradeAttribute
        {
            get
            {
                return (string)GetValue(RebarGradeAttributeProperty);
            }

            set
            {
                SetValue(RebarGradeAttributeProperty, value);
            }
        }

        private static void OnRebarGradeAttributeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var myUc = dependencyObject as RebarCatalogControl;

            if (myUc != null)
            {
                // The grade attribute name is passed straight to the filter check box, and null is
                // passed through as null.
                myUc.FilterCheckBox.Attribute = e.NewValue as string;
            }
        }

        public static readonly DependencyProperty RebarSizeAttributeProperty
    = DependencyProperty.Register("RebarSizeAttribute", typeof(string), typeof(RebarCatalogControl),
        new FrameworkPropertyMetadata { BindsTwoWayByDefault = true, PropertyChangedCallback = OnRebarSizeAttributeChanged });

        /// <summary>
        /// Gets or sets the Size atttribute.
        /// </summary>
        public string RebarSizeAttribute
        {
            get
            {
                return (string)GetValue(RebarSizeAttributeProperty);
            }

            set
            {
                SetValue(RebarSizeAttributeProperty, value);
            }
        }

        private static void OnRebarSizeAttributeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var myUc = dependencyObject as RebarCatalogControl;

            if (myUc != null)
            {
            }
        }

        public static readonly DependencyProperty RebarBendRadiusAttributeProperty
= DependencyProperty.Register("RebarBendRadiusAttribute", typeof(string), typeof(RebarCatalogControl),
    new FrameworkPropertyMetadata { BindsTwoWayByDefault = true, PropertyChangedCallback = OnRebarBendRadiusAttributeChanged});

        /// <summary>
        /// Gets or sets the Bend radius atttribute.
        /// </summary>
        public string RebarBendRadiusAttribute
        {
            get
            {
                return (string)GetValue(RebarBendRadiusAttributeProperty);
            }

            set
            {
                SetValue(RebarBendRadiusAttributeProperty, value);
            }
        }

        private static void OnRebarBendRadiusAttributeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var myUc = dependencyObject as RebarCatalogControl;

            if (myUc != null)
            {
            }
        }
        /// <summary>
        /// Seeds the catalog with the grade, size and radius currently held by this control, so its
        /// selection starts from the same values.
        /// </summary>
        private void RebarCatalog_SelectClicked(object sender, EventArgs e)
        {
            this.RebarCatalog.SelectedRebarGrade = this.SelectedGrade;
            this.RebarCatalog.SelectedRebarSize = this.SelectedSize;
            this.RebarCatalog.SelectedRebarBendingRadius = this.SelectedRebarRadius;
        }

        private void RebarCatalog_SelectionDone(object sender, EventArgs e)
        {
            // If the catalog returns no grade, Value is left unchanged.
            if (!string.IsNullOrEmpty(this.RebarCatalog.SelectedRebarGrade))
            {
                if (StaticCatalogs.RebarList.Any())
                {
                    // Takes the first list entry whose Select accepts the chosen grade and size.
                    // If none matches, Value stays as it was.
                    RebarItem source = StaticCatalogs.RebarList.FirstOrDefault(s => s.Select(this.RebarCatalog.SelectedRebarGrade, this.RebarCatalog.SelectedRebarSize));

                    if (source != null)
                    {
                       // A new object is assigned on purpose: the reference change fires
                       // OnRebarItemChanged, which copies the grade into SelectedGrade and
                       // refreshes the size combo. The bend radius comes from the catalog's
                       // selection, not from the matched item.
                       Value = new CustomRebar 
                       { 
                            RebarItem = source,
                            Grade = this.RebarCatalog.SelectedRebarGrade,
                            Size = this.RebarCatalog.SelectedRebarSize,
                            BendRadius = this.RebarCatalog.SelectedRebarBendingRadius
                       };
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to true. The change callback runs only when the value differs from that
        /// default, so the check box keeps its own visibility until AllowFilterCheckBox is set to
        /// false.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty = DependencyProperty.Register(
                "AllowFilterCheckBox",
                typeof(bool),
                typeof(RebarCatalogControl),
                new FrameworkPropertyMetadata
                {
                    DefaultValue = true,
                    BindsTwoWayByDefault = true,
                    PropertyChangedCallback = OnAllowFilterCheckBoxChanged
                });

        /// <summary>
        /// Gets or sets whether the filter check box is shown.
        /// </summary>
        public bool AllowFilterCheckBox
        {
            get
            {
                return (bool)GetValue(AllowFilterCheckBoxProperty);
            }

            set
            {
                SetValue(AllowFilterCheckBoxProperty, value);
            }
        }

        private static void OnAllowFilterCheckBoxChanged(
        DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RebarCatalogControl rebarCatalog = d as RebarCatalogControl;

            if (rebarCatalog != null)
            {
                // True shows the check box. False collapses it, so it takes no layout space.
                rebarCatalog.FilterCheckBox.Visibility = e.NewValue != null && (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
