/*
 * Finds a CustomCheckBox two levels down the logical tree of a user control of type T, but only
 * when the given property on that control has a binding. Returns null when the object is not a T,
 * the property is unbound, or no grandchild is a CustomCheckBox.
 */
using System.Windows;
using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;

namespace TimberFrame.Framework.BaseFramework.StaticHelpers
{
    public static class ChildControlHelper<T> where T : System.Windows.Controls.UserControl
    {
        public static CustomCheckBox GetBindingProperty(DependencyObject dependencyObject, DependencyProperty property)
        {
            T myChildControl = dependencyObject as T;
            if (myChildControl != null)
            {
                // The binding is not used beyond this null test; it only decides whether the
                // search runs.
                var getbinding = System.Windows.Data.BindingOperations.GetBinding(myChildControl, property);

                if (getbinding != null)
                {

                    var children = LogicalTreeHelper.GetChildren(dependencyObject);
                    // Only grandchildren are searched: direct children and deeper levels are never
                    // tested, and the first match in logical-tree order is returned.
                    foreach (var child1 in children)
                    {
                        var getchild1 = child1 as DependencyObject;
                        if (getchild1 != null)
                        {
                            var getchildren = LogicalTreeHelper.GetChildren(getchild1);
                            foreach (var child in getchildren)
                            {

                                var customCheckBox = child as CustomCheckBox;

                                if (customCheckBox != null)
                                {
                                    return customCheckBox;
                                }
                            }
                        }



                    }
                }



            }
            return null;
        }
    }
}
