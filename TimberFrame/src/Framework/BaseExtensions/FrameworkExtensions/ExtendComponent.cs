/*
 * Reads a component's stored setting through FileReader, keyed by the component's Name plus a
 * setting name, and returns the result as an untyped object for the caller to cast; one method
 * fixes the setting name, the other takes it as an argument.
 */
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Dialog;
using Tekla.Structures.Model.UI;
using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using Vector3 = Tekla.Common.Geometry.Vector3;

namespace TimberFrame.Framework.BaseExtensions.FrameworkExtensions;

public static class ExtendComponent
{
    /// <summary>
    /// Always loads the setting named "standard"; the file is looked up by the component name.
    /// </summary>
    public static object GetViewModelFromFileOrDefault(this Tekla.Structures.Model.BaseComponent component)
    {
        var reader = new FileReader(component.Name, "standard");
        return reader.ReadFile();
    }
    
    /// <summary>
    /// Called without a setting name, this builds the same FileReader as
    /// GetViewModelFromFileOrDefault and so gives the same result.
    /// </summary>
    public static object GetObjectFromSettingFile(this Tekla.Structures.Model.BaseComponent component, string settingName = "standard")
    {
        var reader = new FileReader(component.Name, settingName);
        return reader.ReadFile();
    }
}
