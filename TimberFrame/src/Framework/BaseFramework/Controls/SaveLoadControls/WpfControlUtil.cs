/*
 * Recursively walks up the visual tree from a child and returns the first Window ancestor, or null
 * when the root is reached without one.
 */
using System.Windows;
using System.Windows.Media;

namespace TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls
{
    public class WpfControlUtil
    {
        public static Window GetParentWindow(DependencyObject child)
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null) return null;

            return parentObject is Window parent ? parent : GetParentWindow(parentObject);
        }
    }
}
