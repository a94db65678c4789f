/*
 * Declares a string attached property, PluginName, that any DependencyObject can carry, defaulting
 * to an empty string, with the static Get and Set pair that XAML uses to read and assign it.
 */
using System.Windows;

namespace TimberDimensions.Framework.BaseExtensions.AttachedProperties
{
    public class ExtendWindow : DependencyObject
    {
        public static readonly DependencyProperty PluginName =
            DependencyProperty.RegisterAttached("PluginName",typeof(string), typeof(ExtendWindow), new PropertyMetadata(""));

        public static string GetPluginName(DependencyObject d)
        {
            return (string)d.GetValue(PluginName);
        }
        public static void SetPluginName(DependencyObject d, string value)
        {
            d.SetValue(PluginName, value);
        }

    }
}
