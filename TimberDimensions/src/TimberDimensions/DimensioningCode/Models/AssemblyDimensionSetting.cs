/*
 * Loads the stanchion dimension settings from a JSON attribute file and, when that file is not
 * found, writes the defaults to the model's attributes folder. LoadSetting never throws: read
 * errors, write errors and null results all end in a fresh default instance.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberDimensions.DimensioningCode.Models
{
    /// <summary>
    /// Setting class for Document setting file called tekniq_assembly_dimension.json.
    /// The StanchionDimLineName is the name of the dimension line that is used for the stanchions.
    /// The StanchionSide is the side of the assembly where the stanchions are dimensioned from.
    /// </summary>
    public class AssemblyDimensionSetting
    {
        public string StanchionDimLineName { get; set; }
        public StanchionSide StanchionSide { get; set; }
        
        /// <summary>
        /// Returns a new instance on each call, so callers can change it without affecting others:
        /// line name "standard", stanchions dimensioned from the bottom.
        /// </summary>
        public static AssemblyDimensionSetting GetDefault()
        {
            return new AssemblyDimensionSetting()
            {
                StanchionDimLineName = "standard",
                StanchionSide = StanchionSide.Bottom
            };
        }
        
        /// <summary>
        /// Load the setting from the json file.
        /// </summary>
        /// <returns>AssemblyDimensionSetting</returns>
        public static AssemblyDimensionSetting LoadSetting()
        {
            try
            {
                var fileInfo = EnvironmentFiles.GetAttributeFile("tekniq_assembly_dimension.json");
                if (fileInfo != null)
                {
                    using (StreamReader file = File.OpenText(fileInfo.FullName))
                    {
                        var serializer = new JsonSerializer();
                        // A file whose content deserializes to null is not treated as an error;
                        // control falls through to the default return without rewriting the file.
                        var settings = (AssemblyDimensionSetting)serializer.Deserialize(file, typeof(AssemblyDimensionSetting));
                        if (settings != null)
                        {
                            return settings;
                        }
                    }
                }
                else
                {
                    // Reached only when no file is found: the defaults are written indented under
                    // the model path's attributes folder, yet the method still returns a new
                    // default rather than this instance. File.CreateText overwrites any existing
                    // file at that path.
                    var defaultSetting = AssemblyDimensionSetting.GetDefault();
                    var model = new Model();
                    var modelpath = model.GetInfo().ModelPath;
                    var filePath = System.IO.Path.Combine(modelpath, "attributes", "tekniq_assembly_dimension.json");
                    using (StreamWriter file = File.CreateText(filePath))
                    {
                        var serializer = new JsonSerializer();
                        serializer.Formatting = Formatting.Indented;
                        serializer.Serialize(file, defaultSetting);
                    }
                }
                
            }
            catch (System.Exception exc)
            {
                exc.LogError("Error in LoadSetting in AssemblyDimensionSetting", exc);
            }
            // Reached after a write, a null deserialization or any logged exception.
            return AssemblyDimensionSetting.GetDefault();
        }
    }
}
