/*
 * Maps an ElectraPointType to a WPF Visibility for binding, so an element appears only for the
 * InsideBox point type and stays collapsed for every other point type.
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

public class PointTypeToVisibility : TwoWayValueConverter<ElectraPointType, Visibility>
{
    #region Overrides

    public override Visibility Convert(ElectraPointType value, object parameter, CultureInfo culture)
    {
        try
        {
            // A single exact match is checked, so TubeInside, TubeOutside and any other point type
            // all end at the Collapsed return below.
            if (value == ElectraPointType.InsideBox)
            {
                return Visibility.Visible;
            }
        }
        catch (Exception ex)
        {

            this.LogError("Error in Convert in PointTypeToVisibility",ex);
        }
        return Visibility.Collapsed;
    }

    public override ElectraPointType ConvertBack(Visibility value, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion
}
