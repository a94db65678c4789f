/*
 * Maps a string to a width: null or empty gives 0.0, and any other string gives 40. ConvertBack
 * throws, so only one-way bindings can use it.
 */
using System;
using System.Globalization;
using Fusion.UI;

namespace TimberDimensions.Framework.BaseFramework.Controls.PanelControls.Converters
{
    public class LengthToWidthConverter : TwoWayValueConverter<string, double>
    {
        public override double Convert(string value, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value) ? 0.0 :
                !string.IsNullOrEmpty(value) && value.Length > 0 ? 40 : 0.0;
        }

        public override string ConvertBack(double value, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
