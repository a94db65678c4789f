/*
 * Maps a string to Visibility: null or empty gives Collapsed, and any other string, for example
 * "a", gives Visible. ConvertBack throws, so the converter works in one direction only.
 */
using System;
using System.Globalization;
using System.Windows;
using Fusion.UI;

namespace TimberDimensions.Framework.BaseFramework.Controls.PanelControls.Converters
{
    public class LengthToVisibilityConverter: TwoWayValueConverter<string, Visibility>
    {
        public override Visibility Convert(string value, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value) ? Visibility.Collapsed :
                !string.IsNullOrEmpty(value) && value.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public override string ConvertBack(Visibility value, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
