using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using TimberFrame.Framework.BaseFramework.Controls.CatalogControls;
using Tekla.Structures.Dialog.UIControls;
using System;

namespace TimberFrame.Framework.BaseFramework.Controls.CatalogControls
{
    /// <summary>
    /// Bolt selection with standard and size.
    /// </summary>
    public class CustomBolt
    {
        public string Standard { get; set; }
        public double Size { get; set; }
    }

    /// <summary>
    /// Component with its attribute setting.
    /// </summary>
    public class CustomComponent
    {
        public Tekla.Structures.Catalogs.ComponentItem Component { get; set; }
        public string Setting { get; set; }
    }

    /// <summary>
    /// User control with a combobox listing attribute files of a component.
    /// </summary>
    public partial class ComponentComboBoxControl : UserControl
    {
        /// <summary>
        /// Items stay empty until ComponentFileExtension is set, because the list is filled from
        /// its change callback.
        /// </summary>
        public ComponentComboBoxControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dependency property for the component file extension.
        /// </summary>
        public static readonly DependencyProperty ComponentFileExtensionProperty =
            DependencyProperty.Register(
                "ComponentFileExtension",
                typeof(string),
                typeof(ComponentComboBoxControl),
                new FrameworkPropertyMetadata{ PropertyChangedCallback = OnComponentNameChanged});


        /// <summary>
        /// Gets or sets the component file extension.
        /// </summary>
        public string ComponentFileExtension
        {
            get
            {
                return (string)GetValue(ComponentFileExtensionProperty);
            }

            set
            {
                SetValue(ComponentFileExtensionProperty, value);
            }
        }

        /// <summary>
        /// Static function called when the component file extension has been changed.
        /// </summary>
        /// <param name="dependencyObject">Reference to the control</param>
        /// <param name="e">Reference to dependency property changed event</param>
        private static void OnComponentNameChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Fires only when the extension changes; setting the same extension again does not
            // reload the list.
            var myUc = dependencyObject as ComponentComboBoxControl;

            if (myUc != null)
            {
                // A null extension throws here, so clearing ComponentComboBoxFileExtension is not
                // supported.
                var extension = e.NewValue.ToString();
                // The list is read once per extension change; files saved afterwards appear only
                // after the extension is set again.
                myUc.ComponentComboBox.ItemsSource = GetAttributeFiles(extension);
            }
        }

        /// <summary>
        /// Label to be used in custom componentcombobox textbox
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
                "Label", typeof(string), typeof(ComponentComboBoxControl),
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
            ComponentComboBoxControl comp = d as ComponentComboBoxControl;

            if (comp != null)
            {
                // The label is localized once, when Label is set; changing the language later does
                // not refresh LocalizedLabel.
                comp.LocalizedLabel = Localization.BritemexLocalization.GetText(comp.Label);
            }
        }

        /// <summary>
        /// Dependency property for localized labels
        /// </summary>
        public static readonly DependencyProperty LocalizedLabelProperty = DependencyProperty.Register(
                "LocalizedLabel", typeof(string), typeof(ComponentComboBoxControl));

        /// <summary>
        /// Gets or sets the LocalizedLabel.
        /// </summary>
        public string LocalizedLabel
        {
            get
            {
                return (string)GetValue(LocalizedLabelProperty);
            }

            // Only OnLabelSet writes this, so LocalizedLabel always follows Label through the
            // localization lookup.
            private set
            {
                SetValue(LocalizedLabelProperty, value);
            }
        }

        /// <summary>
        /// Value to be used in the combobox
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
                "Value", typeof(string), typeof(ComponentComboBoxControl),
                new FrameworkPropertyMetadata { BindsTwoWayByDefault = true});

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        public string Value
        {
            get
            {
                return (string)GetValue(ValueProperty);
            }

            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Selected index source
        /// </summary>
        public static readonly DependencyProperty SelectedIndexSourceProperty = DependencyProperty.Register(
                "SelectedIndexSource", typeof(int), typeof(ComponentComboBoxControl),
                new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        /// <summary>
        /// Gets or sets the SelectedIndexSource.
        /// </summary>
        public int SelectedIndexSource
        {
            get
            {
                return (int)GetValue(SelectedIndexSourceProperty);
            }

            set
            {
                SetValue(SelectedIndexSourceProperty, value);
            }
        }

        /// <summary>
        /// Attribute to be used in FilterCheckBox
        /// </summary>
        public static readonly DependencyProperty AttributeProperty = DependencyProperty.Register(
                "Attribute", typeof(string), typeof(ComponentComboBoxControl),
                new FrameworkPropertyMetadata("", OnMyTextChanged));

        /// <summary>
        /// Gets or sets the Attribute.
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

        private static void OnMyTextChanged(
            DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ComponentComboBoxControl myUc = dependencyObject as ComponentComboBoxControl;

            if (myUc != null)
            {
                // A null or non-string value clears the attribute name of the filter check box.
                myUc.FilterCheckBox.AttributeName = e.NewValue as string;
            }
        }

        public static readonly DependencyProperty AllowFilterCheckBoxProperty = DependencyProperty.Register(
                "AllowFilterCheckBox",
                typeof(bool),
                typeof(ComponentComboBoxControl),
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
            ComponentComboBoxControl comp = d as ComponentComboBoxControl;

            if (comp != null)
            {
                // Defaults to true, so the check box is visible unless a caller sets this to
                // false.
                comp.FilterCheckBox.Visibility = e.NewValue != null && (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Collects attribute files with the given extension from the standard property file directories
        /// </summary>
        /// <returns>Collection of attribute file names</returns>
        private static IEnumerable<string> GetAttributeFiles(string componentExtension)
        {
            try
            {
                var files = new List<string>();

                // Searches every standard property file directory for files ending with the given
                // extension.
                var directories = EnvironmentFiles.GetMultiDirectoryFileList(EnvironmentFiles.GetStandardPropertyFileDirectories(), componentExtension);
                // No matching directories gives an empty list rather than null, so the combo box
                // shows no items.
                if (directories == null)
                {
                    return files;
                }
                // Sorted so the combo box lists files in a stable alphabetical order whatever the
                // directory order.
                directories.Sort();

                foreach (string file in directories)
                {
                    files.Add(file);
                }

                return files;
            }
            catch (Exception)
            {
                // Any failure while reading files yields null, which leaves the combo box with no
                // items.
                return null;
            }
        }
    }
}
