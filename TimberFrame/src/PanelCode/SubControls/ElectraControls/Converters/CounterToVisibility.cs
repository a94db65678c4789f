/*
 * Turns an integer counter into a WPF Visibility for binding, so an element is shown only while
 * the counter is above zero.
 */
#region

using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using Fusion.UI;
using Britemex.Logger.BaseLogger.Extensions;

#endregion

namespace TimberFrame.PanelCode.SubControls.ElectraControls.Converters;

public class CounterToVisibility : TwoWayValueConverter<int, Visibility>
{
    #region Overrides

    public override Visibility Convert(int value, object parameter, CultureInfo culture)
    {
        try
        {
            // Only strictly positive values show the element: 3 gives Visible, while 0 and -2 both
            // fall through to Collapsed.
            if (value > 0)
            {
                return Visibility.Visible;
            }
        }
        catch (Exception ex)
        {

            this.LogError("Error in Convert in CounterToVisibility",ex);
        }
        return Visibility.Collapsed;
    }

    public override int ConvertBack(Visibility value, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion
}
