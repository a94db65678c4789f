namespace TimberFrame.Framework.BaseFramework.ExternalDatabase
{
    /// <summary>
    /// One line of a plug-in database file: the view model of a component at one undo step.
    /// </summary>
    public class DatabaseComponent
    {
        public string ComponentGuid { get; set; }

        public string UndoGuid { get; set; }

        public object PluginModel { get; set; }
    }
}
