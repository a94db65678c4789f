/*
 * Exposes the embedded apply bitmap from project resources as a static property.
 */
using System.Drawing;

namespace TimberFrame.PluginCode.DirectModification.Toolbars
{
    public class ImagesFromResources
    {
        public static Bitmap Apply => Properties.Resources.apply;
    }
}
