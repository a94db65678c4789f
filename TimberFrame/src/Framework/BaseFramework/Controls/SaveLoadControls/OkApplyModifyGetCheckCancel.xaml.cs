/*
 * Builds the host window's DataContext when the control loads, and backs its Ok, Apply, Modify and
 * Get buttons. The data comes from the selected model component when its Name equals the window's
 * PluginName; otherwise it comes from applied data, then a stored instance, then a new object of
 * Type. Ok and Apply pass the DataContext and the plugin name to SaveViewModel, and Ok also closes
 * the window. Modify updates every listed component, commits the model once and then reloads the
 * window like Get. _pluginName is set only while loading, so Ok and Apply do nothing until a load
 * has read it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseExtensions.FrameworkExtensions;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;
using TimberFrame.Framework.BaseFramework.Interfaces;
using TimberFrame.Framework.BaseMappers;

namespace TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls
{
    /// <summary>
    /// Interaction logic for OkApplyModifyGetCheckCancel.xaml
    /// </summary>
    public partial class OkApplyModifyGetCheckCancel
    {
        /// <summary>
        /// Read from the window's attached PluginName in GetDataContext; while it is null or empty,
        /// Ok and Apply return without saving.
        /// </summary>
        private string _pluginName;
        /// <summary>
        /// Binds two-way by default. Its value is the target type for JSON conversion, and the
        /// class instantiated when no stored data exists.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty
            .Register(
                name: "Type",
                propertyType: typeof(Type),
                ownerType: typeof(OkApplyModifyGetCheckCancel),
                typeMetadata: new FrameworkPropertyMetadata()
                    { BindsTwoWayByDefault = true });

        /// <summary>
        /// Lets XAML give the type as a string, converted by StringToTypeConverter.
        /// </summary>
        [TypeConverter(typeof(Converters.StringToTypeConverter))]
        public Type Type
        {
            get => (Type)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OkApplyModifyGetCheckCancel"/> class.
        /// </summary>
        public OkApplyModifyGetCheckCancel()
        {
            InitializeComponent();
            // Deferred to Loaded because Window.GetWindow may return null before the control sits
            // inside a window.
            Loaded += OnLoadedEvent;
        }

        private void OnLoadedEvent(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.DataContext = GetDataContext();
            }

            // Unsubscribing means the data context is built on the first load only.
            Loaded -= OnLoadedEvent;
        }

        private object GetDataContext()
        {
            try
            {
                Window window = Window.GetWindow(this);
                if (window != null)
                {
                    _pluginName = BaseExtensions.AttachedProperties.ExtendWindow.GetPluginName(window);
                    if (string.IsNullOrEmpty(_pluginName))
                    {
                        // Only warns; loading continues with the empty name.
                        System.Windows.Forms.MessageBox.Show("General name is empty. Set it in " + window.Name +
                                        " in the property ExtendWindow.PluginName=");
                    }
                }

                var selectedComponent = this.GetComponent();
                if (window != null)
                {
                    if (selectedComponent == null)
                    {
                        // With nothing selected, the data comes from applied data, a stored file
                        // or a new instance.
                        return DataLoadedFromApplied();
                    }

                    // Ordinal, case-sensitive comparison; a selected component whose name differs
                    // from the plugin name falls back to applied data.
                    return selectedComponent.Name.Equals(_pluginName)
                        ? DataLoadedFromSelectedComponent(selectedComponent)
                        : DataLoadedFromApplied();
                }
            }
            catch (Exception e)
            {
                // Failures are only written to the console; null is returned, and OnLoadedEvent
                // assigns it to the window.
                Console.WriteLine(e);
            }

            return null;
        }

        private void OnOkClicked(object sender, EventArgs e)
        {
            // Nothing is saved until loading has produced both a data context and a plugin name.
            if (DataContext == null || string.IsNullOrEmpty(_pluginName))
            {
                return;
            }
            
            this.SaveViewModel(DataContext, _pluginName);
            var window = Window.GetWindow(this);
            window?.Close();
        }

        private void OnApplyClicked(object sender, EventArgs e)
        {
            if (DataContext == null || string.IsNullOrEmpty(_pluginName))
            {
                return;
            }

            this.SaveViewModel(DataContext, _pluginName);
        }

        public void OnModifiedClicked(object sender, EventArgs e)
        {
            try
            {
                var parentWindow = Window.GetWindow(this);
                if (parentWindow != null)
                {
                    var componentLists = this.GetComponentList();
                    if (componentLists != null && componentLists.Any())
                    {
                        // Null entries in the list are skipped.
                        foreach (var component in componentLists.Where(component => component != null))
                        {
                            // Each component's view model is built from the parent window's check
                            // boxes, recorded with AppendLineToDatabase and then applied with
                            // Modify.
                            var viewModel = component.GetViewModelBasedOnCheckBoxes(parentWindow);
                            component.AppendLineToDatabase(viewModel);
                            component.Modify();
                        }

                        // A single commit after the loop covers all modified components, and runs
                        // only when the list had entries.
                        new Model().CommitChanges("Model changed via OkApplyModifyGetCheckCancel control.");
                    }
                }

                // Reloads the window's data from the selected component so the dialog shows the
                // modified values. This runs even when no window or no components were found.
                GetButton_OnOnGetClicked(sender, e);
            }

            catch (Exception)
            {
            }
        }

        private void GetButton_OnOnGetClicked(object sender, EventArgs e)
        {
            var selectedComponent = this.GetComponent();
            if (selectedComponent != null)
            {
                var window = Window.GetWindow(this);
                if (window != null)
                {
                    // If the component data cannot be built (for example Type is unset, or the
                    // mapper step returned null), the current DataContext is kept.
                    window.DataContext = DataLoadedFromSelectedComponent(selectedComponent) ?? window.DataContext;
                }
            }
        }

        private object DataLoadedFromSelectedComponent(BaseComponent component)
        {
            // Returns null when Type is unset; otherwise the mapped JObject is converted to Type
            // by Json.NET.
            return Type != null ? UpdatePropertiesWithMapper(component)?.ToObject(Type) : null;
        }

        /// <summary>
        /// Used to claim control of properties from the custom entity and its children.
        /// </summary>
        private JObject UpdatePropertiesWithMapper(BaseComponent component)
        {
            var window = Window.GetWindow(this);
            if (window != null)
            {
                try
                {
                    var viewModel = component.GetViewModel();
                    if (viewModel != null)
                    {
                        // Each mapper below is constructed with jObject, while its result is
                        // written into newJObject.
                        var jObject = JObject.FromObject(component.GetViewModel());
                        var dictionary = component.GetChildrenByGuid();
                        var newJObject = JObject.FromObject(jObject);
                        // Mappers are found by simple class name among the types of the executing
                        // assembly only.
                        Type[] typelist = System.Reflection.Assembly.GetExecutingAssembly().GetTypes();

                        if (window.DataContext is IBritemexViewModel viewModelObject)
                        {
                            // Without mappers, the component's view model is returned unmapped.
                            if (viewModelObject.Mappers == null)
                            {
                                return jObject;
                            }

                            foreach (var mapperProperty in viewModelObject.Mappers)
                            {
                                if (string.IsNullOrEmpty(mapperProperty.Name))
                                {
                                    continue;
                                }

                                // The first type whose Name equals the mapper's Name is used;
                                // names that match no type are skipped.
                                var classType = typelist.FirstOrDefault(s => s.Name.Equals(mapperProperty.Name));
                                if (classType != null)
                                {
                                    // Needs a constructor taking the children dictionary, the
                                    // JObject and the property name. Without one, Activator
                                    // throws; the catch below shows a message and returns null.
                                    var attempt = Activator.CreateInstance(classType, dictionary, jObject,
                                        mapperProperty.PropertyName);
                                    // Instantiated types that are not BaseMapper are ignored.
                                    if (attempt is BaseMapper newObject)
                                    {
                                        var result = newObject.Update();
                                        // Update's result replaces the property named
                                        // PropertyName. For example, a mapper with PropertyName
                                        // "Beams" overwrites newJObject["Beams"].
                                        newJObject.SetValue(mapperProperty.PropertyName, JToken.FromObject(result));
                                    }
                                }
                            }

                            return newJObject;
                        }

                        // When the window's DataContext is not that interface, no mapping is done.
                        return JObject.FromObject(component.GetViewModel());
                    }

                    // Reached only when GetViewModel returned null; the method then returns null.
                    System.Windows.Forms.MessageBox.Show("No database file found for this selected component. ");
                }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show($"Error in UpdatePropertiesWithMapper. Message: {e}");
                    Console.WriteLine(e);
                }
            }

            return null;
        }

        private object DataLoadedFromApplied()
        {
            try
            {
                // The throw is caught below, which shows a second message and returns null.
                if (Type == null)
                {
                    System.Windows.Forms.MessageBox.Show("Type is empty. Set the Type property in the control.");
                    throw new Exception("Type is empty. Set the Type property in the control.");
                }

                // Sources are tried in order: applied data for the plugin, then an instance read
                // from file, then a new object.
                var attempt = _pluginName.GetViewModelFromAppliedData();
                if (attempt != null)
                {
                    // The round-trip through JObject converts whatever object came back into Type.
                    return JObject.FromObject(attempt).ToObject(Type);
                }

                if (this.GetInstanceFromFile(_pluginName) is JObject jObject1)
                {
                    return jObject1.ToObject(Type);
                }

                // Requires a parameterless constructor on Type; otherwise the exception is caught
                // and null is returned.
                attempt = Activator.CreateInstance(Type);
                if (attempt is IBritemexViewModel baseV)
                {
                    // A fresh instance that implements the view-model interface is validated
                    // before use.
                    baseV.Validate();
                    return baseV;
                }

                return attempt;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show($"Error in DataLoadedFromApplied. Message: {e}");
                Console.WriteLine(e);
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the data without assigning it to the window; as a side effect it also refreshes
        /// _pluginName.
        /// </summary>
        public object LoadData()
        {
            return GetDataContext();
        }
    }
}
