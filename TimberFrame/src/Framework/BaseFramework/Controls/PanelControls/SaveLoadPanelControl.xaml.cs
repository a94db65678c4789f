/*
 * Lists a plugin's saved JSON settings files in a combo box and loads or saves a view model as one
 * of them. Names come from EnvironmentFiles, which searches the standard property file directories
 * for the suffix "<PluginName>.britemex.json". Loading resolves the chosen name to a path, parses
 * the JSON, converts it to the runtime type of ViewModel and hands the result out through
 * SourceChanged; the control never assigns it back to ViewModel itself. Saving writes the current
 * ViewModel into the model's "attributes" folder and refreshes the list when the name is new. The
 * suffix is set on Loaded, so a list built earlier by a ViewModel change searches with a null
 * suffix.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Windows.Input;
using Britemex.Logger.BaseLogger.Extensions;
using Tekla.Structures.Model;

using TimberFrame.Framework.BaseFramework.ViewModels;
using Tekla.Structures.Dialog.UIControls;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;

namespace TimberFrame.Framework.BaseFramework.Controls.PanelControls
{
    /// <summary>
    /// Event data for SourceChanged.
    /// </summary>
    public class SaveLoadPanelControlEventArgs : EventArgs
    {
        /// <summary>
        /// The freshly deserialized object, of the same runtime type as the ViewModel that was
        /// current when loading.
        /// </summary>
        public object Object { get; set; }
    }

    /// <summary>
    /// Interaction logic for SaveLoadPanelControl.xaml
    /// </summary>
    public partial class SaveLoadPanelControl : System.Windows.Controls.UserControl
    {

        public static readonly DependencyProperty PluginNameProperty =
            DependencyProperty.Register(nameof(PluginName), typeof(string), typeof(SaveLoadPanelControl));

        /// <summary>
        /// Each change of this property rebuilds the file list through OnViewModelSet.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
           DependencyProperty.Register(nameof(ViewModel), typeof(BaseBritemexViewModel), typeof(SaveLoadPanelControl),
               new FrameworkPropertyMetadata(OnViewModelSet));

        public static readonly DependencyProperty HelpFileProperty =
            DependencyProperty.Register(nameof(HelpFile), typeof(string), typeof(SaveLoadPanelControl));

        /// <summary>
        /// Directories from the last list update; LoadValuesPath searches these, so they stay null
        /// until a list update has run.
        /// </summary>
        private List<string> _attributeFileDirectories;
        /// <summary>
        /// Name suffix "&lt;PluginName&gt;.britemex.json", set in OnControlLoaded and appended
        /// after "&lt;name&gt;." for both loading and saving.
        /// </summary>
        private string _fileExtension;
        /// <summary>
        /// Text of the combo box when the dropdown last closed; SaveButton_Click compares against
        /// it to skip refreshing the list.
        /// </summary>
        private string _selectedFileName;

        /// <summary>
        /// Raised with the current ViewModel as sender and the loaded object in
        /// SaveLoadPanelControlEventArgs; handlers must swap the object in themselves.
        /// </summary>
        public event EventHandler SourceChanged;
        /// <summary>
        /// Raised before the file is written, so handlers run before ViewModel is serialized.
        /// </summary>
        public event EventHandler PreviewSaveClicked;


        /// <summary>
        /// SaveLoadPanelControl
        /// </summary>
        public SaveLoadPanelControl()
        {
            try
            {
                InitializeComponent();
                // The suffix and the first list depend on PluginName, so that work waits for
                // Loaded rather than running here.
                Loaded += OnControlLoaded;
            } catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(
                    string.Format("Error in {0}. Message: {1}", nameof(SaveLoadPanelControl), e));
            }
           
        }

        /// <summary>
        /// Plugin name
        /// </summary>
        public string PluginName
        {
            get => (string) GetValue(PluginNameProperty);
            set => SetValue(PluginNameProperty, value);
        }

        /// <summary>
        /// ViewModel set
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnViewModelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (d is SaveLoadPanelControl control)
                {
                    // Errors are swallowed here; InitializeFileList already shows its own message
                    // for failures it catches.
                    control.InitializeFileList();
                }
            }
            catch (Exception)
            {
               
            }
            
        }

        /// <summary>
        /// properties for getting and setting viewmodel
        /// </summary>
        public BaseBritemexViewModel ViewModel
        {
            get => (BaseBritemexViewModel) GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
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

                // A null PluginName concatenates as empty, giving just ".britemex.json".
                _fileExtension = PluginName + ".britemex.json";

                if (string.IsNullOrEmpty(PluginName))
                {
                    // The control only warns here; it carries on with the suffix ".britemex.json".
                    System.Windows.MessageBox.Show("Plugin name is empty. Set it in the property PluginName");
                }

                InitializeFileList();
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Error in {0}. Message: {1}", nameof(OnControlLoaded), e));
            }
        }

        /// <summary>
        /// Update file list and try to select standard if available
        /// </summary>
        private void InitializeFileList()
        {
            try
            {
                ComboBoxFileListUpdate();

                // try to select standard
                if (ComboBoxFileList.Items.Contains("standard") ||
                    ComboBoxFileList.Items.Contains("Standard"))
                {
                    // Sets lowercase "standard" even when only "Standard" is listed.
                    ComboBoxFileList.Text = "standard";
                }

                // forcedly focus on control so fields show up
                this.Focus();
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Error in {0}. Message: {1}", nameof(InitializeFileList), e));
            }
        }

        /// <summary>
        /// Update combobox file list
        /// </summary>
        private void ComboBoxFileListUpdate()
        {
            try
            {
                // Directories are fetched again on every update, so the list follows changes to
                // them.
                _attributeFileDirectories = EnvironmentFiles.GetStandardPropertyFileDirectories();
                var list = EnvironmentFiles.GetMultiDirectoryFileList(_attributeFileDirectories,_fileExtension);
                // Sorted in place before display, so entries appear alphabetically.
                list.Sort();

                // Replacing ItemsSource makes Items reflect the new array, which the Contains
                // checks elsewhere rely on.
                ComboBoxFileList.ItemsSource = list.ToArray();; 
            } catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Error in {0}. Message: {1}", nameof(ComboBoxFileListUpdate), e));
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
                    // Items are the strings from the file list, so the cast holds for list
                    // selections.
                    ComboBoxFileList.Text = (string)ComboBoxFileList.SelectedValue;
                }

                if (string.IsNullOrEmpty(ComboBoxFileList.Text))
                    return;

                ComboBoxFileList.Focus();

                string fileName = ComboBoxFileList.Text.Trim();

                try
                {
                    if (fileName == string.Empty)
                        return;

                    UpdateViewModelFromStorage(fileName);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show("File could not be loaded " + fileName + " " + e);
                }
            } catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Error in {0}. Message: {1}", nameof(LoadClicked), ex));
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
                // For example, "standard" with PluginName "Wall" becomes
                // "standard.Wall.britemex.json".
                var attributeFileName = fileName + "." + _fileExtension;
                var file = EnvironmentFiles.GetAttributeFile(_attributeFileDirectories, attributeFileName);
                // An empty path means not found; File.Exists then returns false and loading stops
                // without a message.
                var path = file != null ? file.FullName : string.Empty;
                return path;
            } catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(
                    string.Format("Error in {0}. Message: {1}",nameof(LoadValuesPath), e));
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
                // With no ViewModel there is no type to deserialize into, so nothing is loaded.
                if (ViewModel != null)
                {
                    // Deserialize JSON to the viewmodel type
                    string path = LoadValuesPath(fileName);
                    if (File.Exists(path))
                    {
                        using (StreamReader file = new StreamReader(path))
                        {

                            var json = file.ReadToEnd();

                            // The runtime type is used, so a derived view model is rebuilt as that
                            // derived type rather than as BaseBritemexViewModel.
                            var viewModelType = ViewModel.GetType();
                            var jObject = JObject.Parse(json);
                            if (jObject != null)
                            {
                                var newPanel = jObject.ToObject(viewModelType);

                                if (newPanel != null)
                                {

                                    // The current ViewModel is passed as sender, so handlers can
                                    // tell which model the loaded values are meant to replace.
                                    SourceChanged?.Invoke(ViewModel, new SaveLoadPanelControlEventArgs() { Object = newPanel });

                                }
                                else
                                {
                                    this.LogInfo("DataContext is null. Data is probably not loaded correctly.");
                                }
                            } else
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
            _selectedFileName = ComboBoxFileList.Text;
            // Closing the dropdown always loads, even when the text is unchanged.
            LoadClicked();
        }

        /// <summary>
        /// Save clicked, saves the object to file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void SaveButton_Click(object sender, RoutedEventArgs eventArgs)
        {
            try
            {
                // The name is read before PreviewSaveClicked runs, so handlers changing the text
                // do not affect the target file.
                string fileName = ComboBoxFileList.Text.Trim();

                PreviewSaveClicked?.Invoke(sender, eventArgs);

                try
                {
                    // The preview event has already fired, even for an empty name.
                    if (fileName == string.Empty)
                        return;

                    // Failures inside SaveValues are rethrown and end up in the catch below, which
                    // shows a message box.
                    SaveValues(fileName);

                    // Items.Contains is an exact, case-sensitive match, so "Standard" and
                    // "standard" count as different names.
                    if (fileName == _selectedFileName || ComboBoxFileList.Items.Contains(fileName))
                        return;

                    // The list is rebuilt so the newly saved file appears as an entry.
                    ComboBoxFileListUpdate();
                    ComboBoxFileList.Text = fileName;
                    ComboBoxFileList.Focus();

                    // This rebuilds the list again and sets the text back to "standard" if that
                    // entry exists, so the saved name is set again afterwards.
                    InitializeFileList();
                    ComboBoxFileList.Text = fileName;
                }
                catch (Exception e)
                {
                    this.LogInfo("Unable to save file " + fileName + ".", e);
                    System.Windows.MessageBox.Show("File could not be saved " + fileName + " " + e.Message);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in SaveButton_Click.", e);
            }

        }

        /// <summary>
        /// Save viewmodel object to file
        /// </summary>
        /// <param name="fileName"></param>
        private void SaveValues(string fileName)
        {
            try
            {
                // An empty name, or a null ViewModel below, skips writing without an error, and
                // the caller still goes on to refresh the list.
                if (!String.IsNullOrEmpty(fileName))
                {
                    try
                    {
                        if (ViewModel != null)
                        {
                            string path = GetFilePath(fileName);

                            // File.CreateText overwrites an existing file with the same name and
                            // throws if the attributes folder does not exist.
                            using (StreamWriter file = File.CreateText(path))
                            {
                                JsonSerializer serializer = new JsonSerializer();

                                serializer.Formatting = Newtonsoft.Json.Formatting.Indented;
                                // Default serializer settings are used on both sides;
                                // UpdateViewModelFromStorage reads the file back with
                                // JObject.ToObject.
                                serializer.Serialize(file, ViewModel);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        this.LogError("Error in SaveValues.",e);
                        // Rethrown so the outer catch logs it again and SaveButton_Click can
                        // report it to the user.
                        throw;
                    }

                }
            } catch (Exception ex)
            {
                // The exception is folded into the message text and null is passed as the
                // exception argument.
                this.LogError(string.Format("Error in {0}. Message: {1}", nameof(SaveValues), ex), null);
                // Rethrows again so the failure reaches SaveButton_Click.
                throw;
            }
        }

        /// <summary>
        /// Get file path of file to save
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string GetFilePath(string fileName)
        {
            // Saves always go under the currently open model's folder.
            string modelPath = new Model().GetInfo().ModelPath;
            string attributesDir = System.IO.Path.Combine(modelPath, "attributes");
            // For example, "myset" with PluginName "Wall" gives
            // "<model>\attributes\myset.Wall.britemex.json".
            string path = System.IO.Path.Combine(attributesDir, fileName + "." + _fileExtension);

            return path;
        }

        /// <summary>
        /// Only allow valid filename characters
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxFileList_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            foreach (char c in e.Text.ToCharArray())
            {
                char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
                // Setting Handled to true stops the character from reaching the combo box text.
                e.Handled = invalidFileNameChars.Contains(c);
            }
        }

        /// <summary>
        /// Help file or url
        /// </summary>
        public string HelpFile
        {
            get => (string) GetValue(HelpFileProperty);
            set => SetValue(HelpFileProperty, value);
        }

        /// <summary>
        /// Help opens description (webpage)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Process.Start opens the value through the shell, so it can be a file path or a
                // web address.
                if (!string.IsNullOrEmpty(HelpFile))    
                    Process.Start(HelpFile);
                else
                    Process.Start("http://www.plugin-help.example/");
            } catch (Exception ex)
            {
                // Failures to open the help target are only logged.
                this.LogError("Something went wrong in loading help file url.", ex);
            }
        }
    }
}
