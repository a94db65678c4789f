/*
 * Saves one view-model object per plugin as a line of JSON in a file under the open Tekla model's
 * folder, and reads it back. SetInstance truncates the file and writes a single DatabaseComponent
 * that wraps the view model and carries the fixed APPLIED_GUID as its undo value. GetInstance
 * scans the same file for the last line with that tag and returns its PluginModel. Both methods
 * build the path through GetDatabaseFilePath, which needs a connection to a running Tekla model
 * and creates the folder on first use.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;

namespace TimberFrame.Framework.BaseFramework.Singletons
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using Newtonsoft.Json;
    using Tekla.Structures.Model;
    using TimberFrame.Framework.BaseFramework.ExternalDatabase;

    public static class StaticViewModel
    {
        /// <summary>
        /// Written as UndoGuid so GetInstance can pick out saved entries; both methods must use
        /// this same value.
        /// </summary>
        private const string APPLIED_GUID = "dad54686-f50e-4c43-a2fc-d54e54c572c2";

        public static void SetInstance(object viewModel, string pluginName)
        {
            try
            {
                string filePath = GetDatabaseFilePath(pluginName);
                // The file name comes from Guid.Empty, so every call for the same plugin reads or
                // writes one file.
                string fullFilePath = Path.Combine(filePath, $"{Guid.Empty.ToString()}.britemex");

                //empty file before writing again
                using (var vs = File.Create(fullFilePath)) { };

                // Appending right after the truncation above leaves exactly one line in the file.
                using (StreamWriter file = File.AppendText(fullFilePath))
                {
                    string serializedComponent = JsonConvert.SerializeObject(
                        new DatabaseComponent
                        {
                            ComponentGuid = string.Empty,
                            UndoGuid = APPLIED_GUID, // Fake undo transaction for saving instead of closing form
                            PluginModel = viewModel
                        });

                    // GetInstance reads line by line, so the JSON must fit on one line, which
                    // SerializeObject's default unindented output gives.
                    file.WriteLine(serializedComponent);
                }
            }
            catch (Exception e)
            {
                // Failures are shown in a message box and not rethrown, so the caller cannot tell
                // a failed save from a successful one.
                MessageBox.Show($"Something went wrong in setting the viewmodel to a file. {e}");
            }
        }



        /// <summary>
        /// Returns null when the file does not exist or when no line contains the marker.
        /// </summary>
        public static object GetInstance(string pluginName)
        {
            string filePath = GetDatabaseFilePath(pluginName);
            string fullFilePath = Path.Combine(filePath, $"{Guid.Empty.ToString()}.britemex");
            if (File.Exists(fullFilePath))
            {
                // ReadLines streams the file, and LastOrDefault with the marker picks the newest
                // tagged line.
                var last = File.ReadLines(fullFilePath).LastOrDefault(line => line.Contains(StaticViewModel.APPLIED_GUID));

                if (last != null)
                {
                    var deserializedJson = (DatabaseComponent)JsonConvert.DeserializeObject<DatabaseComponent>(last);
                    // PluginModel is turned back into text and parsed as a JObject; a null
                    // PluginModel or a non-object value throws here, and nothing in this method
                    // catches it.
                    JObject pluginModelObject = JObject.Parse(deserializedJson.PluginModel.ToString());
                    var settings = (JToken)pluginModelObject;
                    // The target type is object, so no concrete view-model type is rebuilt here;
                    // callers must convert the result themselves.
                    return settings.ToObject(typeof(object));
                }
            }
            return null;
        }

        /// <summary>
        /// The folder is model path, then BritemexDatabase, then pluginName. It is created when
        /// absent.
        /// </summary>
        internal static string GetDatabaseFilePath(string pluginName)
        {
            // A new Model talks to the running Tekla instance, and GetInfo().ModelPath gives the
            // folder of the currently open model.
            Model model = new Model();

            // Get the ModelPath that the Feature is running in
            string modelPath = model.GetInfo().ModelPath;
            string projectDatabaseName = $"BritemexDatabase";
            string databasePath = Path.Combine(modelPath, projectDatabaseName, pluginName);
            if (!Directory.Exists(databasePath))
            {
                Directory.CreateDirectory(databasePath);
            }

            // Combining a single path returns it unchanged.
            return Path.Combine(new[] { databasePath });
        }
    }
}
