/*
 * Provides a labelled profile field whose value is picked through a profile selection dialog, with
 * a filter check box beside it. Setting Label stores a localized copy in LocalizedLabel, and
 * Attribute and AllowFilterCheckBox are pushed onto the FilterCheckBox element. When Value changes
 * while it has a binding, the binding path is written into a custom check box and that box is
 * ticked. The button handler first loads the profile catalogs on a BackgroundWorker behind a modal
 * loading form. It then opens the selection dialog over the loaded lists and writes an accepted
 * choice back to Value.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using Binding = System.Windows.Data.Binding;
using CheckBox = TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls.CustomCheckBox;


using Tekla.Structures.Dialog.UIControls;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseFramework.StaticHelpers;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    /// Interaction logic for ProfileControl.xaml
    /// </summary>
    public partial class ProfileControl : UserControl
    {
        /// <summary>
        /// Modal form shown while profiles load. It is assigned per click and never reset to null,
        /// so the completed handler checks it for null only to cover the case where no form was
        /// ever created.
        /// </summary>
        private LoadingForm _loadingForm;
        /// <summary>
        /// A single worker shared by every click on this control.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker();

        #region Label

        /// <summary>
        /// Two-way by default, so a binding without an explicit Mode writes back to its source;
        /// OnLabelSet keeps LocalizedLabel in step with it.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(
                nameof(Label), typeof(string), typeof(ProfileControl),
                new FrameworkPropertyMetadata(OnLabelSet) { BindsTwoWayByDefault = true });


        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }


        /// <summary>
        /// Reads control.Label rather than e.NewValue; when the callback runs, both hold the new
        /// text. The lookup only happens on a change, so LocalizedLabel stays at its default until
        /// Label is first set.
        /// </summary>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProfileControl control = d as ProfileControl;
            if (control != null)
            {
                 control.LocalizedLabel = BritemexLocalization.GetText(control.Label);
            }
        }

        /// <summary>
        /// Text actually displayed for the label. The setter is private, so it changes only through
        /// OnLabelSet.
        /// </summary>
        public static readonly DependencyProperty LocalizedLabelProperty =
            DependencyProperty.Register(
                nameof(LocalizedLabel), typeof(string), typeof(ProfileControl));


        public string LocalizedLabel
        {
            get => (string)GetValue(LocalizedLabelProperty);
            private set => SetValue(LocalizedLabelProperty, value);
        }

        #endregion

        #region Value
        /// <summary>
        /// Two-way by default, so a profile chosen in the dialog flows back to the bound source.
        /// Every change runs OnPropertySet.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                nameof(Value), typeof(string), typeof(ProfileControl),
                new FrameworkPropertyMetadata(OnPropertySet)
                { BindsTwoWayByDefault = true });


        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Acts only when Value is data-bound. In that case the check box returned by
        /// ChildControlHelper gets the binding's path as its Attribute and is ticked; for example,
        /// a binding with Path "Data.Profile" sets Attribute to "Data.Profile". An unbound Value,
        /// or a null result from the helper, changes nothing.
        /// </summary>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProfileControl control = d as ProfileControl;
            if (control != null)
            {
                Binding binding = BindingOperations.GetBinding(control, ValueProperty);
                if (binding != null)
                {
                    CheckBox checkBox = ChildControlHelper<ProfileControl>.GetBindingProperty(d, ValueProperty);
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
        /// Defaults to an empty string. The callback runs only when the value actually changes, so
        /// FilterCheckBox keeps its own Attribute until this property is set to something
        /// different.
        /// </summary>
        public static readonly DependencyProperty AttributeProperty =
            DependencyProperty.Register(
                nameof(Attribute), typeof(string), typeof(ProfileControl),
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
        /// Mirrors each new Attribute onto FilterCheckBox. The copy is one-way, so edits made on
        /// the check box are not copied back here.
        /// </summary>
        private static void OnMyTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ProfileControl control = dependencyObject as ProfileControl;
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
                nameof(AllowFilterCheckBox), typeof(bool), typeof(ProfileControl),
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
            ProfileControl control = d as ProfileControl;
            if (control != null)
                control.FilterCheckBox.Visibility = e.NewValue != null && (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        public ProfileControl()
        {
            InitializeComponent();
        }

        #region EventHandlers
        /// <summary>
        /// Selects all text in a focused TextBox so that typing replaces the whole value. Senders
        /// that are not a TextBox are ignored.
        /// </summary>
        private void OnFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                tb.SelectAll();
            }
        }
        private void OnProfileButtonClicked(object sender, RoutedEventArgs e)
        {
            // Handlers are added on every click and removed when the load completes, so each load
            // runs once and each completion closes the form once.
            DoWorkEventHandler doWork = delegate
            {
               // Runs on the worker thread and fills the StaticCatalogs lists that the dialog
               // below reads.
               StaticCatalogs.LoadProfiles();
            };
            // Declared as null first so the lambda can refer to itself when it unsubscribes.
            RunWorkerCompletedEventHandler completed = null;
            completed = delegate
            {
                _backgroundWorker.DoWork -= doWork;
                _backgroundWorker.RunWorkerCompleted -= completed;
                // RunWorkerCompleted is raised back on the UI thread that started the worker.
                // Closing the form here is what makes the ShowDialog call below return.
                if (_loadingForm == null)
                    return;
                _loadingForm.AllowClosing = true;
                _loadingForm.Close();
            };
            _backgroundWorker.DoWork += doWork;
            _backgroundWorker.RunWorkerCompleted += completed;
            // RunWorkerAsync throws if the worker is still busy with an earlier load.
            _backgroundWorker.RunWorkerAsync();
            // ShowDialog blocks this handler until the completed handler closes the form, so the
            // catalog lists are loaded before the dialog is built.
            if (_backgroundWorker.IsBusy)
            {
                _loadingForm = new LoadingForm();
                _loadingForm.ShowDialog();
            }


            // With no current Value, the dialog gets only the two lists. Otherwise it is rebuilt
            // with Value passed as a third argument.
            ProfileSelectionForm myDialog = new ProfileSelectionForm(StaticCatalogs.ProfileItemList, StaticCatalogs.ProfileParametricItemList);

            if (!string.IsNullOrEmpty(Value))
            {
                myDialog = new ProfileSelectionForm(StaticCatalogs.ProfileItemList, StaticCatalogs.ProfileParametricItemList, Value);
            }

            myDialog.ShowDialog();
            // Only OK writes back. Assigning Value runs OnPropertySet, which ticks the bound check
            // box.
            if (myDialog.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                Value = myDialog.SelectedProfile;
            }
        }
        #endregion

    }
}
