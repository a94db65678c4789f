/*
 * Provides a labelled text field with a filter check box and optional material, profile or
 * component pickers. Label becomes LocalizedLabel, Attribute and AllowFilterCheckBox are mirrored
 * onto FilterCheckBox, and a bound Value change writes its binding path into a custom check box
 * and ticks it. The three Allow...Selection flags exclude each other: turning one on turns the
 * other two off. Each picker receives the current Value when its select button is clicked and
 * writes a non-empty choice back to Value. Ctrl+J copies the filter check box's Attribute to the
 * clipboard, trimmed to start at "General" when that word is present.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Binding = System.Windows.Data.Binding;
using CheckBox = TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls.CustomCheckBox;

using Tekla.Structures.Dialog.UIControls;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseFramework.StaticHelpers;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    /// Interaction logic for TextBoxControl.xaml
    /// </summary>
    public partial class TextBoxControl : UserControl
    {
        #region Label

        /// <summary>
        /// Two-way by default. Each change is translated into LocalizedLabel by OnLabelSet.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(
                nameof(Label), typeof(string), typeof(TextBoxControl),
                new FrameworkPropertyMetadata(OnLabelSet) {BindsTwoWayByDefault = true});


        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }


        /// <summary>
        /// Reads control.Label, which already holds the new text here. LocalizedLabel stays at its
        /// default until Label is first set.
        /// </summary>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxControl control = d as TextBoxControl;
            if (control != null)
            {
                 control.LocalizedLabel = BritemexLocalization.GetText(control.Label);
            }
        }

        /// <summary>
        /// Holds the displayed label text. The setter is private, so only OnLabelSet writes it.
        /// </summary>
        public static readonly DependencyProperty LocalizedLabelProperty =
            DependencyProperty.Register(
                nameof(LocalizedLabel), typeof(string), typeof(TextBoxControl));


        public string LocalizedLabel
        {
            get => (string)GetValue(LocalizedLabelProperty);
            private set => SetValue(LocalizedLabelProperty, value);
        }

        #endregion

        #region Value

        /// <summary>
        /// Two-way by default, so text typed or picked from a catalog flows back to the bound
        /// source. Every change runs OnPropertySet.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                nameof(Value), typeof(string), typeof(TextBoxControl),
                new FrameworkPropertyMetadata(OnPropertySet)
                { BindsTwoWayByDefault = true });


        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Acts only when Value is data-bound. The check box returned by ChildControlHelper gets
        /// the binding path as its Attribute and is ticked; for example, a Path of "Data.Name"
        /// becomes Attribute "Data.Name". An unbound Value, or a null helper result, changes
        /// nothing.
        /// </summary>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxControl control = d as TextBoxControl;
            if (control != null)
            {
                Binding binding = BindingOperations.GetBinding(control, ValueProperty);
                if (binding != null)
                {
                    CheckBox checkBox = ChildControlHelper<TextBoxControl>.GetBindingProperty(d, ValueProperty);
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
        /// Defaults to an empty string. The callback runs only on a real change, so FilterCheckBox
        /// keeps its own Attribute until a different value is set.
        /// </summary>
        public static readonly DependencyProperty AttributeProperty =
            DependencyProperty.Register(
                nameof(Attribute), typeof(string), typeof(TextBoxControl),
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
        /// Mirrors each new Attribute onto FilterCheckBox. The copy is one-way only.
        /// </summary>
        private static void OnMyTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            TextBoxControl control = dependencyObject as TextBoxControl;
            control.FilterCheckBox.Attribute = e.NewValue as string;
        }
        #endregion

        #region AllowMaterialSelection
        // Using a DependencyProperty as the backing store for AllowMaterialSelection.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AllowMaterialSelectionProperty =
            DependencyProperty.Register(
                nameof(AllowMaterialSelection), typeof(bool), typeof(TextBoxControl),
                new FrameworkPropertyMetadata(false, OnAllowMaterialSelectionChanged));

        public bool AllowMaterialSelection
        {
            get => (bool)GetValue(AllowMaterialSelectionProperty);
            set => SetValue(AllowMaterialSelectionProperty, value);
        }

        /// <summary>
        /// Turning this flag on turns the profile and component flags off. Those assignments run
        /// their own callbacks with false, which do nothing, so the three callbacks never loop. For
        /// example, with Profile true, setting Material true leaves Profile false and Component
        /// false. Setting this flag to false leaves the other two flags unchanged.
        /// </summary>
        private static void OnAllowMaterialSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxControl control = d as TextBoxControl;
            if (control != null)
            {
                if ((bool)e.NewValue)
                {
                    control.AllowProfileSelection = false;
                    control.AllowComponentSelection = false;
                }
            }
        }

        /// <summary>
        /// Passes the current Value to the material catalog before the user picks.
        /// </summary>
        private void MaterialCatalog_SelectClicked(object sender, System.EventArgs e)
        {
            MaterialCatalog.SelectedMaterial = Value;
        }

        /// <summary>
        /// Empty selections are ignored, so Value keeps its old text when nothing is chosen.
        /// </summary>
        private void MaterialCatalog_SelectionDone(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(MaterialCatalog.SelectedMaterial))
            {
                Value = MaterialCatalog.SelectedMaterial;
            }
        }
        #endregion

        #region AllowProfileSelection
        // Using a DependencyProperty as the backing store for AllowProfileSelection.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AllowProfileSelectionProperty =
            DependencyProperty.Register(
                nameof(AllowProfileSelection), typeof(bool), typeof(TextBoxControl),
                new FrameworkPropertyMetadata(false, OnAllowProfileSelectionChanged));

        public bool AllowProfileSelection
        {
            get => (bool)GetValue(AllowProfileSelectionProperty);
            set => SetValue(AllowProfileSelectionProperty, value);
        }

        /// <summary>
        /// Applies the same exclusion rule from the profile side: true clears the material and
        /// component flags, while false changes nothing.
        /// </summary>
        private static void OnAllowProfileSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxControl control = d as TextBoxControl;
            if (control != null)
            {
                if ((bool)e.NewValue)
                {
                    control.AllowMaterialSelection = false;
                    control.AllowComponentSelection = false;
                }
            }
        }

        /// <summary>
        /// Passes the current Value to the profile catalog before the user picks.
        /// </summary>
        private void ProfileCatalog_SelectClicked(object sender, System.EventArgs e)
        {
            ProfileCatalog.SelectedProfile = Value;
        }

        /// <summary>
        /// Writes back only a non-empty profile. An empty result leaves Value as it was.
        /// </summary>
        private void ProfileCatalog_SelectionDone(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(ProfileCatalog.SelectedProfile))
            {
                Value = ProfileCatalog.SelectedProfile;
            }
        }
        #endregion

        #region AllowComponentSelection
        // Using a DependencyProperty as the backing store for AllowComponentSelection.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AllowComponentSelectionProperty =
            DependencyProperty.Register(
                nameof(AllowComponentSelection), typeof(bool), typeof(TextBoxControl),
                new FrameworkPropertyMetadata(false, OnAllowComponentSelectionChanged));

        public bool AllowComponentSelection
        {
            get => (bool)GetValue(AllowComponentSelectionProperty);
            set => SetValue(AllowComponentSelectionProperty, value);
        }

        /// <summary>
        /// Applies the same exclusion rule from the component side: true clears the material and
        /// profile flags, while false changes nothing.
        /// </summary>
        private static void OnAllowComponentSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxControl control = d as TextBoxControl;
            if (control != null)
            {
                if ((bool)e.NewValue)
                {
                    control.AllowMaterialSelection = false;
                    control.AllowProfileSelection = false;
                }
            }
        }

        /// <summary>
        /// Passes the current Value to the component catalog as its selected name.
        /// </summary>
        private void Component_SelectClicked(object sender, System.EventArgs e)
        {
            ComponentCatalog.SelectedName = Value;
        }

        /// <summary>
        /// Writes back only a non-empty name. An empty result leaves Value as it was.
        /// </summary>
        private void Component_SelectionDone(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(ComponentCatalog.SelectedName))
            {
                Value = ComponentCatalog.SelectedName;
            }
        }
        #endregion

        #region AllowLockCheckBox
        /// <summary>
        /// Defaults to true. Because the default never triggers the callback, FilterCheckBox keeps
        /// its initial visibility until this property changes.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty =
            DependencyProperty.Register(
                nameof(AllowFilterCheckBox), typeof(bool), typeof(TextBoxControl),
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
            TextBoxControl control = d as TextBoxControl;
            if (control != null) control.FilterCheckBox.Visibility = e.NewValue != null && (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        public TextBoxControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Selects all text on focus so that typing replaces it. Any exception is logged rather
        /// than thrown out of the event handler.
        /// </summary>
        private void OnFocus(object sender, RoutedEventArgs e)
        {

            try
            {
                TextBox tb = sender as TextBox;
                if (tb != null)
                {
                    tb.SelectAll();
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in OnFocus in TextBoxControl", exception);
            }
        }

        private void UserControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Modifiers must equal Control exactly, so Ctrl+Shift+J does not match.
                if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control && e.Key == System.Windows.Input.Key.J)
                {
                    // The key is marked handled before the copy, so it is consumed even if the
                    // copy then fails.
                    e.Handled = true;
                    object filterCheckBoxObj = FindName("FilterCheckBox");
                    CheckBox filterCheckBox = filterCheckBoxObj as CheckBox;
                    if (filterCheckBox != null)
                    {
                        string attribute = filterCheckBox.Attribute;
                        // Uses an ordinal, case-sensitive search. For example,
                        // "Data.General.Width" copies "General.Width", while "Data.Width" is
                        // copied whole. A null Attribute throws here, and the catch below logs it.
                        int index = attribute.IndexOf("General", StringComparison.Ordinal);
                        if (index != -1)
                        {
                            string textToCopy = attribute.Substring(index);
                            System.Windows.Clipboard.SetText(textToCopy);
                        }
                        else
                        {
                            System.Windows.Clipboard.SetText(attribute);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in UserControl_PreviewKeyDown in TextBoxControl", exception);
            }
        }
    }
}
