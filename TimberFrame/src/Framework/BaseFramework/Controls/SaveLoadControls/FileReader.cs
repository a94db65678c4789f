using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using Tekla.Structures.Dialog.UIControls;
using TimberFrame.Framework.BaseFramework.Interfaces;

namespace TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;

/// <summary>
/// Generic conversion of stored string to a certain view model type.
/// </summary>
/// <typeparam name="T"></typeparam>
public class FileReader<T> where T : IBritemexViewModel, new()
{
    private readonly string _fileName;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="fileName">Name of the file to be saved/loaded (without extension).</param>
    public FileReader(string fileName)
    {
        // The ".britemex.json" suffix is added here, so callers pass the name without it.
        _fileName = fileName + ".britemex.json";
    }

    /// <summary>
    /// Reads the determined file, and attempts to convert it to a view model instance.
    /// </summary>
    /// <returns></returns>
    public T ReadFile()
    {
        // The named file is looked up first, then "standard." plus the name. When neither is found
        // the path is empty and File.Exists returns false.
        string filePath = GetFileBySettingName();

        if (!File.Exists(filePath))
        // If the file does not exist, return the default model.
        {
            // Only the default model is validated; a model read from a file is returned as it was
            // deserialized.
            T model = new T();
            model.Validate();
            return model;
        }


        string json = File.ReadAllText(filePath);
        // Invalid JSON throws, and a file holding the literal "null" returns null.
        T convertValue = JsonConvert.DeserializeObject<T>(json);
        return convertValue;
    }



    private string GetFileBySettingName()
    {
        List<string> searchDirectories = InitializeAttributeFileDirectories();

        FileInfo file = EnvironmentFiles.GetAttributeFile(searchDirectories, _fileName);
        return file != null ? file.FullName : GetStandardFile();
    }

    private string GetStandardFile()
    {
        List<string> searchDirectories = InitializeAttributeFileDirectories();

        FileInfo file = EnvironmentFiles.GetAttributeFile(searchDirectories, "standard." + _fileName);
        return file != null ? file.FullName : string.Empty;
    }

    /// <summary>
    /// Get the directories to search determined files.
    /// </summary>
    /// <returns></returns>
    private static List<string> InitializeAttributeFileDirectories()
    {
        return EnvironmentFiles.GetStandardPropertyFileDirectories();
    }
}

/// <summary>
/// A basic Json save loader handler.
/// This version is not generic, but rather deserializes the file into an untyped object.
/// </summary>
public class FileReader
{
    private readonly string _settingName;
    private readonly string _fileName;

    /// <summary>
    /// settingName picks the prefix used for the fallback file, which is "standard." unless another
    /// is given.
    /// </summary>
    public FileReader(string fileName, string settingName = "standard")
    {
        _settingName = settingName;
        _fileName = fileName + ".britemex.json";
    }

    public object ReadFile()
    {
        string filePath = GetFileBySettingName();
        if (!File.Exists(filePath))
        {
            // When no file is found, null is returned instead of a default object.
            return null;

        }

        string json = File.ReadAllText(filePath);
        // Without a target type, Json.NET gives a JToken tree, or a plain value.
        object convertValue = JsonConvert.DeserializeObject<object>(json);

        return convertValue;
    }


    private string GetFileBySettingName()
    {
        List<string> searchDirectories = InitializeAttributeFileDirectories();

        FileInfo file = EnvironmentFiles.GetAttributeFile(searchDirectories, _fileName);
        return file != null ? file.FullName : GetStandardFile();
    }

    private string GetStandardFile()
    {
        List<string> searchDirectories = InitializeAttributeFileDirectories();

        FileInfo file = EnvironmentFiles.GetAttributeFile(searchDirectories, _settingName + "." + _fileName);
        return file != null ? file.FullName : string.Empty;
    }

    /// <summary>
    /// Get the directories to search determined files.
    /// </summary>
    /// <returns></returns>
    private static List<string> InitializeAttributeFileDirectories()
    {
        return EnvironmentFiles.GetStandardPropertyFileDirectories();
    }
}
