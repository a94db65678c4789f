// Stand-in for Fusion (the Tekla Structures UI framework): see README.
// Two view elements that XAML names: an overlay that hosts another window's content over the view,
// and the place where a published view is shown (given the view's name). Nothing is drawn here.
using System.Windows;

namespace Fusion.UI
{
    public class Overlay : FrameworkElement
    {
        /// <summary>What the overlay shows.</summary>
        public object Child { get; set; }

        /// <summary>The window that holds the overlay's content (none here).</summary>
        public Window Window { get; }
    }

    public class PublishedView : FrameworkElement
    {
        /// <summary>The name of the published view shown here.</summary>
        public string ViewName { get; set; }
    }
}
