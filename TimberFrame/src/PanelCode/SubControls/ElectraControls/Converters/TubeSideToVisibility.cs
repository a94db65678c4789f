/*
 * Maps an ElectraTubeSide to a WPF Visibility for binding, hiding an element only when no tube
 * side is set.
 */
#region

using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using Fusion.UI;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Enums;
using Britemex.Logger.BaseLogger.Extensions;

#endregion

namespace TimberFrame.PanelCode.SubControls.ElectraControls.Converters;

public class TubeSideToVisibility : TwoWayValueConverter<ElectraTubeSide, Visibility>
{
    #region Overrides

    public override Visibility Convert(ElectraTubeSide value, object parameter, CultureInfo culture)
    {
        try
        {
            // Unlike the other converters here, the default is Visible: None is the only value
            // that collapses, and every other tube side, as well as the path after a caught
            // exception, reaches the Visible return.
            if (value == ElectraTubeSide.None)
            {
                return Visibility.Collapsed;
            }

        }
        catch (Exception ex)
        {

            this.LogError("Error in Convert in TubeSideToVisibility",ex);
        }
        return Visibility.Visible;
    }

    public override ElectraTubeSide ConvertBack(Visibility value, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion
}
