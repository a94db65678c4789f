/*
 * A check box that starts checked and is skipped by Tab, with an Attribute string property, empty
 * by default, naming the JSON path of the data-context property it selects.
 */
using System.Windows;
using System.Windows.Controls;

namespace TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls
{
    public class CustomCheckBox : CheckBox
    {
        public CustomCheckBox()
        {
            IsChecked = true;
            IsTabStop = false;
        }

        public string Attribute
        {
            get => (string)GetValue(AttributeProperty);
            set => SetValue(AttributeProperty, value);
        }

        public static readonly DependencyProperty AttributeProperty =
            DependencyProperty.Register("Attribute", typeof(string), typeof(CustomCheckBox), new PropertyMetadata(""));
    }
}
