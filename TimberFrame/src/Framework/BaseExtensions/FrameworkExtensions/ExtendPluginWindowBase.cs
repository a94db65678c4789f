using System.Collections.Generic;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberFrame.Framework.BaseFramework.Singletons;


namespace TimberFrame.Framework.BaseExtensions.FrameworkExtensions
{
    /// <summary>
    /// Extension methods on any object so a plugin window can call them on itself; the window
    /// argument is never read.
    /// </summary>
    public static class ExtendPluginWindowBase
    {
        /// <summary>
        /// GetComponent
        /// From window get the first selected component 
        /// </summary>
        /// <param name="window"></param>
        /// <returns>component</returns>

        public static Component GetComponent(this object window) 
        {
            // Reads the current selection in the open model, not anything held by the window.
            ModelObjectEnumerator selectedObjects = new ModelObjectSelector().GetSelectedObjects();
            while (selectedObjects.MoveNext())
            {
                // Returns the first Component in enumeration order and ignores any later ones;
                // null when no component is selected.
                if (selectedObjects.Current is Component component)
                  return component;
            }
            return null;
        }
        /// <summary>
        /// GetComponentList
        /// From window get the list of all selected Basecomponents
        /// </summary>
        /// <param name="window"></param>
        /// <returns>List of Basecomponents</returns>
        public static List<BaseComponent> GetComponentList(this object window)
        {
            // Returns an empty list, never null, when nothing matching is selected.
            List<BaseComponent> baseComponentList = new List<BaseComponent>();
            ModelObjectEnumerator selectedObjects = new ModelObjectSelector().GetSelectedObjects();
            while (selectedObjects.MoveNext())
            {
                if (selectedObjects.Current is BaseComponent component)
                    baseComponentList.Add(component);
            }
            return baseComponentList;
        }

        /// <summary>
        /// GetInstanceFromFile
        /// From window read the previously saved viewmodel from file.
        /// </summary>
        /// <param name="window"></param>
        /// <param name="pluginName"></param>
        /// <returns>object</returns>
        public static object GetInstanceFromFile(this object window, string pluginName)
        {
            // Reads the attribute set stored under the name "standard" for this plugin.
            FileReader readFile = new FileReader(pluginName, "standard");
            return readFile.ReadFile();
        }

        /// <summary>
        /// SaveViewModel
        /// Save the viewmodel to a static viewmodel based on the name of the plugin.
        /// </summary>
        /// <param name="window"></param>
        /// <param name="viewModel"></param>
        /// <param name="pluginName"></param>
        public static void SaveViewModel(this object window, object viewModel, string pluginName)
        {
            // The view model is stored keyed by plugin name.
            StaticViewModel.SetInstance(viewModel, pluginName);
        }
        /// <summary>
        /// GetViewModel
        /// From window get the saved static viewmodel based on the name of the plugin.
        /// </summary>
        /// <param name="window"></param>
        /// <param name="viewModel"></param>
        /// <param name="pluginName"></param>
        /// <returns>object</returns>
        public static object GetViewModel(this object window, object viewModel, string pluginName)
        {
            return StaticViewModel.GetInstance(pluginName);
        }
    }
}
