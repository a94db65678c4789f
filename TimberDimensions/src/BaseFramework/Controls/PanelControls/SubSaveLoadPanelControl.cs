/*
 * Lists, saves and loads named JSON presets for a view model. When the control loads, it builds
 * the file extension from PluginName and SubSettingName and fills the combo box with matching
 * files from the standard property directories, preferring "standard". Saving serializes
 * ViewModelObject into the model's attributes folder. Loading reads the chosen file, deserializes
 * it into Type and raises SourceChanged, and a preview mouse-down raises PreviewLoadClicked with
 * the same data. _fileExtension is set only in OnControlLoaded, so a file list built earlier, for
 * example by setting ViewModelObject, uses a null extension.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Model;
using TimberDimensions.Framework.BaseFramework.Converters;
using Britemex.Logger.BaseLogger.Extensions;
using MessageBox = System.Windows.Forms.MessageBox;

namespace TimberDimensions.Framework.BaseFramework.Controls.PanelControls
{
    /// <summary>
    /// Interaction logic for SubSaveLoadPanelControl.xaml
    /// </summary>
    public partial class SubSaveLoadPanelControl
    {
        #region Dependency Properties

        /// <summary>
        /// Together with SubSettingName, this makes up the file extension. If either is empty at
        /// load time, an error is logged, but loading still goes ahead.
        /// </summary>
        public static readonly DependencyProperty PluginNameProperty = DependencyProperty.Register("PluginName", typeof(string), typeof(SubSaveLoadPanelControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty SubSettingNameProperty = DependencyProperty.Register("SubSettingName", typeof(string), typeof(SubSaveLoadPanelControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Copied into the Label of every SubSaveLoadPanelControlEventArgs raised on load.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(SubSaveLoadPanelControl),
            new PropertyMetadata(default(string)));

        /// <summary>
        /// The target type for deserializing loaded JSON. While it is null, both load paths return
        /// without reading any file. The TypeConverter attribute lets XAML give it as text.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type", typeof(Type), typeof(SubSaveLoadPanelControl),
               new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        /// <summary>
        /// The object written out on save. Setting it also rebuilds the file list through
        /// OnObjectSet.
        /// </summary>
        public static readonly DependencyProperty ViewModelObjectProperty = DependencyProperty.Register("ViewModelObject", typeof(object), typeof(SubSaveLoadPanelControl),
               new FrameworkPropertyMetadata(OnObjectSet));

        /// <summary>
        /// When true, closing the drop-down loads the chosen preset at once, without the Load
        /// button.
        /// </summary>
        public static readonly DependencyProperty AutomaticLoadingProperty = DependencyProperty.Register("AutomaticLoading", typeof(bool), typeof(SubSaveLoadPanelControl),
               new PropertyMetadata(false));

        #endregion

        #region Private Members
        /// <summary>
        /// Filled by ComboBoxFileListUpdate and then reused by LoadValuesPath, so a lookup only
        /// searches the directories from the last refresh.
        /// </summary>
        private List<string> _attributeFileDirectories;
        private string _fileExtension;
        /// <summary>
        /// The combo box text at the last drop-down close. SaveButton_Click compares against it to
        /// decide whether the list needs refreshing.
        /// </summary>
        private string _selectedFileName;
        #endregion

        #region Construtor
        /// <summary>
        /// Errors during XAML setup are shown in a message box rather than thrown, so a broken
        /// control does not stop the hosting dialog from building.
        /// </summary>
        public SubSaveLoadPanelControl()
        {
            try
            {
                InitializeComponent();
                Loaded += OnControlLoaded;
            }
            catch (Exception Exc)
            {
                MessageBox.Show(String.Format("Error in {0}. Message: {1}", "SubSaveLoadPanelControl", Exc));
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised after a successful load. The sender is the Type object, not this control, and the
        /// args carry the deserialized object and Label.
        /// </summary>
        public event EventHandler SourceChanged;
        /// <summary>
        /// Raised with the button's own args before anything is written, even when the name turns
        /// out to be empty.
        /// </summary>
        public event EventHandler PreviewSaveClicked;
        public event EventHandler PreviewLoadClicked;
        #endregion
        #region Properties
        public string PluginName
        {
            get => (string)GetValue(PluginNameProperty);
            set => SetValue(PluginNameProperty, value);
        }

        public string SubSettingName
        {
            get => (string)GetValue(SubSettingNameProperty);
            set => SetValue(SubSettingNameProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        [TypeConverter(typeof(StringToTypeConverter))]
        public Type Type
        {
            get => (Type) GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public object ViewModelObject
        {
            get => GetValue(ViewModelObjectProperty);
            set => SetValue(ViewModelObjectProperty, value);
        }

        public bool AutomaticLoading
        {
            get => (bool)GetValue(AutomaticLoadingProperty);
            set => SetValue(AutomaticLoadingProperty, value);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A static callback, so it forwards to the instance. Failures are logged against the event
        /// args rather than thrown into the property system.
        /// </summary>
        private static void OnObjectSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (d is SubSaveLoadPanelControl propertyControl)
                {
                    propertyControl.InitializeFileList();
                }
            }
            catch (Exception exception)
            {
                e.LogError(exception: exception, messageFrom: "Error in OnObjectSet");
            }
        }

        /// <summary>
        /// Runs on each Loaded event, so the extension and list are rebuilt whenever the control is
        /// loaded again.
        /// </summary>
        private void OnControlLoaded(object sender, RoutedEventArgs eventArgs)
        {
            try
            {
                // With PluginName "Beam" and SubSettingName "Joints" this gives
                // "Beam.Joints.britemex.json", so the preset "standard" is stored as
                // "standard.Beam.Joints.britemex.json".
                _fileExtension = PluginName + '.' + SubSettingName + ".britemex.json";

                if (string.IsNullOrEmpty(PluginName))
                {
                    this.LogError("Plugin name is empty. Set it in the property PluginName");
                }
                if (string.IsNullOrEmpty(SubSettingName))
                {
                    this.LogError("Subsetting name is empty. Set it in the property SubSettingName");
                }

                InitializeFileList();
            }
            catch (Exception exception)
            {
                this.LogError(exception:exception, messageFrom:"Error in OnControlLoaded");
            }
        }

        private void InitializeFileList()
        {
            try
            {
                ComboBoxFileListUpdate();
                // Either spelling counts as present, but the text is always set to lowercase
                // "standard".
                if (ComboBoxFileList.Items.Contains("standard") || ComboBoxFileList.Items.Contains("Standard"))
                {
                    ComboBoxFileList.Text = "standard";
                }
                Focus();

            }
            catch (Exception exception)
            {
                this.LogError(exception: exception, messageFrom: "Error in InitializeFileList");
            }
        }

        /// <summary>
        /// Reloads the directory list and then lists the files ending in _fileExtension. The list
        /// is sorted before it is bound as an array, so the combo box shows a fixed order. On
        /// failure the old items stay.
        /// </summary>
        private void ComboBoxFileListUpdate()
        {
            try
            {
                _attributeFileDirectories = EnvironmentFiles.GetStandardPropertyFileDirectories();
                var fileList = EnvironmentFiles.GetMultiDirectoryFileList(_attributeFileDirectories, _fileExtension);
                fileList.Sort();
                ComboBoxFileList.ItemsSource = fileList.ToArray();
            }
            catch (Exception exception)
            {
                this.LogError(exception: exception, messageFrom: "Error in ComboBoxFileListUpdate");
            }
        }

        /// <summary>
        /// The selected item, if there is one, overrides the typed text. A name that is empty after
        /// trimming, such as "  ", loads nothing.
        /// </summary>
        private void LoadClicked()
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
                    if (fileName == string.Empty)
                    {
                        return;
                    }

                    UpdateViewModelFromStorage(fileName);
                }
                catch (Exception exception)
                {
                    this.LogError(exception: exception, messageFrom:"Error in LoadClicked");
                }
            }
            catch (Exception exception)
            {
                this.LogError(exception: exception, messageFrom: "Error in LoadClicked");
            }
        }

        /// <summary>
        /// Appends a dot and the extension to the bare name and searches _attributeFileDirectories.
        /// It returns an empty string when nothing is found or the search fails, and the callers'
        /// File.Exists check then rejects that.
        /// </summary>
        private string LoadValuesPath(string fileName)
        {
            try
            {
                var fileNameWithExtension = fileName + '.' + _fileExtension;
                var path = EnvironmentFiles.GetAttributeFile(_attributeFileDirectories, fileNameWithExtension);
                return path?.FullName ?? string.Empty;
            }
            catch (Exception exception)
            {
                this.LogError(exception: exception, messageFrom: "Error in LoadValuesPath");
            }
            return string.Empty;
        }

        /// <summary>
        /// JObject.Parse throws for text that is not a JSON object, for example an array. That
        /// exception is caught below and logged, and no event is raised.
        /// </summary>
        private void UpdateViewModelFromStorage(string fileName)
        {
            try
            {
                if (Type == null)
                {
                    return;
                }

                var fullFileName = LoadValuesPath(fileName);
                if (File.Exists(fullFileName))
                {
                    using (var reader = new StreamReader(fullFileName))
                    {
                        var description = reader.ReadToEnd();

                        if (JObject.Parse(description) is { } jObject)
                        {
                            if (jObject.ToObject(Type) is { } dataContext)
                            {
                                // Listeners get a new instance built from the file;
                                // ViewModelObject itself is not replaced here.
                                SourceChanged?.Invoke(Type, new SubSaveLoadPanelControlEventArgs
                                {
                                    Object = dataContext,
                                    Label = Label
                                });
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
            catch (Exception exception)
            {
                this.LogError(exception: exception, messageFrom: "Error in UpdateViewModelFromStorage.");
            }
        }

        /// <summary>
        /// Records the text before any automatic load, so a later save can tell whether the name
        /// came from the list.
        /// </summary>
        private void OnDropDownClosed(object sender, EventArgs e)
        {
            _selectedFileName = ComboBoxFileList.Text;
            if (AutomaticLoading)
            {
                LoadClicked();
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs eventArgs)
        {
            try
            {
                // The name is read before PreviewSaveClicked runs, so a handler that changes the
                // combo box text does not change where this save goes.
                var fileName = ComboBoxFileList.Text.Trim();

                PreviewSaveClicked?.Invoke(sender, eventArgs);

                try
                {
                    if (fileName == string.Empty)
                    {
                        return;
                    }

                    SaveValues(fileName);

                    // No refresh is needed when the name is the last drop-down choice or already
                    // listed; in that case the save overwrote an existing entry.
                    if (fileName == _selectedFileName || ComboBoxFileList.Items.Contains(fileName))
                    {
                        return;
                    }

                    ComboBoxFileListUpdate();
                    ComboBoxFileList.Text = fileName;
                    ComboBoxFileList.Focus();
                    // InitializeFileList may switch the text to "standard", so the saved name is
                    // set again afterwards.
                    InitializeFileList();
                    ComboBoxFileList.Text = fileName;
                }
                catch (Exception exception)
                {
                    this.LogError(exception: exception, messageFrom:$"Unable to save file {fileName}.");
                }
            }
            catch (Exception exception)
            {
                this.LogError(exception: exception, messageFrom: "Error in SaveButton_Click.");
            }
        }

        /// <summary>
        /// With a null or empty name, or a null ViewModelObject, nothing is written and nothing is
        /// thrown, so the caller still goes on to refresh the list.
        /// </summary>
        private void SaveValues(string fileName)
        {
            try
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    try
                    {
                        if (ViewModelObject != null)
                        {
                            var filePath = GetFilePath(fileName);

                            // Errors while writing are logged. Every error is shown in a message
                            // box and passed on, so the caller does not list an unsaved name.
                            using (var file = File.CreateText(filePath))
                            {
                                var serializer = new JsonSerializer
                                {
                                    Formatting = Formatting.Indented
                                };
                                // Newtonsoft writes every public property of the runtime object,
                                // indented. File.CreateText replaces any existing file of the same
                                // name.
                                serializer.Serialize(file, ViewModelObject);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        this.LogError(exception: exception, messageFrom: "Error in SaveValues.");
                        throw;
                    }
                }
            }
            catch (Exception Exc)
            {
                MessageBox.Show(String.Format("Error in {0}. Message: {1}", "SaveValues", Exc));
                // Rethrown after the message box so that SaveButton_Click skips updating the list.
                throw;
            }
        }

        /// <summary>
        /// Opens the running Tekla model to find its folder. For a model folder M and the name "a",
        /// the path is M\attributes\a followed by a dot and _fileExtension.
        /// </summary>
        private string GetFilePath(string fileName)
        {
            var model = new Model();
            var modelPath = model.GetInfo().ModelPath;
            var attributeDirectory = Path.Combine(modelPath, "attributes");
            var filePath = Path.Combine(attributeDirectory, fileName + '.' + _fileExtension);
            return filePath;
        }

        /// <summary>
        /// Each typed character is checked against Path.GetInvalidFileNameChars. Setting Handled to
        /// true stops that input from reaching the combo box text.
        /// </summary>
        private void ComboBoxFileList_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            foreach (var k in e.Text.ToCharArray())
            {
                var invalides = Path.GetInvalidFileNameChars();
                e.Handled = invalides.Contains(k);
            }
        }

        /// <summary>
        /// LoadClicked already logs its own errors; anything that still escapes is dropped so the
        /// click never crashes the dialog.
        /// </summary>
        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadClicked();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Uses the same name and file steps as LoadClicked, but raises PreviewLoadClicked with the
        /// mouse sender instead of SourceChanged. Being a preview event, it runs before click
        /// handlers on the same element.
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
                    if (fileName == string.Empty)
                    {
                        return;
                    }

                    if (Type == null)
                    {
                        return;
                    }

                    var fullFileName = LoadValuesPath(fileName);
                    if (File.Exists(fullFileName))
                    {
                        using (var reader = new StreamReader(fullFileName))
                        {
                            var description = reader.ReadToEnd();

                            if (JObject.Parse(description) is { } jObject)
                            {
                                if (jObject.ToObject(Type) is { } dataContext)
                                {
                                    PreviewLoadClicked?.Invoke(sender, new SubSaveLoadPanelControlEventArgs
                                    {
                                        Object = dataContext,
                                        Label = Label
                                    });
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
                catch (Exception exception)
                {
                    this.LogError(exception: exception, messageFrom: "Error in LoadClicked");
                }
            }
            catch (Exception exception)
            {
                this.LogError(exception: exception, messageFrom: "Error in UIElement_OnPreviewMouseDown in SubSaveLoadPanelControl");
            }
        }
        #endregion
    }
}
