/*
 * Builds a text key from a vector's coordinates rounded to whole units and joined by dashes, e.g.
 * "12-5-0".
 */
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Extensions
{
    public static class ExtendVector3
    {
        public static string GetKey(this Vector3 vector)
        {
            return $"{vector.X.Round(0)}-{vector.Y.Round(0)}-{vector.Z.Round(0)}";
        }
    }
}
