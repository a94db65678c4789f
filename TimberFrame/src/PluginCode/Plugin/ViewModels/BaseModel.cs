namespace TimberFrame.PluginCode.Plugin.ViewModels
{
    /// <summary>What the settings know of the model around the wall.</summary>
    public class BaseModel
    {
        /// <summary>The identifier of the stud that hosts the electra (0: none).</summary>
        public int HostStudId { get; set; }
    }
}
