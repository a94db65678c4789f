using System;
using System.Globalization;
using System.Windows;
using Fusion.UI;

namespace TimberFrame.Framework.BaseFramework.Controls.PanelControls.Converters
{
    /// <summary>
    /// If the value is not empty, it will make the parent visible. Else it will collapse the parent. 
    /// </summary>
    public class LengthToVisibilityConverter : TwoWayValueConverter<string, Visibility>
    {
        public override Visibility Convert(string value, object? parameter, CultureInfo? culture)
        {
            // The Length check is redundant after IsNullOrEmpty; null, empty and non-empty strings
            // give Collapsed, Collapsed and Visible.
            if (!string.IsNullOrEmpty(value) && value.Length > 0)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public override string ConvertBack(Visibility value, object? parameter, CultureInfo? culture)
        {
            // One-way only; binding back throws.
            throw new NotSupportedException();
        }
    }
}
