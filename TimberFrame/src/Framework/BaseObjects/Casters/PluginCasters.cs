namespace TimberFrame.Framework.BaseObjects.Casters
{
    /// <summary>The plug-in's casters that the panel's logics use on model parts.</summary>
    public class PluginCasters
    {
        public GeometryCaster GeometryCaster { get; } = new GeometryCaster();
    }
}
