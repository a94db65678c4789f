/*
 * Maps a CopyDirection to a WPF Visibility for bindings: None collapses the bound element, and
 * every other direction shows it.
 */
using System;
using System.Globalization;
using System.Windows;
using Fusion.UI;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode.SubControls.RandomControls.Converters;

public class CopyDirectionToVisibility : TwoWayValueConverter<CopyDirection, Visibility>
{
    public override Visibility Convert(CopyDirection value, object parameter, CultureInfo culture)
    {
        try
        {
            if (value == CopyDirection.None)
            {
                return Visibility.Collapsed;
            }
        }
        catch (Exception e)
        {
            // After an exception is logged, control falls through, so the element is shown.
            this.LogError("Error in Convert in CopyDirectionToVisibility", e);
        }

        return Visibility.Visible;
    }

    public override CopyDirection ConvertBack(Visibility value, object parameter, CultureInfo culture)
    {
        // Converting back always throws, so only one-way bindings can use this converter.
        throw new NotSupportedException();
    }
}
