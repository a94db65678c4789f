/*
 * Shows an element only when the bound ObjectPlateType is ProfileHorizontal and collapses it for
 * every other plate type. The converter parameter is ignored. It plugs into WPF bindings through
 * the TwoWayValueConverter base. ConvertBack throws NotSupportedException, so it suits one-way
 * bindings only.
 */
using System;
using System.Globalization;
using System.Windows;
using Fusion.UI;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;

namespace TimberFrame.PanelCode.SubControls.PlateControls.Converters
{
    /// <summary>
    /// Converts the PlateType to Visibility For the Horizontal Profile
    /// </summary>
    public class HorizontalProfileToVisibility : TwoWayValueConverter<ObjectPlateType, Visibility>
    {
        public override Visibility Convert(ObjectPlateType value, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == ObjectPlateType.ProfileHorizontal)
                {
                    return Visibility.Visible;
                }
            }
            catch (Exception e)
            {
                // Any exception is logged, and the element falls back to Collapsed.
                this.LogError("Error in Convert in HorizontalProfileToVisibility", e);
            }
            return Visibility.Collapsed;
        }

        public override ObjectPlateType ConvertBack(Visibility value, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
