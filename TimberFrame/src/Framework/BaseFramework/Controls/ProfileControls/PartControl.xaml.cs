/*
 * WPF control for editing a BaseBeamQ part: it holds localized captions for the part's fields, a
 * localized Label and the Value being edited. The profile and material buttons each open a catalog
 * picker and, on OK, write the choice straight into Value's Profile or Material. For profiles, the
 * catalog loads on a BackgroundWorker while a modal LoadingForm holds the UI thread; the worker's
 * completion handler closes that form, after which the picker opens. Binding Value also checks a
 * filter checkbox and hands it the binding path, as EnumValueControl does.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using TimberFrame.Framework.BaseFramework.StaticHelpers;
using Tekla.Structures.Dialog;
using Tekla.Structures.Dialog.UIControls;
using TimberFrame.Framework.BaseFramework.Controls.DialogControls;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseObjects.Parts;
using Britemex.Logger.BaseLogger.Extensions;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using BindingOperations = System.Windows.Data.BindingOperations;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;

namespace TimberFrame.Framework.BaseFramework.Controls.ProfileControls
{
    public partial class PartControl
    {
        /// <summary>
        /// Caption text for the part's fields; the constructor fills each one from a localization
        /// key, for example ProfileLabel from albl_profile.
        /// </summary>
        public static readonly DependencyProperty ProfileLabelProperty = DependencyProperty.Register
            ("ProfileLabel", typeof(string), typeof(PartControl), new PropertyMetadata(default(string)));
        public static readonly DependencyProperty MaterialLabelProperty = DependencyProperty.Register
            ("MaterialLabel", typeof(string), typeof(PartControl), new PropertyMetadata(default(string)));
        public static readonly DependencyProperty ClassLabelProperty = DependencyProperty.Register
            ("ClassLabel", typeof(string), typeof(PartControl), new PropertyMetadata(default(string)));
        /// <summary>
        /// Registered like the fields above, except that the field itself is private; the string
        /// property below stays public, and the constructor sets its value.
        /// </summary>
        private static readonly DependencyProperty AssemblyNumberingLabelProperty = DependencyProperty.Register
            ("AssemblyNumberingLabel", typeof(string), typeof(PartControl), new PropertyMetadata(default(string)));
        private static readonly DependencyProperty PartNumberingLabelProperty = DependencyProperty.Register
            ("PartNumberingLabel", typeof(string), typeof(PartControl), new PropertyMetadata(default(string)));
        private static readonly DependencyProperty DepthLabelProperty = DependencyProperty.Register
            ("DepthLabel", typeof(string), typeof(PartControl), new PropertyMetadata(default(string)));
        private static readonly DependencyProperty RotationLabelProperty = DependencyProperty.Register
            ("RotationLabel", typeof(string), typeof(PartControl), new PropertyMetadata(default(string)));
        private static readonly DependencyProperty PlaneLabelProperty = DependencyProperty.Register
            ("PlaneLabel", typeof(string), typeof(PartControl), new PropertyMetadata(default(string)));
        
        
        
        /// <summary>
        /// Finish and name captions, also set in the constructor.
        /// </summary>
        private static readonly DependencyProperty FinishLabelProperty = DependencyProperty.Register
            ("FinishLabel", typeof(string), typeof(PartControl), new PropertyMetadata(default(string)));
        private static readonly DependencyProperty NameLabelProperty = DependencyProperty.Register
            ("NameLabel", typeof(string), typeof(PartControl), new PropertyMetadata(default(string)));

        public string ProfileLabel
        {
            get => (string)GetValue(ProfileLabelProperty);
            set => SetValue(ProfileLabelProperty, value);
        }
        public string MaterialLabel
        {
            get => (string)GetValue(MaterialLabelProperty);
            set => SetValue(MaterialLabelProperty, value);
        }

        public string ClassLabel
        {
            get => (string)GetValue(ClassLabelProperty);
            set => SetValue(ClassLabelProperty, value);
        }

        public string AssemblyNumberingLabel
        {
            get => (string)GetValue(AssemblyNumberingLabelProperty);
            set => SetValue(AssemblyNumberingLabelProperty, value);
        }
        public string PartNumberingLabel
        {
            get => (string)GetValue(PartNumberingLabelProperty);
            set => SetValue(PartNumberingLabelProperty, value);
        }        
        public string DepthLabel
        {
            get => (string)GetValue(DepthLabelProperty);
            set => SetValue(DepthLabelProperty, value);
        }
        public string RotationLabel
        {
            get => (string)GetValue(RotationLabelProperty);
            set => SetValue(RotationLabelProperty, value);
        }
        
        public string PlaneLabel
        {
            get => (string)GetValue(PlaneLabelProperty);
            set => SetValue(PlaneLabelProperty, value);
        }        
        public string FinishLabel
        {
            get => (string)GetValue(FinishLabelProperty);
            set => SetValue(FinishLabelProperty, value);
        }
        public string NameLabel
        {
            get => (string)GetValue(NameLabelProperty);
            set => SetValue(NameLabelProperty, value);
        }

        /// <summary>
        /// One worker per control, kept for its whole lifetime; each profile click adds its
        /// handlers and removes them again when the load completes.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// Loading form of the most recent profile load, which the completion handler closes; it
        /// stays null until a load is still busy right after it starts.
        /// </summary>
        private LoadingForm _loadingForm;

        /// <summary>
        /// Labels are set one by one after InitializeComponent. If a lookup throws, the error is
        /// logged and the captions not yet reached stay null, while the control itself still gets
        /// constructed.
        /// </summary>
        public PartControl()
        {
            try
            {
                InitializeComponent();

                NameLabel = BritemexLocalization.GetText("albl_name");
                ProfileLabel = BritemexLocalization.GetText("albl_profile");
                MaterialLabel = BritemexLocalization.GetText("albl_material");
                FinishLabel = BritemexLocalization.GetText("albl_finish");
                ClassLabel = BritemexLocalization.GetText("albl_class");
                PartNumberingLabel = BritemexLocalization.GetText("albl_part_numbering");
                AssemblyNumberingLabel = BritemexLocalization.GetText("albl_assembly_numbering");
                DepthLabel = BritemexLocalization.GetText("albl_depth");
                RotationLabel = BritemexLocalization.GetText("albl_rotation");
                PlaneLabel = BritemexLocalization.GetText("albl_plane");
            }
            catch (Exception e)
            {
                this.LogError("Error in PartControl in PartControl", e);
            }
        }


        #region DependencyProperty Label
        /// <summary>
        /// Localization key for the control's own caption; each change recomputes LocalizedLabel.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register
        (
            "Label",
            typeof(string),
            typeof(PartControl),
            new FrameworkPropertyMetadata(OnLabelSet)
            {
                BindsTwoWayByDefault = true,
            }
        );

        /// <summary>
        /// Caption for Label, written only by OnLabelSet through the private setter.
        /// </summary>
        public static readonly DependencyProperty LocalizedLabelProperty = DependencyProperty.Register
        (
            "LocalizedLabel",
            typeof(string),
            typeof(PartControl)
        );

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as PartControl;
            if (control != null)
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

        #region DependencyProperty Property
        /// <summary>
        /// The part being edited. The buttons change its Profile and Material in place, so Value
        /// itself is not replaced and OnPropertySet does not run for those edits.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register
        (
            "Value",
            typeof(BaseBeamQ),
            typeof(PartControl),
            new FrameworkPropertyMetadata(OnPropertySet)
            {
                BindsTwoWayByDefault = true,
            }
        );

        public BaseBeamQ Value
        {
            get => (BaseBeamQ)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Only marks the filter checkbox: when Value is bound, the checkbox found for it receives
        /// the binding path and is checked. An unbound value changes nothing here.
        /// </summary>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as PartControl;
            if (control != null)
            {
                var binding = BindingOperations.GetBinding(control, ValueProperty);
                if (binding != null)
                {
                    var filterCheckbox = ChildControlHelper<PartControl>.GetBindingProperty(d, ValueProperty);
                    if (filterCheckbox != null)
                    {
                        filterCheckbox.Attribute = binding.Path.Path;
                        filterCheckbox.IsChecked = true;
                    }
                }
            }
        }
        #endregion

        #region Events
        //select all text when focus the textbox
        private void OnFocus(object sender, RoutedEventArgs e)
        {
            // Senders other than a TextBox are ignored.
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.SelectAll();
            }
        }
        /// <summary>
        /// Loads the profile catalog off the UI thread, then lets the user pick a profile for
        /// Value. RunWorkerAsync returns at once. If the worker is still busy, ShowDialog blocks
        /// here while pumping messages, so the completion handler, raised on the UI thread, can
        /// close the form and let this method resume. If the load finished before the IsBusy check,
        /// no form is shown. Any exception, including one from a null Value, is logged and leaves
        /// the profile unchanged.
        /// </summary>
        private void OnProfileButtonClicked(object sender, RoutedEventArgs e)
        {    
            try
            {
                // These handlers are added on every click and removed when the load completes,
                // so each load runs once and each completion closes the form once.
                DoWorkEventHandler doWork = (obj, ea) => StaticCatalogs.LoadProfiles();
                // Declared as null first so the lambda can refer to itself when unsubscribing.
                RunWorkerCompletedEventHandler completed = null;
                completed = (obj, ea) =>
                {
                    // Both handlers are removed first, so the shared worker carries no leftover
                    // handlers into the next click and each completion closes the form only once.
                    _backgroundWorker.DoWork -= doWork;
                    _backgroundWorker.RunWorkerCompleted -= completed;
                    // A null form means none has been shown yet, so there is nothing to close.
                    if (_loadingForm == null) return;
                    _loadingForm.AllowClosing = true;
                    _loadingForm.Close();
                };
                _backgroundWorker.DoWork += doWork;
                _backgroundWorker.RunWorkerCompleted += completed;
                // Started before any form is shown, so the load runs while the dialog waits.
                _backgroundWorker.RunWorkerAsync();

                if (_backgroundWorker.IsBusy)
                {
                    _loadingForm = new LoadingForm();
                    _loadingForm.ShowDialog();
                }

                // Built without a preselection; it is replaced below when Value already has a
                // profile, so the picker opens on the current one.
                var profileSelectionForm = new ProfileSelectionForm(StaticCatalogs.ProfileItemList,  StaticCatalogs.ProfileParametricItemList);

                if (!string.IsNullOrEmpty(Value.Profile))
                {
                    profileSelectionForm = new ProfileSelectionForm(StaticCatalogs.ProfileItemList, StaticCatalogs.ProfileParametricItemList, Value.Profile);
                }

                profileSelectionForm.ShowDialog();

                // Only OK writes back; cancelling or closing the picker keeps the current profile.
                if (profileSelectionForm.DialogResult == DialogResult.OK)
                {
                    Value.Profile = profileSelectionForm.SelectedProfile;
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in OnProfileButtonClicked in PartControl", exception);
            }
        }

        /// <summary>
        /// Same flow as the profile button, except that the material catalog loads synchronously on
        /// the UI thread with no loading form. The picker opens on Value's current material when it
        /// has one.
        /// </summary>
        private void OnMaterialButtonClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                StaticCatalogs.LoadMaterials();
                MaterialSelectionForm materialSelectionForm = new MaterialSelectionForm(StaticCatalogs.MaterialItemList);

                if (!string.IsNullOrEmpty(Value.Material))
                {
                        materialSelectionForm = new MaterialSelectionForm(StaticCatalogs.MaterialItemList, Value.Material );
                }
                
                // Only OK replaces Value.Material. Any exception, including one from a null Value,
                // is logged by the catch below.
                if (materialSelectionForm.ShowDialog() == DialogResult.OK)
                {
                    Value.Material = materialSelectionForm.SelectedMaterial;
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in OnMaterialButtonClicked in PartControl", exception);
            }
        } 
        #endregion
    }
}
