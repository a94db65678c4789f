/*
 * Backs a shape-selection field whose picker button opens the shape catalog. Each change of Label
 * refreshes LocalizedLabel. AllowFilterCheckBox and Attribute are passed to a filter check box
 * through property-changed callbacks. When Value changes under a binding, the binding path is
 * written into a related control's Attribute and that control is checked. The button loads the
 * catalog on a background worker behind a modal loading form, narrows it to PossibleItems if any
 * are given, and writes the user's pick into Value, which flows back out through the two-way
 * binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using TimberFrame.Framework.BaseFramework.StaticHelpers;
using Tekla.Structures.Dialog.UIControls;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    public partial class ItemControl
    {
        #region Dependency properties

        /// <summary>
        /// Two-way by default, so a binding on Label needs no explicit Mode; each change runs
        /// OnLabelSet.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            nameof(Label),
            typeof(string),
            typeof(ItemControl), new FrameworkPropertyMetadata
            {
                PropertyChangedCallback = OnLabelSet, BindsTwoWayByDefault = true
            });
        
        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Looks up the localized text for the new Label and stores it in LocalizedLabel, whose
        /// private setter leaves this as its only way to change. WPF does not call this for the
        /// default value, so LocalizedLabel stays null until Label is first set.
        /// </summary>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ItemControl? mainWindow = d as ItemControl;
            
            if (mainWindow is not null)
            {
                mainWindow.LocalizedLabel = TimberFrame.Framework.BaseFramework.Localization.BritemexLocalization.GetText(mainWindow.Label);
            }
        }
        
        public static readonly DependencyProperty LocalizedLabelProperty = DependencyProperty.Register(
            nameof(LocalizedLabel),
            typeof(string),
            typeof(ItemControl));
        
        public string LocalizedLabel
        {
            get => (string)GetValue(LocalizedLabelProperty);
            private set => SetValue(LocalizedLabelProperty, value);
        }

        /// <summary>
        /// Optional list of shape names offered by the picker; null or empty means the whole
        /// catalog is offered.
        /// </summary>
        public static readonly DependencyProperty PossibleItemsProperty = DependencyProperty.Register(
            nameof(PossibleItems),
            typeof(List<string>),
            typeof(ItemControl), new PropertyMetadata(null));

        public List<string>? PossibleItems
        {
            get => (List<string>?)GetValue(PossibleItemsProperty);
            set => SetValue(PossibleItemsProperty, value);
        }
        
        /// <summary>
        /// Two-way by default, so a shape chosen in the picker is pushed back to the bound source.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value),
            typeof(string),
            typeof(ItemControl), new FrameworkPropertyMetadata
            {
                PropertyChangedCallback = OnPropertySet, BindsTwoWayByDefault = true
            });
        
        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        
        /// <summary>
        /// Runs on every change of Value, not only the first. If Value is bound, the binding's path
        /// is copied into the Attribute of the control the helper returns, and that control is
        /// checked. For example, a binding with Path "Profile" sets Attribute to "Profile". An
        /// unbound Value changes nothing here.
        /// </summary>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ItemControl? control = d as ItemControl;

            if (control is not null)
            {
                var mainBinding = BindingOperations.GetBinding(control, ValueProperty);

                if (mainBinding is not null)
                {
                    var customControl = ChildControlHelper<ItemControl>.GetBindingProperty(d, ValueProperty);
                    if (customControl is not null)
                    {
                        customControl.Attribute = mainBinding.Path.Path;
                        customControl.IsChecked = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Defaults to true. WPF does not raise the callback for a default value, so the check box
        /// keeps its XAML visibility until this property actually changes.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty = DependencyProperty.Register(
            nameof(AllowFilterCheckBox),
            typeof(bool),
            typeof(ItemControl),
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
            if (d is ItemControl control)
            {
                // Collapsed rather than Hidden, so a disabled check box also gives up its layout
                // space.
                control.FilterCheckBox.Visibility = e.NewValue != null && (bool)e.NewValue
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }
        
        
        /// <summary>
        /// Defaults to an empty string; OnMyTextChanged forwards each later value to the filter
        /// check box.
        /// </summary>
        public static readonly DependencyProperty AttributeProperty = DependencyProperty.Register(
            nameof(Attribute),
            typeof(string),
            typeof(ItemControl), new FrameworkPropertyMetadata(
                "",
                new PropertyChangedCallback(OnMyTextChanged)));
        
        public string Attribute
        {
            get => (string)GetValue(AttributeProperty);
            set => SetValue(AttributeProperty, value);
        }
        
        private static void OnMyTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is ItemControl control)
            {
                control.FilterCheckBox.Attribute = e.NewValue as string;
            }
        }
        #endregion
        
        #region Fields
        
        /// <summary>
        /// One worker is reused for every click; each run attaches its own handlers and removes
        /// them on completion.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new();
        /// <summary>
        /// Kept in a field so the completion handler, which runs later, can reach and close the
        /// modal form.
        /// </summary>
        private LoadingForm? _loadingForm;

        #endregion
        #region Ctor

        public ItemControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods

        #region eventMethods

        /// <summary>
        /// On focus, a TextBox has all its text selected, so typing replaces the current value;
        /// other senders are ignored.
        /// </summary>
        private void OnFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Select the content of the TextBox
                textBox.SelectAll();
            }
        }
        #endregion
        #endregion
        
        #region Controls

        /// <summary>
        /// Loads the shape catalog off the UI thread, then shows the picker over the allowed shapes
        /// and writes the chosen name into Value. Any exception, including one thrown by either
        /// form, is shown in a message box instead of leaving the handler.
        /// </summary>
        private void OnShapeButtonClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Create and configure the worker; the handlers are removed when the load
                // completes, so a later click does not run them again.
                DoWorkEventHandler doWork = (_, _) =>
                {
                    StaticCatalogs.LoadShapes();
                };

                // Declared as null first so the lambda can refer to itself when it unsubscribes.
                RunWorkerCompletedEventHandler completed = null;
                completed = (_, _) =>
                {
                    _backgroundWorker.DoWork -= doWork;
                    _backgroundWorker.RunWorkerCompleted -= completed;
                    // No loading form exists if none was created for this run, so there is nothing
                    // to close.
                    if (_loadingForm is null)
                    {
                        return;
                    }
                    _loadingForm.AllowClosing = true; // Ensure the form is allowed to close
                    _loadingForm.Close();
                };
                _backgroundWorker.DoWork += doWork;
                _backgroundWorker.RunWorkerCompleted += completed;

                // Start the work
                _backgroundWorker.RunWorkerAsync();

                // IsBusy stays true until RunWorkerCompleted has been raised. That event is posted
                // back to the UI thread, so it runs while ShowDialog pumps messages and closes the
                // form; the shape list below is read only after loading has finished.
                if (_backgroundWorker.IsBusy)
                {
                    _loadingForm = new LoadingForm();
                    _loadingForm.ShowDialog();
                }

                // The whole catalog is copied by default and replaced below when PossibleItems has
                // entries.
                var availableShapes = new List<Tekla.Structures.Catalogs.ShapeItem>(StaticCatalogs.ShapeItemsList);
                if (PossibleItems is not null && PossibleItems.Any())
                {
                    // Names are matched with case-sensitive string equality and kept in
                    // PossibleItems order, and names not in the catalog are dropped. For example,
                    // PossibleItems ["A", "B"] with only "A" in the catalog yields one shape; if
                    // none match, the list is empty rather than the full catalog.
                    availableShapes = new List<Tekla.Structures.Catalogs.ShapeItem>();
                    
                    foreach (var possibleItem in PossibleItems)
                    {
                        var item = StaticCatalogs.ShapeItemsList.FirstOrDefault(s => s.Name.Equals(possibleItem));

                        if (item is not null)
                        {
                            availableShapes.Add(item);
                        }
                    }
                }

                ShapeSelectionForm shapeForm = new ShapeSelectionForm(availableShapes);

                // A non-empty Value is handed to the picker so it can start from the current
                // shape.
                if (!string.IsNullOrEmpty(Value))
                {
                    shapeForm = new ShapeSelectionForm(availableShapes, Value);
                }

                shapeForm.ShowDialog();

                // Only an OK result updates Value, and cancelling leaves it unchanged; the new
                // value also re-runs OnPropertySet.
                if (shapeForm.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    Value = shapeForm.SelectedShape;
                }
            }
            catch (Exception exception)
            {
                System.Windows.Forms.MessageBox.Show($"$Error in opening the shape catalog. Message {exception}");
            }
        }
        #endregion
    }
}
