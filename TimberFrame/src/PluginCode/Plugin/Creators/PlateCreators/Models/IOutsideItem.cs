namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models
{
    /// <summary>
    /// An item of the outside sheathing.
    /// </summary>
    public interface IOutsideItem
    {
    }
}
