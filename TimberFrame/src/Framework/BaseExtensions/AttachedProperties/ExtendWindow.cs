/*
 * Defines a PluginName attached string property that can be set on any WPF DependencyObject, for
 * example from XAML. Its default is an empty string.
 */
using System.Windows;

namespace TimberFrame.Framework.BaseExtensions.AttachedProperties;

public class ExtendWindow : DependencyObject
{
    public static readonly DependencyProperty PluginName = DependencyProperty.RegisterAttached(
        "PluginName", typeof(string), typeof(ExtendWindow), new PropertyMetadata(""));

    public static string GetPluginName(DependencyObject d)
    {
        return (string)d.GetValue(PluginName);
    }

    public static void SetPluginName(DependencyObject d, string value)
    {
        d.SetValue(PluginName, value);
    }
}
