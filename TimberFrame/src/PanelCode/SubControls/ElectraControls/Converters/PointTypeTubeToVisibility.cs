/*
 * Maps an ElectraPointType to a WPF Visibility for binding, showing an element only for the tube
 * point types and collapsing it otherwise.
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

public class PointTypeTubeToVisibility : TwoWayValueConverter<ElectraPointType, Visibility>
{
    #region Overrides

    public override Visibility Convert(ElectraPointType value, object parameter, CultureInfo culture)
    {
        try
        {
            // TubeInside and TubeOutside are the only point types that show the element;
            // InsideBox, for example, falls through to Collapsed, the opposite of what
            // PointTypeToVisibility returns for it.
            if (value is ElectraPointType.TubeInside or ElectraPointType.TubeOutside)
            {
                return Visibility.Visible;
            }
        }
        catch (Exception ex)
        {

            this.LogError("Error in Convert in PointTypeTubeToVisibility",ex);
        }
        return Visibility.Collapsed;
    }

    public override ElectraPointType ConvertBack(Visibility value, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion
}
