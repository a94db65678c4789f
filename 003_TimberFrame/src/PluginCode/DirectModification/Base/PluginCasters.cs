using TimberFrame.Framework.BaseObjects.Casters;

namespace TimberFrame.PluginCode.DirectModification.Base
{
    /// <summary>The plug-in's casters that the panel's logics use on model parts.</summary>
    public class PluginCasters
    {
        public GeometryCaster GeometryCaster { get; } = new GeometryCaster();
    }
}
