using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using TimberFrame.Framework.BaseFramework.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Model;
using Tekla.Structures.Model.Operations;
using System.Windows.Forms;
using System.Windows.Markup;
using TimberFrame.Framework.BaseFramework.Converters;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.Framework.BaseFramework.Controls.PanelControls
{
    /// <summary>
    /// Interaction logic for LoadPanelControl.xaml
    /// </summary>
    public partial class LoadPanelControl : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Read when the control loads to build the file suffix "&lt;PluginName&gt;.britemex.json",
        /// so setting it later has no effect on the listed files.
        /// </summary>
        public static readonly DependencyProperty PluginNameProperty =
            DependencyProperty.Register(nameof(PluginName), typeof(string), typeof(LoadPanelControl));

        /// <summary>
        /// When non-empty at load time, it is put between the plugin name and ".britemex.json",
        /// e.g. "Beam" and "Ends" give "Beam.Ends.britemex.json".
        /// </summary>
        public static readonly DependencyProperty SubSettingNameProperty =
            DependencyProperty.Register(nameof(SubSettingName), typeof(string), typeof(LoadPanelControl));
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(LoadPanelControl));

        /// <summary>
        /// The loaded JSON is converted to this type; when it is null, loading does nothing and
        /// SourceChanged never fires.
        /// </summary>
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register(nameof(Type), typeof(Type), typeof(LoadPanelControl),
                new FrameworkPropertyMetadata
                {
                    BindsTwoWayByDefault = true
                });

        /// <summary>
        /// Setting this rebuilds the file list; its value itself is never read by this control.
        /// </summary>
        public static readonly DependencyProperty ViewModelObjectProperty =
            DependencyProperty.Register(nameof(ViewModelObject), typeof(object), typeof(LoadPanelControl),
                new FrameworkPropertyMetadata(OnObjectSet));

        /// <summary>
        /// When false, picking an entry in the list only remembers it and the Load button has to be
        /// pressed.
        /// </summary>
        public static readonly DependencyProperty AutomaticLoadingProperty =
            DependencyProperty.Register(nameof(AutomaticLoading), typeof(bool), typeof(LoadPanelControl), new PropertyMetadata(false));

        private List<string> _attributeFileDirectories;
        private string _fileExtension;
        private string _selectedFileName;

        public event EventHandler SourceChanged;
        public event EventHandler PreviewSaveClicked;


        /// <summary>
        /// LoadPanelControl
        /// </summary>
        public LoadPanelControl()
        {
            // Errors during construction are shown in a message box rather than thrown, so the
            // host dialog still opens.
            try
            {
                InitializeComponent();
                Loaded += OnControlLoaded;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(
                    string.Format("Error in {0}. Message: {1}", nameof(LoadPanelControl), e));
            }

        }

        /// <summary>
        /// Plugin name
        /// </summary>
        public string PluginName
        {
            get => (string)GetValue(PluginNameProperty);
            set => SetValue(PluginNameProperty, value);
        }

        /// <summary>
        /// SubSetting name 
        /// </summary>
        public string SubSettingName
        {
            get => (string)GetValue(SubSettingNameProperty);
            set => SetValue(SubSettingNameProperty, value);
        }

        /// <summary>
        /// ViewModel set
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnObjectSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (d is LoadPanelControl control)
                {
                    control.InitializeFileList();
                }
            }
            catch (Exception ex)
            {
                // The event args object is passed to the logging extension as the logging context.
                e.LogError("Error in OnObjectSet", ex);
            }

        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }


        [TypeConverter(typeof(StringToTypeConverter))]
        public Type Type
        {
            get => (Type)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public object ViewModelObject
        {
            get => GetValue(ViewModelObjectProperty);
            set => SetValue(ViewModelObjectProperty, value);
        }

        /// <summary>
        /// Automatically load when a file is selected from the list
        /// </summary>
        public bool AutomaticLoading
        {
            get => (bool)GetValue(AutomaticLoadingProperty);
            set => SetValue(AutomaticLoadingProperty, value);
        }

        /// <summary>
        /// Onload add listener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnControlLoaded(object sender, RoutedEventArgs eventArgs)
        {
            try
            {

                // Loading still goes on with an empty name, so the suffix becomes just
                // ".britemex.json".
                if (string.IsNullOrEmpty(PluginName))
                {
                    this.LogError("Plugin name is empty. Set it in the property PluginName");
                }

                // The suffix has to be built before InitializeFileList, because the file list
                // lookup filters on it.
                _fileExtension = PluginName + ".britemex.json";
                if (!string.IsNullOrEmpty(SubSettingName))
                {
                    _fileExtension = PluginName + "." + SubSettingName + ".britemex.json";
                }

                InitializeFileList();
            }
            catch (Exception e)
            {
                this.LogError("Error in OnControlLoaded", e);
            }
        }

        /// <summary>
        /// Update file list and try to select standard if available
        /// </summary>
        private void InitializeFileList()
        {
            try
            {
                // The list is rebuilt from disk on every call, which drops any earlier selection.
                ComboBoxFileListUpdate();

                // try to select standard
                if (ComboBoxFileList.Items.Contains("standard") ||
                    ComboBoxFileList.Items.Contains("Standard"))
                {
                    // Either spelling found in the list sets the text to lower-case "standard".
                    ComboBoxFileList.Text = "standard";
                }

                // forcedly focus on control so fields show up
                this.Focus();
            }
            catch (Exception e)
            {
                this.LogError("Error in InitializeFileList", e);
            }
        }

        /// <summary>
        /// Update combobox file list
        /// </summary>
        private void ComboBoxFileListUpdate()
        {
            try
            {
                // The directories are stored because LoadValuesPath searches the same set later;
                // before the first call the field is null.
                _attributeFileDirectories = EnvironmentFiles.GetStandardPropertyFileDirectories();
                var list = EnvironmentFiles.GetMultiDirectoryFileList(_attributeFileDirectories, _fileExtension);
                // Sorted so the list shows names in ordinal string order whatever order the
                // directories return them in.
                list.Sort();

                ComboBoxFileList.ItemsSource = list.ToArray(); ;
            }
            catch (Exception e)
            {
                this.LogError("Error in ComboBoxFileListUpdate", e);
            }
        }

        /// <summary>
        /// Load clicked, picks up the filename and loads from file
        /// </summary>
        private void LoadClicked()
        {
            try
            {

                // picks up selected item in list and puts it in the 
                //textbox if the user selected it with mouse or arrowkeys
                if (ComboBoxFileList.SelectedValue != null)
                {
                    // SelectedValue wins over typed text, so a value picked from the list replaces
                    // whatever was typed.
                    ComboBoxFileList.Text = (string)ComboBoxFileList.SelectedValue;
                }

                if (string.IsNullOrEmpty(ComboBoxFileList.Text))
                    return;

                ComboBoxFileList.Focus();

                string fileName = ComboBoxFileList.Text.Trim();

                try
                {
                    // Text made only of whitespace gets past the empty check above and is stopped
                    // here after trimming.
                    if (fileName == string.Empty)
                        return;

                    UpdateViewModelFromStorage(fileName);
                }
                catch (Exception e)
                {
                    this.LogError("Error in LoadClicked", e);
                }
            } catch (Exception ex)
            {
                this.LogError("Error in LoadClicked", ex);
            }
        }

        /// <summary>
        /// Get path of file to load
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string LoadValuesPath(string fileName)
        {
            try
            {
                // The full name on disk is "<fileName>.<suffix>", e.g. "standard" with suffix
                // "Beam.britemex.json" gives "standard.Beam.britemex.json".
                var attributeFileName = fileName + "." + _fileExtension;
                var file = EnvironmentFiles.GetAttributeFile(_attributeFileDirectories, attributeFileName);
                // When no file matches, an empty path comes back and File.Exists then returns
                // false, so nothing is loaded.
                var path = file != null ? file.FullName : string.Empty;
                return path;
            }
            catch (Exception e)
            {
                this.LogError("Error in LoadValuesPath", e);
            }
            return string.Empty;
        }

        /// <summary>
        /// Update the viewmodel object and trigger SourceChanged event
        /// </summary>
        /// <param name="fileName"></param>
        private void UpdateViewModelFromStorage(string fileName)
        {
            try
            {
                if (Type != null)
                {
                    // Deserialize JSON to the configured type
                    string path = LoadValuesPath(fileName);
                    if (File.Exists(path))
                    {
                        using (StreamReader file = new StreamReader(path))
                        {

                            var json = file.ReadToEnd();

                            var jObject = JObject.Parse(json);
                            if (jObject != null)
                            {
                                // A new object is created and handed to the listeners; the
                                // existing view model is left unchanged here.
                                var newPanel = jObject.ToObject(Type);

                                if (newPanel != null)
                                {
                                    // The sender is the Type, not this control, and the args also
                                    // carry the Label so the listeners can tell which panel
                                    // loaded.
                                    SourceChanged?.Invoke(Type, new LoadPanelControlEventArgs() { Object = newPanel, Label = Label });

                                }
                                else
                                {
                                    this.LogInfo("DataContext is null. Data is probably not loaded correctly.");
                                }
                            }
                            else
                            {
                                this.LogInfo("jObject is null. Data is probably not loaded correctly.");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in UpdateViewModelFromStorage.", e);
            }
        }

        /// <summary>
        /// User selected a custom property file from list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDropDownClosed(object sender, EventArgs e)
        {
            // Wired to SelectionChanged, so this runs on every selection change and not just when
            // the drop-down closes.
            _selectedFileName = ComboBoxFileList.Text;

            if (AutomaticLoading)
            {
                LoadClicked();
            }
        }

        /// <summary>
        /// Only allow valid filename characters
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxFileList_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Handled ends up reflecting only the last character, so for multi-character input an
            // invalid character earlier in the text can still get through.
            foreach (char c in e.Text.ToCharArray())
            {
                char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
                e.Handled = invalidFileNameChars.Contains(c);
            }
        }

        /// <summary>
        /// Load button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // LoadClicked handles its own exceptions; anything still thrown here is dropped
                // without a trace.
                LoadClicked();
            } catch (Exception)
            {

            }
        }
    }
}
