/*
 * Maps an ObjectType to a WPF Visibility for binding, showing an element only for object types
 * that include a cut and collapsing it for every other type.
 */
#region

using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using Fusion.UI;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums;
using Britemex.Logger.BaseLogger.Extensions;

#endregion

namespace TimberFrame.PanelCode.SubControls.ElectraControls.Converters;

public class ObjectTypeToVisibility : TwoWayValueConverter<ObjectType, Visibility>
{
    #region Overrides

    public override Visibility Convert(ObjectType value, object parameter, CultureInfo culture)
    {
        try
        {
            // Cut and PartAndCut are the only values that show the element; every other ObjectType
            // value falls through to the Collapsed return below.
            if (value is ObjectType.Cut or ObjectType.PartAndCut)
            {
                return Visibility.Visible;
            }
        }
        catch (Exception ex)
        {

            this.LogError("Error in Convert in ObjectTypeToVisibility",ex);
        }
        return Visibility.Collapsed;
    }

    public override ObjectType ConvertBack(Visibility value, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion
}
