using System.Drawing;

namespace TimberFrame.Properties
{
    /// <summary>
    /// The images of the toolbars, embedded next to this file (apply.png is a blank placeholder).
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap apply => new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("TimberFrame.Properties.apply.png"));
    }
}
