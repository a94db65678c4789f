/*
 * Finds a CustomCheckBox two logical-tree levels below a control of type T, but only when the
 * given dependency property on that control is data-bound.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TimberDimensions.Framework.BaseFramework.Controls.SaveLoadControls;

namespace TimberDimensions.Framework.BaseFramework.StaticHelpers;

/// <summary>
///     This class is used to get the custom checkbox from the child control
/// </summary>
public static class ChildControlHelper<T> where T : UserControl
{
    public static CustomCheckBox? GetBindingProperty(DependencyObject dependencyObject,
        DependencyProperty property)
    {
        // The binding is only checked for presence; a non-T object or an unbound property yields
        // null.
        if (dependencyObject is not T control) return null;
        var binding = BindingOperations.GetBinding(control, property);
        if (binding == null) return null;
        var children = LogicalTreeHelper.GetChildren(dependencyObject);
        foreach (var child in children)
        {
            if (child is not DependencyObject dependencyChild) continue;
            var grandChildren = LogicalTreeHelper.GetChildren(dependencyChild);
            // Only grandchildren are searched, so a checkbox that is a direct child, or sits
            // deeper, is not found; the first match wins.
            foreach (var grandChild in grandChildren)
            {
                if (grandChild is CustomCheckBox customCheckBox) return customCheckBox;
            }
        }

        return null;
    }
}
