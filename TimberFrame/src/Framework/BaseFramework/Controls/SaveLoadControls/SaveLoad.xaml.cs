/*
 * Lets the user store and reload the host window's DataContext as named JSON files. On load the
 * control reads the window's plugin name, builds the file extension from it, lists matching files
 * from the standard property directories and preselects "standard" if it exists. Closing the
 * drop-down loads the chosen name into a new DataContext of the same type. Save writes the current
 * DataContext as indented JSON into the open model's attributes folder and refreshes the list for
 * new names. The Help button opens HelpFile or its folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.Interfaces;
using TimberFrame.Framework.BaseMappers;
using Tekla.Structures.Dialog;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls
{
    /// <summary>
    /// A user control (save and load) for loading and saving values to a .britemex.json file.
    /// </summary>
    public partial class SaveLoad
    {
        #region Fields

        /// <summary>
        /// Path of the document that the Help button opens.
        /// </summary>
        public static readonly DependencyProperty HelpFileProperty = DependencyProperty.Register(
            nameof(HelpFile), typeof(string), typeof(SaveLoad), new PropertyMetadata(default(string)));

        /// <summary>
        /// Read once in the constructor; both listing and loading search these directories.
        /// </summary>
        private readonly List<string> _attributeFileDirectories;

        /// <summary>
        /// Set only in OnControlLoaded, and left null when the control has no window at that point.
        /// </summary>
        private string _fileExtension;

        /// <summary>
        /// The name last chosen from the drop-down; Save uses it to skip refreshing the list.
        /// </summary>
        private string _selectedFileName;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveLoad"/> class.
        /// </summary>
        public SaveLoad()
        {
            InitializeComponent();
            _attributeFileDirectories = EnvironmentFiles.GetStandardPropertyFileDirectories();
            Loaded += OnControlLoaded;
        }

        /// <summary>
        /// The extension is built from the plugin name even when that name is empty, so the file
        /// list then matches any ".britemex.json" file.
        /// </summary>
        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                var name = BaseExtensions.AttachedProperties.ExtendWindow.GetPluginName(window);
                _fileExtension = name + ".britemex.json";
                if (string.IsNullOrEmpty(name))
                    MessageBox.Show("General name is empty. Set it in " + window.Name +
                                    " in the property ExtendWindow.PluginName=");
            }

            InitializeFileList();
        }

        private void InitializeFileList()
        {
            ComboBoxFileListUpdate();
            // Either casing is matched, but the text is always set to lower-case "standard".
            if (ComboBoxFileList.Items.Contains("standard") || ComboBoxFileList.Items.Contains("Standard"))
                ComboBoxFileList.Text = "standard";

            Focus();
        }

        private void ComboBoxFileListUpdate()
        {
            List<string> allStandardFiles = EnvironmentFiles.GetMultiDirectoryFileList(
                _attributeFileDirectories, _fileExtension);

            // Sorted with the default culture-aware string comparison before being shown.
            allStandardFiles.Sort();

            ComboBoxFileList.ItemsSource = allStandardFiles.ToArray();
        }

        #endregion

        #region Load functions

        private void LoadClicked()
        {
            // Copies the picked item into Text, so a selection overrides whatever was typed.
            if (ComboBoxFileList.SelectedValue != null)
                ComboBoxFileList.Text = (string)ComboBoxFileList.SelectedValue;

            if (string.IsNullOrEmpty(ComboBoxFileList.Text))
                return;

            ComboBoxFileList.Focus();

            // Trimmed, so " x " loads "x" and whitespace-only input is ignored.
            string name = ComboBoxFileList.Text.Trim();

            try
            {

                if (name == string.Empty)

                {
                    return;
                }

                UpdateViewModelFromStorage(name);
            }
            catch (Exception e)
            {
                MessageBox.Show($"File could not be loaded {name} {e}");
            }
        }

        private string LoadValuesPath(string fileName)
        {
            // _fileExtension already holds "<plugin>.britemex.json", so "x" becomes
            // "x.<plugin>.britemex.json", the same form GetFilePath writes.
            var fileNameAndExtension = fileName + "." + _fileExtension;
            var attributeFile = EnvironmentFiles.GetAttributeFile(_attributeFileDirectories, fileNameAndExtension);
            // An unfound file yields an empty path, so the File.Exists check in
            // UpdateViewModelFromStorage fails and nothing is loaded.
            return attributeFile == null ? string.Empty : attributeFile.FullName;
        }

        private void UpdateViewModelFromStorage(string fileName)
        {
            // An existing DataContext is required, because its runtime type is the target for
            // deserialization.
            if (this.DataContext != null)
            {
                var pathFile = LoadValuesPath(fileName);
                if (File.Exists(pathFile))
                {
                    using (StreamReader file = new StreamReader(pathFile))
                    {
                        var window = Window.GetWindow(this);
                        if (window != null)
                        {
                            // Replaces the window's DataContext with a new object of the same
                            // type, built from the file's JSON.
                            window.DataContext = JObject.Parse(file.ReadToEnd()).ToObject(this.DataContext.GetType());
                        }
                    }
                }
            }
        }

        #endregion

        #region Events

        private void OnDropDownClosed(object sender, EventArgs e)
        {
            // Remembers the chosen name before loading it.
            _selectedFileName = ComboBoxFileList.Text;
            LoadClicked();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            string name = ComboBoxFileList.Text.Trim();

            try
            {
                if (name == string.Empty)
                    return;

                // Saving happens before the list check, so an existing file of that name is
                // overwritten.
                SaveValues(name);

                // Existing names need no refresh. Saving "a" when the list already holds "a"
                // returns here; a new name "b" refreshes the list and selects "b".
                if (name == _selectedFileName || ComboBoxFileList.Items.Contains(name))
                    return;

                ComboBoxFileListUpdate();

                ComboBoxFileList.Text = name;
                ComboBoxFileList.Focus();
            }
            catch (Exception exception)
            {
                ErrorDialog.Show("Unable to save file " + name, exception.Message, ErrorDialog.Severity.ERROR);
            }
        }

        private void SaveValues(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    if (DataContext != null)
                    {
                        string path = GetFilePath(fileName);

                        // File.CreateText creates or overwrites the file; if the attributes folder
                        // is missing it throws, and the catch shows an error dialog.
                        using (StreamWriter file = File.CreateText(path))
                        {
                            JsonSerializer serializer = new JsonSerializer
                            {
                                Formatting = Formatting.Indented
                            };
                            // The whole DataContext is serialized, so UpdateViewModelFromStorage
                            // can deserialize it back into the same type.
                            serializer.Serialize(file, this.DataContext);
                        }
                    }
                }
                catch (Exception e)
                {
                    ErrorDialog.Show(fileName ?? "", e.Message, ErrorDialog.Severity.ERROR);
                }
            }
        }

        private string GetFilePath(string fileName)
        {
            // The folder comes from the model currently open in Tekla Structures, not from the
            // directories used to list files.
            var modeInfo = new Model().GetInfo();
            var modelPath = modeInfo.ModelPath;
            var attributesPath = System.IO.Path.Combine(modelPath, "attributes");
            var path = System.IO.Path.Combine(attributesPath, fileName + "." + _fileExtension);
            return path;
        }

        private void ComboBoxFileList_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            foreach (var c in e.Text.ToCharArray())
            {
                var invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
                // Setting Handled stops the typed text from reaching the combo box; the value left
                // after the last character decides.
                e.Handled = invalidFileNameChars.Contains(c);
            }
        }

        public string HelpFile
        {
            get => (string)GetValue(HelpFileProperty);
            set => SetValue(HelpFileProperty, value);
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null or empty HelpFile makes FileInfo throw, which the catch reports.
                var fileInfo = new FileInfo(HelpFile);
                // Neither folder nor file exists: a warning is shown. Only the folder exists: a
                // warning is shown, then the folder is opened. Otherwise the file is started
                // through Process.Start.
                if (!Directory.Exists(fileInfo.DirectoryName) && !File.Exists(fileInfo.FullName))
                {
                    System.Windows.Forms.MessageBox.Show(
                        $@"Map {fileInfo.DirectoryName} en bestand {fileInfo.Name} bestaat niet.",
                        @"Map en bestand bestaat niet.",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Warning);
                }
                else
                {
                    if (Directory.Exists(fileInfo.DirectoryName) && !File.Exists(fileInfo.FullName))
                    {
                        System.Windows.Forms.MessageBox.Show($@"Bestand {fileInfo.FullName} bestaat niet.",
                            @"Bestand bestaat niet.", System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Warning);
                        Process.Start(fileInfo.DirectoryName);
                    }
                    else
                    {
                        Process.Start(fileInfo.FullName);
                    }
                }

                System.Windows.Forms.MessageBox.Show(@"Geen bestand gevonden.", @"Geen bestand gevonden.",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            catch (Exception exception)
            {
                ErrorDialog.Show("Something went wrong in loading help file url.", exception.Message,
                    ErrorDialog.Severity.ERROR);
            }
        }

        #endregion
    }
}
