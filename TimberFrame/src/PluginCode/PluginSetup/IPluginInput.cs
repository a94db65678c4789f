namespace TimberFrame.PluginCode.PluginSetup
{
    /// <summary>
    /// The picked input of the plug-in.
    /// </summary>
    public interface IPluginInput
    {
    }
}
