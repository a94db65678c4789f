/*
 * Keeps a master check box and every CustomCheckBox in the parent window in step. On load the
 * master shows whether all of them are checked, and checking or unchecking the master pushes that
 * state to each one. The boxes are looked up again on every call by walking the window's logical
 * tree, so when no parent window is found the list is empty and nothing changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Tekla.Structures.Dialog.UIControls;

namespace TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls
{
    public partial class AllCheckUncheckControl
    {
        public AllCheckUncheckControl()
        {
            InitializeComponent();
            Loaded += CheckBoxLoaded;

            // By default, when checking all tabs we will check this tab as well
            List<CustomCheckBox> children = GetCheckBox();
            foreach (CustomCheckBox child in children)
            {
                child.IsChecked = true;
            }
        }

        private void CheckBoxLoaded(object sender, RoutedEventArgs e)
        {
            List<CustomCheckBox> children = GetCheckBox();
            // A null (indeterminate) child counts as unchecked; with no children at all Any is
            // false, so the master ends up checked.
            AllCheckUncheckCheckBox.IsChecked = !children.Any(g => !(g.IsChecked.HasValue && g.IsChecked.Value));
        }

        private void AllCheckUncheckCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            List<CustomCheckBox> children = GetCheckBox();
            foreach (CustomCheckBox child in children)
            {
                child.IsChecked = true;
            }
        }

        private void AllCheckUncheckCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            List<CustomCheckBox> children = GetCheckBox();
            foreach (CustomCheckBox child in children)
            {
                child.IsChecked = false;
            }
        }

        private List<CustomCheckBox> GetCheckBox()
        {
            Window window = WpfControlUtil.GetParentWindow(this);
            if (window == null)
                return new List<CustomCheckBox>();

            List<CustomCheckBox>
                children = ComponentContext.GetCheckBoxes<CustomCheckBox>(window).ToList();
            return children;
        }
    }
}
