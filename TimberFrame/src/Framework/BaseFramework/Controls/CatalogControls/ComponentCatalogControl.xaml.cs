/*
 * Lets the user pick a Tekla component from StaticCatalogs.ComponentItems, plus one of its saved
 * attribute settings, exposed together as a CustomComponent Value. The change callbacks keep
 * ComponentName, Value and ValueSetting in step. A new ComponentName finds a component and builds
 * a new Value. A new Value loads its setting files into SettingComboBox and writes the chosen
 * setting and UI name back. A new ValueSetting is copied into Value.Setting. The catalog dialog
 * events set Value by component name or number.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TimberFrame.Framework.BaseFramework.Helpers.AttributeFiles;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseFramework.StaticHelpers;

namespace TimberFrame.Framework.BaseFramework.Controls.CatalogControls
{
    public partial class ComponentCatalogControl : UserControl
    {
        public ComponentCatalogControl()
        {
            this.InitializeComponent();
            // OnValueChanged and ComponentCatalog_SelectionDone search
            // StaticCatalogs.ComponentItems, so the components are loaded here at construction.
            StaticCatalogs.LoadComponents();
        }

        #region Label
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(ComponentCatalogControl), new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnLabelSet
            });
        public static readonly DependencyProperty LocalizedLabelProperty =
            DependencyProperty.Register("LocalizedLabel", typeof(string), typeof(ComponentCatalogControl));

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ComponentCatalogControl control)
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

        #region Value
        /// <summary>
        /// Accepts a component's UIName, Name or Number as text. Each change runs OnValueChanged,
        /// which builds Value from it.
        /// </summary>
        public static readonly DependencyProperty ComponentNameProperty =
                   DependencyProperty.Register("ComponentName", typeof(string), typeof(ComponentCatalogControl), new FrameworkPropertyMetadata()
                   {
                       BindsTwoWayByDefault = true,
                       PropertyChangedCallback = OnValueChanged
                   });

        public string ComponentName
        {
            get => (string)GetValue(ComponentNameProperty);
            set => SetValue(ComponentNameProperty, value);
        }
        #endregion

        #region LabelSetting
        public static readonly DependencyProperty LabelSettingProperty =
            DependencyProperty.Register("LabelSetting", typeof(string), typeof(ComponentCatalogControl));

        public string LabelSetting
        {
            get => (string)GetValue(LabelSettingProperty);
            set => SetValue(LabelSettingProperty, value);
        }
        #endregion

        #region Value
        public CustomComponent Value
        {
            get => (CustomComponent)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// The first catalog component whose UIName, Name or Number.ToString() equals ComponentName
        /// wins, so the text 1042 can match the component numbered 1042. Value is replaced only
        /// when the match's UIName differs from that of the current component. This keeps the
        /// ComponentName write-back in OnComponentItemChanged from building Value again. Text that
        /// matches nothing leaves Value as it was.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ComponentCatalogControl comboBox)
            {
                if (!string.IsNullOrEmpty(comboBox.ComponentName))
                {
                    var components = StaticCatalogs.ComponentItems;
                    var selectedcomponent = components.FirstOrDefault(s => s.UIName.Equals(comboBox.ComponentName) || s.Name.Equals(comboBox.ComponentName) || s.Number.ToString().Equals(comboBox.ComponentName));
                    if (selectedcomponent != null)
                    {
                        if (!selectedcomponent.UIName.Equals(comboBox.Value?.Component?.UIName))
                        {
                            // The new Value carries the current ValueSetting. Assigning it runs
                            // OnComponentItemChanged, which picks a default setting if that one is
                            // empty.
                            comboBox.Value = new CustomComponent() { Component = selectedcomponent, Setting = comboBox.ValueSetting };
                        }
                    }
                }
                else
                {
                    // A null or empty ComponentName gives a Value with no component. When the
                    // Value callback runs for it, it takes the no-component branch and clears
                    // SettingComboBox.
                    comboBox.Value = new CustomComponent() { Component = null, Setting = string.Empty };
                }
            }
        }

        /// <summary>
        /// Assigning Value runs OnComponentItemChanged, but changes made inside the existing
        /// CustomComponent, such as to Setting, do not.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(CustomComponent), typeof(ComponentCatalogControl), new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnComponentItemChanged
            });

        /// <summary>
        /// When Value is bound, first marks the filter check box with the binding path. Then syncs
        /// the setting list, ValueSetting and ComponentName from Value. A null Value skips the
        /// sync.
        /// </summary>
        private static void OnComponentItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ComponentCatalogControl control)
            {
                Binding expression = BindingOperations.GetBinding(control, ValueProperty);

                if (expression != null)
                {
                    var filterComboBox = ChildControlHelper<ComponentCatalogControl>.GetBindingProperty(d, ValueProperty);
                    if (filterComboBox != null)
                    {
                        filterComboBox.Attribute = expression.Path.Path;
                        filterComboBox.IsChecked = true;
                    }
                }

                if (control.Value != null)
                {
                    if (control.Value.Component != null)
                    {
                        string extension = control.Value.Component.AttributeFileExtension;

                        // The component's attribute file extension picks the reader. An extension
                        // containing "MainWindow" is read as a Britemex attribute file, any other
                        // as a Tekla attribute file.
                        List<string> files = extension.Contains("MainWindow") ?
                                            new BritemexAttributeFile(extension).GetFiles() :
                                            new TeklaAttributeFile(extension).GetFiles();
                        // With no files found, SettingComboBox keeps whatever list it had and no
                        // default setting is chosen.
                        if (files.Any())
                        {
                            control.SettingComboBox.ItemsSource = files;
                            // A default is picked only when Value carries no setting. If the list
                            // holds "standard" or "Standard", lowercase "standard" is used either
                            // way; otherwise the first file is used. For files Heavy and Light
                            // with no setting, ValueSetting becomes Heavy.
                            if (string.IsNullOrEmpty(control.Value.Setting))
                            {
                                if (files.Contains("standard") || files.Contains("Standard"))
                                {
                                    control.ValueSetting = "standard";
                                }
                                else
                                {
                                    control.ValueSetting = files[0];
                                }
                                // OnValueSettingChanged copies the pick into Value.Setting only
                                // when ValueSetting actually changed. This line covers the case
                                // where ValueSetting already held that text and no callback ran.
                                control.Value.Setting = control.ValueSetting;
                            }
                        }
                        // The null checks come before each Equals call below, so neither Setting
                        // nor ValueSetting is null when compared. ValueSetting then follows
                        // Value.Setting.
                        if (control.Value.Setting == null)
                        {
                            control.Value.Setting = string.Empty;
                        }
                        if (control.ValueSetting == null)
                        {
                            control.ValueSetting = control.Value.Setting;
                        }
                        if (!(control.ValueSetting.Equals(control.Value.Setting)))
                        {
                            control.ValueSetting = control.Value.Setting;
                        }
                        // Brings ComponentName to the component's UIName. That runs
                        // OnValueChanged, which leaves Value in place when its match has the same
                        // UIName, so the two callbacks do not keep replacing each other.
                        if (control.ComponentName == null)
                        {
                            control.ComponentName = control.Value.Component.UIName;
                        }
                        if (!(control.ComponentName.Equals(control.Value.Component.UIName)))
                        {
                            control.ComponentName = control.Value.Component.UIName;
                        }
                    }
                    else
                    {
                        // With no component there are no settings, so Setting is emptied on the
                        // existing Value and SettingComboBox gets an empty list.
                        control.Value.Setting = string.Empty;
                        control.SettingComboBox.ItemsSource = new List<string>();
                    }
                }
            }
        }

        public string ValueSetting
        {
            get => (string)GetValue(ValueSettingProperty);
            set => SetValue(ValueSettingProperty, value);
        }

        public static readonly DependencyProperty ValueSettingProperty =
        DependencyProperty.Register("ValueSetting", typeof(string), typeof(ComponentCatalogControl), new FrameworkPropertyMetadata()
        {
            BindsTwoWayByDefault = true,
            PropertyChangedCallback = OnValueSettingChanged
        });

        /// <summary>
        /// Writes into the current CustomComponent instead of assigning a new Value, so a setting
        /// change does not run OnComponentItemChanged. With Value null, the new setting is kept
        /// only in ValueSetting.
        /// </summary>
        private static void OnValueSettingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ComponentCatalogControl control && control.Value != null)
            {
                control.Value.Setting = control.ValueSetting;
            }
        }

        /// <summary>
        /// Passes the current component's Number to ComponentCatalog.SelectedNumber. With no
        /// component, SelectedNumber is left as it was.
        /// </summary>
        private void ComponentCatalog_SelectClicked(object sender, System.EventArgs e)
        {
            if (Value?.Component != null)
            {
                this.ComponentCatalog.SelectedNumber = Value.Component.Number;
            }
        }
        /// <summary>
        /// Reads the catalog's pick back into Value, by exact Name match on SelectedName when that
        /// is set and otherwise by SelectedNumber. Nothing changes when ComponentCatalog.Name is
        /// empty, the static list is empty or no item matches.
        /// </summary>
        private void ComponentCatalog_SelectionDone(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.ComponentCatalog.Name))
            {
                if (StaticCatalogs.ComponentItems.Any())
                {
                    if (!string.IsNullOrEmpty(ComponentCatalog.SelectedName))
                    {
                        var item = StaticCatalogs.ComponentItems.FirstOrDefault(s => s.Name.Equals(ComponentCatalog.SelectedName));
                        if (item != null)
                        {
                            // Setting is left null, so OnComponentItemChanged treats it as empty
                            // and chooses "standard" or the first file when setting files exist.
                            Value = new CustomComponent() { Component = item };
                            ComponentName = item.UIName;
                        }
                    }
                    else
                    {
                        var item = StaticCatalogs.ComponentItems.FirstOrDefault(s => s.Number == this.ComponentCatalog.SelectedNumber);
                        if (item != null)
                        {
                            // As with the name match, Setting is left for OnComponentItemChanged
                            // to fill from the component's setting files.
                            Value = new CustomComponent() { Component = item };
                            ComponentName = item.UIName;
                        }
                    }
                }
            }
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
        /// Defaults to true. Because the callback fires only on a change, setting false is what
        /// first collapses FilterCheckBox.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty =
            DependencyProperty.Register("AllowFilterCheckBox", typeof(bool), typeof(ComponentCatalogControl), new FrameworkPropertyMetadata()
            {
                DefaultValue = true,
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnAllowFilterCheckBoxChanged
            });

        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ComponentCatalogControl control)
            {
                control.FilterCheckBox.Visibility = (e.NewValue != null && (bool)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion

    }
}
