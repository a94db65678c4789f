/*
 * Value converter that shows an element only when the bound window type is Door and collapses it
 * for every other WindowType value. Converting back is not supported.
 */
using Fusion.UI;
using System;
using System.Windows;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;

namespace TimberFrame.PanelCode.SubControls.OpeningControls.Converters
{
    public class WindowTypeToVisbility : TwoWayValueConverter<WindowType, Visibility>
    {
        public override Visibility Convert(WindowType value, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if(value == WindowType.Door)
                {
                    return Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Convert in WindowTypeToVisbility", ex);
            }

            // Every window type other than Door ends here, so the element stays hidden.
            return Visibility.Collapsed;
        }

        public override WindowType ConvertBack(Visibility value, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
