/*
 * Reads the assembly dimension setting from its JSON attribute file and falls back to fixed
 * defaults (line name standard, side Bottom). The return depends on the case. A parsed file
 * returns its values. A file that parses to null returns defaults and leaves the file as it is. No
 * file returns defaults after writing a default file into the open model's attributes folder. Any
 * exception is logged and also yields defaults.
 */
using Newtonsoft.Json;
using Tekla.Structures.Dialog.UIControls;
using System;
using System.IO;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.DashboardCode.DrawingControls.Models
{
    /// <summary>
    /// Stored as JSON in britemex_assembly_dimension.json. Property names are the JSON keys, so
    /// renaming one drops its stored value on load.
    /// </summary>
    public class AssemblyDimensionSetting
    {
        public string StanchionDimLineName { get; set; }
        /// <summary>
        /// The default JsonSerializer stores an enum as its number, so reordering StanchionSide
        /// members changes what stored files mean.
        /// </summary>
        public StanchionSide StanchionSide { get; set; }

        public static AssemblyDimensionSetting GetDefault()
        {
            return new AssemblyDimensionSetting
            {
                StanchionDimLineName = "standard",
                StanchionSide = StanchionSide.Bottom
            };
        }

        public static AssemblyDimensionSetting LoadSetting()
        {
            try
            {
                // A null result means the file was not found in the environment's attribute
                // locations, which takes the else branch that creates it.
                var attributefile = EnvironmentFiles.GetAttributeFile("britemex_assembly_dimension.json");
                if (attributefile != null)
                {
                    using (StreamReader file = File.OpenText(attributefile.FullName))
                    {
                        var serializer = new JsonSerializer();
                        var setting = (AssemblyDimensionSetting) serializer.Deserialize(file, typeof(AssemblyDimensionSetting));
                        // A file that deserializes to null, for example an empty one, falls
                        // through to the default at the end without being rewritten.
                        if (setting != null)
                        {
                            return setting;
                        }
                    }
                }
                else
                {
                    // This default is only written to disk. The value returned is a second, equal
                    // default built at the end of the method.
                    var setting = GetDefault();
                    Model model = new Model();
                    string modelPath = model.GetInfo().ModelPath;
                    string attributeFile = Path.Combine(modelPath, "attributes", "britemex_assembly_dimension.json");
                    using (StreamWriter file = File.CreateText(attributeFile))
                    {
                        var serializerSettings = new JsonSerializer() { Formatting = Formatting.Indented };
                        serializerSettings.Serialize(file, setting);
                    }
                }
            }
            catch (Exception e) { e.LogError("Error in LoadSetting in AssemblyDimensionSetting", e); }
            return GetDefault();
        }
    }
}
