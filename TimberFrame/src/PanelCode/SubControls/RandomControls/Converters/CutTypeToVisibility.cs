/*
 * Maps a CutType to a WPF Visibility: only TrimLine shows the bound element, and every other cut
 * type collapses it.
 */
using System;
using System.Globalization;
using System.Windows;
using Fusion.UI;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums;

namespace TimberFrame.PanelCode.SubControls.RandomControls.Converters;

internal class CutTypeToVisibility : TwoWayValueConverter<CutType, Visibility>
{
    public override Visibility Convert(CutType value, object parameter, CultureInfo culture)
    {
        try
        {
            if (value == CutType.TrimLine)
            {
                return Visibility.Visible;
            }
        }
        catch
        {
            // ignored
        }

        // Reached for every cut type other than TrimLine, and also if the check throws, since that
        // exception is swallowed silently.
        return Visibility.Collapsed;
    }

    public override CutType ConvertBack(Visibility value, object parameter, CultureInfo culture)
    {
        // Converting back always throws, so only one-way bindings can use this converter.
        throw new NotSupportedException();
    }
}
