/*
 * An untyped WPF converter that shows an element when the bound value and the parameter convert to
 * the same integer. With an enum, it compares the enum's underlying number to the parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;

namespace TimberFrame.PanelCode.SubControls.PlateControls.Converters
{
    /// <summary>
    /// Return the visibility of the PlateType
    /// </summary>
    public class ObjectPlateToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
                return Visibility.Collapsed;

            // Both sides become integers, so the parameter must hold the numeric value rather than
            // a name; value 2 with parameter "2" gives Visible.
            int enumValue = System.Convert.ToInt32(value);
            int targetEnumValue = System.Convert.ToInt32(parameter);

            return enumValue == targetEnumValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
