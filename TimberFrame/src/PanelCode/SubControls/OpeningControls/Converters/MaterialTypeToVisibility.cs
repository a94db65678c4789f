/*
 * Value converter that collapses an element when the bound material type is Timber and shows it
 * for every other MaterialType value. Converting back is not supported.
 */
using Fusion.UI;
using System;
using System.Windows;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;

namespace TimberFrame.PanelCode.SubControls.OpeningControls.Converters
{
    public class MaterialTypeToVisibility : TwoWayValueConverter<MaterialType, Visibility>
    {
        public override Visibility Convert(MaterialType value, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == MaterialType.Timber)
                {
                    return Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Convert in MaterialTypeToVisibility", ex);
            }

            // Any material other than Timber ends here and is shown, including values outside the
            // enum's named members.
            return Visibility.Visible;
        }

        public override MaterialType ConvertBack(Visibility value, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
