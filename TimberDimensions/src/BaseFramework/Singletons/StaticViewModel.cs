/*
 * Persists a plugin's view model as one JSON line in a per-plugin folder under the current Tekla
 * model, and reads it back. SetInstance empties the file and writes a single DatabaseComponent
 * record tagged with APPLIED_GUID in UndoGuid. GetInstance looks for the last line carrying that
 * tag. Both methods build the same path through GetDatabaseFilePath.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TimberDimensions.Framework.BaseFramework.ExternalDatabase;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Component = Tekla.Structures.Model.Component;

namespace TimberDimensions.Framework.BaseFramework.Singletons;

public static class StaticViewModel
{
    /// <summary>
    /// Marker written into UndoGuid; GetInstance selects lines by a plain substring match on this
    /// text.
    /// </summary>
    private const string APPLIED_GUID = "dad54686-f50e-4c43-a2fc-d54e54c572c2";
    public static void SetInstance(object viewModel, string pluginName)
    {
        try
        {
            var path = GetDatabaseFilePath(pluginName);
            // The file name is fixed, so every call for the same plugin reuses one file.
            var fullPath = Path.Combine(path, $"{Guid.Empty}.britemex");
            
            // Create the file, emptying it if it already exists
            using (var fs = File.Create(fullPath)) { }

            // Append the text to the file
            using (StreamWriter sw = File.AppendText(fullPath))
            {
                // Newtonsoft serializes with default settings here, so the saved JSON holds the
                // view model's data but no type name.
                var json = JsonConvert.SerializeObject(new DatabaseComponent()
                {
                    ComponentGuid = string.Empty,
                    UndoGuid = APPLIED_GUID,
                    PluginModel = viewModel
                });
                sw.WriteLine(json);
            }
        }
        catch (Exception e)
        {
            // Any failure is shown to the user and swallowed, so the caller gets no exception.
            MessageBox.Show($"Something went wrong in setting the viewmodel to a file. {e}");
        }
    }

    public static object? GetInstance(string pluginName)
    {
        var path = Path.Combine(GetDatabaseFilePath(pluginName), $"{Guid.Empty}.britemex");
        if (File.Exists(path))
        {
            // Every line that contains the marker qualifies, and the last such line wins.
            var lastLine = File.ReadLines(path).LastOrDefault(line => line.Contains(APPLIED_GUID));
            if (lastLine != null)
            {
                var databaseComponent = JsonConvert.DeserializeObject<DatabaseComponent>(lastLine);
                // PluginModel is turned back into text and re-parsed with JObject.Parse, which
                // throws if that text is not a JSON object; the result is untyped, and exceptions
                // here are not caught.
                var pluginModel = JObject.Parse(databaseComponent.PluginModel.ToString());
                return pluginModel.ToObject<object>();
            }
        }

        return null;
    }
    
    // Method to get the database folder path
    private static string GetDatabaseFilePath(string pluginName)
    {
        // The folder is BritemexDatabase/<pluginName> under the current model folder and is
        // created on demand.
        var model = new Model();
        var modelPath = model.GetInfo().ModelPath;
        var databasePath = Path.Combine(modelPath, "BritemexDatabase", pluginName);
        if (!Directory.Exists(databasePath))
        {
            Directory.CreateDirectory(databasePath);
        }
        
        return Path.Combine(databasePath);
    }
}
