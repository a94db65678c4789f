/*
 * Exposes the embedded apply bitmap resource as a static property.
 */
using System.Drawing;
using TimberFrame.Properties;

namespace TimberFrame.Framework.BaseDirectModification.Images
{
    public static class ImageFromResource
    {
        public static Bitmap Apply => Resources.apply;
    }
}
