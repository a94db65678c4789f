/*
 * Maps a string to a width for one-way binding: any non-empty string gives 40 and a null or empty
 * one gives 0, so "A" becomes 40. Converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using Fusion.UI;

namespace TimberFrame.Framework.BaseFramework.Controls.PanelControls.Converters
{
    public class LengthToWidthConverter : TwoWayValueConverter<string, double>
    {
        public override double Convert(string value, object? parameter, CultureInfo? culture)
        {
            if (!string.IsNullOrEmpty(value) && value.Length > 0)
            {
                return 40;
            }
            
            return 0;
        }

        public override string ConvertBack(double value, object? parameter, CultureInfo? culture)
        {
            throw new NotSupportedException();
        }
    }
}
