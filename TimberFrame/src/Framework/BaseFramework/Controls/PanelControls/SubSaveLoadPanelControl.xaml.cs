/*
 * Lets the user pick, save and load named JSON settings files for one plugin sub-setting. On
 * Loaded it builds a file extension from PluginName and SubSettingName, fills the combo box with
 * matching files from the standard property directories and preselects "standard". Each new
 * ViewModelObject rebuilds that list. Save serializes ViewModelObject as indented JSON into the
 * open model's attributes folder and refreshes the list only for new names. Load reads the chosen
 * file, converts it to Type and hands the result out through SourceChanged, while a preview
 * mouse-down does the same through PreviewLoadClicked. Most failures are logged and swallowed;
 * save failures also show a message box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TimberFrame.Framework.BaseFramework.Converters;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.Framework.BaseFramework.Controls.PanelControls
{
    /// <summary>
    /// This control is attaching a standard ComboBox control to the environment file list. 
    /// Furthermore it is attaching a "Save" and "Load" button.
    /// You can select the desired ViewModel type, select the desired "save group" name
    /// and you get automatically the according save files. 
    /// The save files are named "name.PluginName.SubSettingName.britemex.json".
    /// </summary>
    public partial class SubSaveLoadPanelControl
    {
        #region Events
        /// <summary>
        /// Raised by a load with the deserialized model; the sender is the Type used for
        /// deserialization, not this control.
        /// </summary>
        public event EventHandler? SourceChanged;
        /// <summary>
        /// Raised before the save runs, with the save button's sender and routed args, so handlers
        /// can update ViewModelObject before it is written.
        /// </summary>
        public event EventHandler? PreviewSaveClicked;
        /// <summary>
        /// Raised from the preview mouse-down path with a newly deserialized model; that path does
        /// not raise SourceChanged.
        /// </summary>
        public event EventHandler? PreviewLoadClicked;
        #endregion
        
        #region Fields

        /// <summary>
        /// Filled by ComboBoxFileListUpdate and reused by LoadValuesPath, so it stays null until
        /// the list has been built once.
        /// </summary>
        private List<string>? _attributeFileDirectories;
        /// <summary>
        /// Holds "PluginName.SubSettingName.britemex.json"; null until the control has loaded, so
        /// any file lookup before that uses a null extension.
        /// </summary>
        private string? _fileExtension;
        /// <summary>
        /// Name shown when the drop-down last closed; saving under this name skips the list
        /// refresh.
        /// </summary>
        private string? _selectedFileName;

        #endregion
        
        #region DependencyProperties

        public static readonly DependencyProperty PluginNameProperty = DependencyProperty.Register(
            nameof(PluginName),
            typeof(string),
            typeof(SubSaveLoadPanelControl), new PropertyMetadata(default(string)));

        public string? PluginName
        {
            get => (string?)GetValue(PluginNameProperty);
            set => SetValue(PluginNameProperty, value);
        }

        public static readonly DependencyProperty SubSettingNameProperty = DependencyProperty.Register(
            nameof(SubSettingName),
            typeof(string),
            typeof(SubSaveLoadPanelControl), new PropertyMetadata(default(string)));

        public string? SubSettingName
        {
            get => (string?)GetValue(SubSettingNameProperty);
            set => SetValue(SubSettingNameProperty, value);
        }

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            nameof(Label),
            typeof(string),
            typeof(SubSaveLoadPanelControl), new PropertyMetadata(default(string)));

        public string? Label
        {
            get => (string?)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Target type for deserializing loaded files; while it is null, both load paths do
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(
            nameof(Type),
            typeof(Type),
            typeof(SubSaveLoadPanelControl), new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        /// <summary>
        /// Lets XAML give the type as a string, which StringToTypeConverter turns into a Type.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(StringToTypeConverter))]
        public Type? Type
        {
            get => (Type?)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        /// <summary>
        /// The object serialized on save; each new value runs OnObjectSet, which rebuilds the file
        /// list.
        /// </summary>
        public static readonly DependencyProperty ViewModelObjectProperty = DependencyProperty.Register(
            nameof(ViewModelObject),
            typeof(object),
            typeof(SubSaveLoadPanelControl), new FrameworkPropertyMetadata { PropertyChangedCallback = OnObjectSet });

        public object? ViewModelObject
        {
            get => GetValue(ViewModelObjectProperty);
            set => SetValue(ViewModelObjectProperty, value);
        }
        
        /// <summary>
        /// When true, closing the drop-down loads the chosen file immediately; defaults to false.
        /// </summary>
        public static readonly DependencyProperty AutomaticLoadingProperty = DependencyProperty.Register(
            nameof(AutomaticLoading),
            typeof(bool),
            typeof(SubSaveLoadPanelControl), new PropertyMetadata(false));

        public bool AutomaticLoading
        {
            get => (bool)GetValue(AutomaticLoadingProperty);
            set => SetValue(AutomaticLoadingProperty, value);
        }
        #endregion

        #region Ctor

        /// <summary>
        /// The Loaded subscription later builds the file extension and the list; a failure here is
        /// shown in a message box instead of being thrown.
        /// </summary>
        public SubSaveLoadPanelControl()
        {
            try
            {
                InitializeComponent();
                Loaded += OnControlLoaded;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show($@"Error in {nameof(SubSaveLoadPanelControl)}. Message: {e}");
            }
        }

        #endregion
        
        #region Methods
         
        #region eventMethods
        
        /// <summary>
        /// This event is called when the ViewModelObject is set. It will initialize the file list and select the standard file.
        /// </summary>
        private static void OnObjectSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Can run before Loaded, while _fileExtension is still null; failures are only logged.
            try
            {
                if (d is SubSaveLoadPanelControl control)
                {
                    control.InitializeFileList();
                }
            }
            catch (Exception ex)
            {
                ExtendIHost.LogError(e, "Error in OnObjectSet", ex);
            }
        }

        private void OnControlLoaded(object sender, RoutedEventArgs eventArgs)
        {
            try
            {
                // Built on Loaded rather than in the constructor because PluginName and
                // SubSettingName are usually set through XAML or bindings after construction. For
                // example, PluginName "Beam" and SubSettingName "Cut" give
                // "Beam.Cut.britemex.json".
                _fileExtension = $"{PluginName}.{SubSettingName}.britemex.json";
                
                // Empty names are only logged; the extension is still built, so "..britemex.json"
                // style patterns can result.
                if (string.IsNullOrEmpty(PluginName))
                {
                    ExtendIHost.LogError(this, "Plugin name is empty. Set it in the property PluginName");
                }

                if (string.IsNullOrEmpty(SubSettingName))
                {
                    ExtendIHost.LogError(this, "Subsetting name is empty. Set it in the property SubSettingName");
                }
                
                // Builds the list again now that the extension is known.
                InitializeFileList();
            }
            catch (Exception e)
            {
                ExtendIHost.LogError(this, "Error in OnControlLoaded", e);
            }
        }

        #region formMethodsLogic

        /// <summary>
        /// Refreshes the list, preselects "standard" when present, then focuses the control.
        /// </summary>
        private void InitializeFileList()
        {
            try
            {
                ComboBoxFileListUpdate();

                //set standard as default value and focus the control
                if (ComboBoxFileList.Items.Contains("standard") || ComboBoxFileList.Items.Contains("Standard"))
                {
                    ComboBoxFileList.Text = "standard";
                }

                Focus();
            }
            catch (Exception e)
            {
                ExtendIHost.LogError(this, "Error in InitializeFileList", e);
            }
        }

        /// <summary>
        /// Rebuilds the combo box from the file names that Tekla's environment lookup returns for
        /// the standard property directories and the current extension, sorted with the default
        /// string order. On error the previous items stay in place and the failure is logged.
        /// </summary>
        private void ComboBoxFileListUpdate()
        {
            try
            {
                _attributeFileDirectories =
                    EnvironmentFiles.GetStandardPropertyFileDirectories();
                var attributeFileList =
                    EnvironmentFiles.GetMultiDirectoryFileList(_attributeFileDirectories, _fileExtension);

                //sorting
                attributeFileList.Sort();

                // The array fixes the item set at this moment, so a later save has to call this
                // again for a new file to appear.
                ComboBoxFileList.ItemsSource = attributeFileList.ToArray();
            }
            catch (Exception e)
            {
                ExtendIHost.LogError(this, "Error in ComboBoxFileListUpdate", e);
            }
        }
        
        #endregion
        
        #region LoadingSave

        /// <summary>
        /// Resolves the chosen name and loads that file into a new model. A selected item takes
        /// precedence over typed text, and an empty or whitespace-only name does nothing.
        /// </summary>
        private void LoadClicked()
        {
            try
            {

                if (ComboBoxFileList.SelectedValue != null)
                {
                    // Copies the selected item into Text so the trimmed name below comes from the
                    // selection.
                    ComboBoxFileList.Text = (string)ComboBoxFileList.SelectedValue;
                }

                if (string.IsNullOrEmpty(ComboBoxFileList.Text))
                {
                    return;
                }
                    
                ComboBoxFileList.Focus();
                
                var fileName = ComboBoxFileList.Text.Trim();

                try
                {
                    //check if there is no filename set
                    if (fileName == string.Empty)
                    {
                        return;
                    }

                    //try to update the viewModel/Shape
                    UpdateViewModelFromStorage(fileName);
                }
                catch (Exception e)
                {
                    ExtendIHost.LogError(this, "Error in LoadClicked", e);
                }
            }
            catch (Exception e)
            {
                ExtendIHost.LogError(this, "Error in LoadClicked", e);
            }
        }

        /// <summary>
        /// Returns the full path of the first matching file across the attribute directories, or an
        /// empty string when none is found or the lookup fails. For example, "standard" with
        /// extension "Beam.Cut.britemex.json" looks for "standard.Beam.Cut.britemex.json".
        /// </summary>
        private string LoadValuesPath(string fileName)
        {
            try
            {
                //Get "Load File"
                var fileNameFind = fileName + "." + _fileExtension;
                // Searches the attribute directories for the combined name; a null result means no
                // directory holds that file.
                var loadFile = EnvironmentFiles.GetAttributeFile(_attributeFileDirectories, fileNameFind);

                //check if the "Load File" exist and set the return value
                return loadFile != null  ? loadFile.FullName : string.Empty;
            }
            catch (Exception e)
            {
                ExtendIHost.LogError(this,"Error in LoadValuesPath", e);
            }

            return string.Empty;
        }
        
        #endregion
        
        #region Data interaction

        /// <summary>
        /// Reads the named file, parses it as a JSON object and converts it to Type. Nothing
        /// happens when Type is null or no file is found, because LoadValuesPath then returns an
        /// empty string and File.Exists on it is false. Parse errors, such as a top-level array,
        /// reach the catch and are logged.
        /// </summary>
        private void UpdateViewModelFromStorage(string fileName)
        {
            try
            {
                if (Type != null)
                {
                    var filePath = LoadValuesPath(fileName);
                    
                    if (File.Exists(filePath))
                    {
                        using (StreamReader reader = new StreamReader(filePath))
                        {
                            //read json and convert to JObject
                            string json = reader.ReadToEnd();
                            var jObject = Newtonsoft.Json.Linq.JObject.Parse(json);

                            if (jObject != null)
                            {
                                // convert the Jobject to the type of the passed model
                                var model = jObject.ToObject(Type);

                                // Check if the model is available and pass it on
                                if (model != null)
                                {
                                    // The sender is the Type, not this control; handlers get the
                                    // model and the panel's Label in the event args.
                                    SourceChanged?.Invoke(Type, new SubSaveLoadPanelControlEventArgs
                                    {
                                        Object = model, Label = Label
                                    });
                                }
                                else
                                {
                                    ExtendIHost.LogInfo(this, "DataContext is null. Data is probably not loaded correctly.");
                                }
                            }
                            else
                            {
                                ExtendIHost.LogInfo(this, "jObject is null. Data is probably not loaded correctly.");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExtendIHost.LogError(this, "Error in UpdateViewModelFromStorage.", e);
            }
        }
        
        #endregion
        #endregion
        #endregion
        
        #region ControlMethods

        //remember the selected file and load it automatically if enabled
        private void OnDropDownClosed(object sender, EventArgs e)
        {
            // Stores the shown name for the save shortcut. With AutomaticLoading on, closing the
            // drop-down then loads that file and raises SourceChanged.
            _selectedFileName = ComboBoxFileList.Text;
            if (AutomaticLoading)
            {
                LoadClicked();
            }
        }

        /// <summary>
        /// Raises PreviewSaveClicked, writes ViewModelObject under the typed name, and refreshes
        /// the list only when that name is new.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs eventArgs)
        {
            try
            {
                // The name is read before PreviewSaveClicked, so a handler that edits the combo
                // box text does not change which file is written.
                var fileName = ComboBoxFileList.Text.Trim();

                PreviewSaveClicked?.Invoke(sender, eventArgs);
                
                try
                {
                    //check if there is no filename set
                    if (fileName == string.Empty)
                    {
                        return;
                    }

                    //try to save the values
                    SaveValues(fileName);

                    //Check if an update is needed
                    if (fileName == _selectedFileName || ComboBoxFileList.Items.Contains(fileName))
                    {
                        // A name that equals the last drop-down choice or is already listed needs
                        // no refresh. For example, saving "standard" while it is listed returns
                        // here, while saving "new1" goes on to rebuild the list.
                        return;
                    }
                    ComboBoxFileListUpdate();
                    ComboBoxFileList.Text = fileName;
                    ComboBoxFileList.Focus();
                    // InitializeFileList rebuilds the list once more and may switch the text to
                    // "standard" if that entry exists, so the saved name is set again afterwards.
                    InitializeFileList();
                    ComboBoxFileList.Text = fileName;
                }
                catch (Exception e)
                {
                    // SaveValues rethrows, so its failures are logged here as well as in its own
                    // log and message box.
                    ExtendIHost.LogError(this, "Unable to save file " + fileName + ".", e);
                }
            }
            catch (Exception e)
            {
                ExtendIHost.LogError(this, "Error in SaveButton_Click.", e);
            }
        }

        /// <summary>
        /// Serializes ViewModelObject as indented JSON with Newtonsoft.Json. A null or empty name,
        /// or a null ViewModelObject, writes nothing and raises no error. On failure it logs, shows
        /// a message box and rethrows to the caller.
        /// </summary>
        private void SaveValues(string? fileName)
        {
            try
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    try
                    {
                        if (ViewModelObject != null)
                        {
                            var filePath = GetFilePath(fileName!);

                            // File.CreateText creates or overwrites the file, so saving under an
                            // existing name replaces its content; if the attributes folder does
                            // not exist, this throws.
                            using (StreamWriter sw = File.CreateText(filePath))
                            {
                                var serializer = new Newtonsoft.Json.JsonSerializer
                                    { Formatting = Newtonsoft.Json.Formatting.Indented };
                                serializer.Serialize(sw, ViewModelObject);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ExtendIHost.LogError(this, "Error in SaveValues.", e);
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show($@"Error in {nameof(SaveValues)}. Message: {e}");
                throw;
            }
        }

        /// <summary>
        /// Builds the save path in the open model's attributes folder. For example, name "standard"
        /// with extension "Beam.Cut.britemex.json" gives the model folder, then "attributes", then
        /// "standard.Beam.Cut.britemex.json".
        /// </summary>
        private string GetFilePath(string fileName)
        {
            //create file path
            var modelPath = new Model().GetInfo().ModelPath;
            var filePath = Path.Combine(modelPath, "attributes");

            var fullFilePath = Path.Combine(filePath, fileName + "." + _fileExtension);
            return fullFilePath;
        }

        /// <summary>
        /// Blocks typed characters that Path.GetInvalidFileNameChars lists, such as a backslash, so
        /// the typed name can be used as part of a file path.
        /// </summary>
        private void ComboBoxFileList_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            foreach (char c in e.Text.ToCharArray())
            {
                var invalidChars = Path.GetInvalidFileNameChars();
                e.Handled = invalidChars.Contains(c);
            }
        }
        
        /// <summary>
        /// LoadClicked catches its own errors, so this empty catch only covers anything that still
        /// escapes it.
        /// </summary>
        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadClicked();
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Repeats LoadClicked's name resolution and file read, but passes the model to
        /// PreviewLoadClicked with the mouse event's sender instead of raising SourceChanged. It
        /// runs on a preview mouse-down, before the pressed element handles its own click.
        /// </summary>
        private void UIElement_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (ComboBoxFileList.SelectedValue != null)
                {
                    ComboBoxFileList.Text = (string)ComboBoxFileList.SelectedValue;
                }

                if (string.IsNullOrEmpty(ComboBoxFileList.Text))
                {
                    return;
                }
                    
                ComboBoxFileList.Focus();
                
                var fileName = ComboBoxFileList.Text.Trim();

                try
                {
                    //check if there is no filename set
                    if (fileName == string.Empty)
                    {
                        return;
                    }

                    if (Type != null)
                    {
                        //try to update the viewModel/Shape
                        var filePath = LoadValuesPath(fileName);
                    
                        if (File.Exists(filePath))
                        {
                            using (StreamReader reader = new StreamReader(filePath))
                            {
                                //read json and convert to JObject
                                string json = reader.ReadToEnd();
                                var jObject = Newtonsoft.Json.Linq.JObject.Parse(json);

                                if (jObject != null)
                                {
                                    // convert the Jobject to the type of the passed model
                                    var model = jObject.ToObject(Type);

                                    // Check if the model is available and pass it on
                                    if (model != null)
                                    {
                                        this.PreviewLoadClicked?.Invoke(sender, new SubSaveLoadPanelControlEventArgs
                                        {
                                            Object = model, Label = Label
                                        });
                                    }
                                    else
                                    {
                                        ExtendIHost.LogInfo(this, "DataContext is null. Data is probably not loaded correctly.");
                                    }
                                }
                                else
                                {
                                    ExtendIHost.LogInfo(this, "jObject is null. Data is probably not loaded correctly.");
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    ExtendIHost.LogError(this, "Error in LoadClicked", exception);
                }
            }
            catch (Exception exception)
            {
                ExtendIHost.LogError(this, "Error in UIElement_OnPreviewMouseDown in SubSaveLoadPanelControl", exception);
            }
        }
        #endregion
    }
}
