using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseFramework.Singletons;

namespace TimberFrame.Framework.BaseFramework.ExternalDatabase
{
    /// <summary>
    /// Stores the view model of each component as JSON lines in
    /// &lt;model&gt;/BritemexDatabase/&lt;plug-in name&gt;/&lt;component GUID&gt;.britemex; the last line
    /// is the current one. A component that is not inserted yet has the empty GUID, the file of the
    /// settings applied in the dialog.
    /// </summary>
    public static class DatabaseExtensions
    {
        /// <summary>The current view model of the component (a JObject), or null when none is stored.</summary>
        public static object GetViewModel(this BaseComponent component)
        {
            return ReadLast(GetFilePath(component.Name, component.Identifier.GUID));
        }

        /// <summary>The settings last applied in the plug-in's dialog (as StaticViewModel keeps them), or null.</summary>
        public static object GetViewModelFromAppliedData(this string pluginName)
        {
            return StaticViewModel.GetInstance(pluginName);
        }

        /// <summary>Adds the view model as a new undo step of the component.</summary>
        public static void AppendLineToDatabase(this BaseComponent component, object viewModel)
        {
            var line = JsonConvert.SerializeObject(new DatabaseComponent
            {
                ComponentGuid = component.Identifier.GUID.ToString(),
                UndoGuid = Guid.NewGuid().ToString(),
                PluginModel = viewModel
            });
            File.AppendAllText(GetFilePath(component.Name, component.Identifier.GUID), line + Environment.NewLine);
        }

        public static void UpdateDatabase(this BaseComponent component, object viewModel)
        {
            component.AppendLineToDatabase(viewModel);
        }

        private static object ReadLast(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            var last = File.ReadLines(filePath).LastOrDefault(line => !string.IsNullOrWhiteSpace(line));
            return last == null ? null : JsonConvert.DeserializeObject<DatabaseComponent>(last)?.PluginModel as JObject;
        }

        private static string GetFilePath(string pluginName, Guid componentGuid)
        {
            return Path.Combine(StaticViewModel.GetDatabaseFilePath(pluginName), $"{componentGuid}.britemex");
        }
    }
}
