/*
 * Shows a labelled text value with a filter check box and a button that opens a shape catalog
 * picker. The label is run through the localization helper into LocalizedLabel, and the Attribute
 * and AllowFilterCheckBox properties are passed on to the FilterCheckBox child. When the bound
 * Value changes, the binding's path is handed to the object found by ChildControlHelper, and that
 * object is checked. The shape button loads the catalog on a BackgroundWorker behind a modal
 * loading form, optionally narrows it to PossibleItems, and writes the chosen shape back into
 * Value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Dialog.UIControls;
using TimberDimensions.Framework.BaseFramework.Localization;
using TimberDimensions.Framework.BaseFramework.StaticHelpers;

namespace TimberDimensions.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    /// Interaction logic for ItemControl.xaml
    /// </summary>
    public partial class ItemControl
    {
        #region DependencyProperties

        /// <summary>
        /// Two-way by default, so a plain XAML binding on Label also pushes changes back to the
        /// source; every change refreshes LocalizedLabel through OnLabelSet.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(ItemControl),
            new FrameworkPropertyMetadata(OnLabelSet) { BindsTwoWayByDefault = true });

        public static readonly DependencyProperty LocalizedLabelProperty = DependencyProperty.Register(nameof(LocalizedLabel), typeof(string), typeof(ItemControl));

        /// <summary>
        /// When null or empty, the shape picker offers the whole catalog; otherwise only the names
        /// listed here are offered.
        /// </summary>
        public static readonly DependencyProperty PossibleItemsProperty = DependencyProperty.Register
                ("PossibleItems", typeof(List<string>), typeof(ItemControl), new PropertyMetadata(null));


        /// <summary>
        /// Two-way by default; every change runs OnPropertySet, including the change made after a
        /// shape is picked in the catalog dialog.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(ItemControl),
            new FrameworkPropertyMetadata(OnPropertySet) { BindsTwoWayByDefault = true });


        /// <summary>
        /// Defaults to true, so the filter check box is shown unless a binding or setter turns it
        /// off.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty = DependencyProperty.Register
                (nameof(AllowFilterCheckBox), typeof(bool), typeof(ItemControl), new FrameworkPropertyMetadata()
                {
                    DefaultValue = true,
                    BindsTwoWayByDefault = true,
                    PropertyChangedCallback = OnAllowFilterCheckBoxChanged
                });


        /// <summary>
        /// Default is an empty string; each change is copied onto FilterCheckBox.Attribute by
        /// OnMyTextChanged.
        /// </summary>
        public static readonly DependencyProperty AttributeProperty = DependencyProperty.Register(nameof(Attribute), typeof(string), typeof(ItemControl),
                new FrameworkPropertyMetadata("", OnMyTextChanged));

        #endregion
        #region Private Members
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker();
        private LoadingForm _loadingForm;
        #endregion

        #region Constructor

        public ItemControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties
        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Runs on every Label change. LocalizedLabel has a private setter, so this is the only way
        /// it gets a value.
        /// </summary>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ItemControl control)
            {
                control.LocalizedLabel = BritemexLocalization.GetText(control.Label);
            }
        }

        public string LocalizedLabel
        {
            get => (string)GetValue(LocalizedLabelProperty);
            private set => SetValue(LocalizedLabelProperty, value);
        }

        public List<string> PossibleItems
        {
            get => (List<string>) GetValue(PossibleItemsProperty);
            set => SetValue(PossibleItemsProperty, value);
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Does nothing unless Value is data-bound. With a binding whose path is "Height", the
        /// object returned by the helper gets Attribute "Height" and IsChecked true.
        /// </summary>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ItemControl propertyControl)
            {
                var valueBinding = BindingOperations.GetBinding(propertyControl, ValueProperty);
                if (valueBinding != null)
                {
                    var checkbox = ChildControlHelper<ItemControl>.GetBindingProperty(d, ValueProperty);

                    if (checkbox != null)
                    {
                        checkbox.Attribute = valueBinding.Path.Path;
                        checkbox.IsChecked = true;
                    }
                }
            }
        }

        public bool AllowFilterCheckBox
        {
            get => (bool)GetValue(AllowFilterCheckBoxProperty);
            set => SetValue(AllowFilterCheckBoxProperty, value);
        }

        /// <summary>
        /// A missing or false new value collapses the filter check box, so it takes no layout
        /// space, rather than just hiding it.
        /// </summary>
        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ItemControl propertyControl)
            {
                propertyControl.FilterCheckBox.Visibility = e.NewValue != null && (bool)e.NewValue
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        // Using a DependencyProperty as the backing store for Attribute this enables animation, styling, binding, etc...
        public string Attribute
        {
            get => (string)GetValue(AttributeProperty);
            set => SetValue(AttributeProperty, value);
        }
        private static void OnMyTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // When Property changed
            if (dependencyObject is ItemControl control)
            {
                control.FilterCheckBox.Attribute = e.NewValue as string;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Selects the whole text when the box gets focus, so typing replaces the old value.
        /// </summary>
        private void OnFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// StaticCatalogs.LoadShapes runs on the worker thread while the UI thread blocks in the
        /// loading form's ShowDialog. The completion handler allows the form to close and then
        /// closes it, which ends ShowDialog and lets the catalog be read.
        /// </summary>
        private void OnShapeButtonClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                //Load catalog in background
                _backgroundWorker.DoWork += (pa1, pa2) => { StaticCatalogs.LoadShapes(); };
                _backgroundWorker.RunWorkerCompleted += (pa1, pa2) =>
                {
                    if (_loadingForm == null)
                    {
                        return;
                    }

                    // AllowClosing is set before Close; the loading form depends on this flag to
                    // let the close go through.
                    _loadingForm.AllowClosing = true;
                    _loadingForm.Close();
                };
                _backgroundWorker.RunWorkerAsync();

                // The form is shown only while the worker is still running, so the UI does not
                // block on a dialog that nothing would close.
                if (_backgroundWorker.IsBusy)
                {
                    _loadingForm = new LoadingForm();
                    _loadingForm.ShowDialog();
                }

                List<ShapeItem> shapeItems = new List<ShapeItem>(StaticCatalogs.ShapeItemsList);
                // Items keep the order of PossibleItems. Names not found in the catalog are
                // skipped, and names are matched with case-sensitive string.Equals. For example,
                // ["A", "X"] with only "A" in the catalog offers just "A".
                if (PossibleItems != null && PossibleItems.Any())
                {
                    shapeItems = new List<ShapeItem>();
                    foreach (var possibleItem in PossibleItems)
                    {
                        var item = StaticCatalogs.ShapeItemsList.FirstOrDefault(s => s.Name.Equals(possibleItem));
                        if (item != null)
                        {
                            shapeItems.Add(item);
                        }
                    }
                }

                ShapeSelectionForm shapeSelectionForm = new ShapeSelectionForm(shapeItems);
                // When Value already holds a name, it is passed to the second constructor along
                // with the list.
                if (!string.IsNullOrEmpty(Value))
                {
                    shapeSelectionForm = new ShapeSelectionForm(shapeItems, Value);
                }

                shapeSelectionForm.ShowDialog();

                // Value changes only when the dialog returns OK; any other result leaves Value and
                // its binding as they were.
                if (shapeSelectionForm.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    Value = shapeSelectionForm.SelectedShape;
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading or picking is shown in a Windows Forms message box,
                // and Value is left unchanged.
                System.Windows.Forms.MessageBox.Show($"$Error in opening the shape catalog. Message {ex}");
            }

        }
        #endregion
    }
}
