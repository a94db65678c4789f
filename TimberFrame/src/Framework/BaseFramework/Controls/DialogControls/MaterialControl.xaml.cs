using System.Windows;
using System.Windows.Controls;

using Tekla.Structures.Dialog.UIControls;

using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseFramework.StaticHelpers;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    /// Interaction logic for MaterialControl.xaml
    /// </summary>
    public partial class MaterialControl : UserControl
    {
        #region Property definitions

        /// <summary>
        /// Dependancy property for the Label property
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(MaterialControl),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnLabelSet)) { BindsTwoWayByDefault = true }
        );

        /// <summary>
        /// Dependancy property for the LocalizedLabel property
        /// </summary>
        public static readonly DependencyProperty LocalizedLabelProperty =
            DependencyProperty.Register("LocalizedLabel", typeof(string), typeof(MaterialControl)
        );

        /// <summary>
        /// Dependancy property for the Value property
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(MaterialControl),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnPropertySet)) { BindsTwoWayByDefault = true }
        );

        /// <summary>
        /// Dependancy property for the Attribute property
        /// </summary>
        public static readonly DependencyProperty AttributeProperty =
            DependencyProperty.Register("Attribute", typeof(string), typeof(MaterialControl),
            new FrameworkPropertyMetadata("", new PropertyChangedCallback(OnMyTextChanged))
        );

        /// <summary>
        /// Dependancy property for the AllowFilter property
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty =
            DependencyProperty.Register("AllowFilterCheckBox", typeof(bool), typeof(MaterialControl),
            new FrameworkPropertyMetadata
            {
                DefaultValue = true,
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = new PropertyChangedCallback(OnAllowFilterCheckBoxChanged),
            }
        );

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor method
        /// </summary>
        public MaterialControl()
        {
            // InitializeComponent creates FilterCheckBox and wires the OnFocus and
            // OnMaterialButtonClicked handlers declared in the XAML.
            InitializeComponent();
        }

        #endregion

        #region Accesors

        /// <summary>
        /// Label property
        /// </summary>
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
        /// <summary>
        /// Label property static Set event
        /// </summary>
        /// <param name="d">d</param>
        /// <param name="e">e</param>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Label is localized on every change. LocalizedLabel, not Label, is what the XAML
            // displays.
            MaterialControl control = d as MaterialControl;
            if (control != null)
                control.LocalizedLabel = BritemexLocalization.GetText(control.Label);
        }

        /// <summary>
        /// LocalizedLabel property
        /// </summary>
        public string LocalizedLabel
        {
            get { return (string)GetValue(LocalizedLabelProperty); }
            // The setter is private, so only OnLabelSet writes the shown label.
            private set { SetValue(LocalizedLabelProperty, value); }
        }

        /// <summary>
        /// Value property
        /// </summary>
        public string Value
        {
            // Value holds the material name as a string. Its default is null, and null counts as
            // empty when the picker opens.
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// Value property static Set event
        /// </summary>
        /// <param name="d">d</param>
        /// <param name="e">e</param>
        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MaterialControl control = d as MaterialControl;
            if (control != null)
            {
                // Only a bound Value ticks the filter check box. Values set in code with no
                // binding leave it as it is.
                System.Windows.Data.Binding binding = System.Windows.Data.BindingOperations.GetBinding(control, ValueProperty);
                if (binding != null)
                {
                    // The check box found for this binding takes the binding path as its attribute
                    // and is ticked. For example, {Binding Material} gives the attribute
                    // "Material".
                    CustomCheckBox CheckBox = ChildControlHelper<MaterialControl>.GetBindingProperty(d, ValueProperty);
                    if (CheckBox != null)
                    {
                        CheckBox.Attribute = binding.Path.Path;
                        CheckBox.IsChecked = true;
                    }
                }
            }
        }
        /// <summary>
        /// Attribute property
        /// </summary>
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
        /// Attribute property static Text Changed event
        /// </summary>
        /// <param name="dependencyObject">Dependency Object</param>
        /// <param name="e">Dependency Property Changed Event Arguments</param>
        private static void OnMyTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // The null check means a callback on a different owner type does nothing.
            var myControl = dependencyObject as MaterialControl;
            if (myControl != null)
            {
                // Attribute changes are copied to this control's filter check box. The default
                // value does not trigger this copy.
                myControl.FilterCheckBox.Attribute = e.NewValue as string;
            }
        }

        /// <summary>
        /// AllowFilterCheckBox property
        /// </summary>
        public bool AllowFilterCheckBox
        {
            get { return (bool)GetValue(AllowFilterCheckBoxProperty); }
            set { SetValue(AllowFilterCheckBoxProperty, value); }
        }
        /// <summary>
        /// AllowFilterCheckBox static Set event
        /// </summary>
        /// <param name="d">d</param>
        /// <param name="e">e</param>
        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null or false value collapses the check box and frees its Auto column. True shows
            // it.
            MaterialControl control = d as MaterialControl;
            if (control != null)
            {
                control.FilterCheckBox.Visibility = (e.NewValue != null && (bool)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion

        #region Event Handling
        /// <summary>
        /// Text box GotFocus event, selects the whole text
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OnFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all the text on focus means typing a new material replaces the old name
            // instead of adding to it.
            TextBox txtBox = sender as TextBox;
            if (txtBox != null)
            {
                txtBox.SelectAll();
            }
        }

        /// <summary>
        /// Select material button Click event 
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OnMaterialButtonClicked(object sender, RoutedEventArgs e)
        {
            // The catalog is loaded on every click, so the list passed to the form comes from a
            // fresh load.
            StaticCatalogs.LoadMaterials();
            var materialItemSelector = new MaterialSelectionForm(StaticCatalogs.MaterialItemList);
            // When a material is already entered, the form is rebuilt with that name so it opens
            // at the current material. A null or empty Value keeps the form with no preselection.
            if (!string.IsNullOrEmpty(this.Value))
            {
                materialItemSelector = new MaterialSelectionForm(StaticCatalogs.MaterialItemList, this.Value);
            }

            // Value changes only when the dialog returns OK. Cancel or closing the form keeps the
            // current material.
            if (materialItemSelector.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Setting Value runs OnPropertySet. When Value is bound, this ticks the filter
                // check box, just as typing a value would.
                this.Value = materialItemSelector.SelectedMaterial;
            }
        }
        #endregion
    }
}
