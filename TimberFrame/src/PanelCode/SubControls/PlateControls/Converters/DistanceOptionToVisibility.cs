/*
 * Maps a DistanceOption to a Visibility for WPF bindings. The converter parameter chooses which
 * option should show the element: 1 for ByDistances, 2 for ByDistanceWithRest and 3 for
 * ByTargetDistance. The element collapses on a mismatch, a missing parameter or a parameter that
 * is not an integer. ConvertBack throws, so only one-way bindings fit.
 */
using System;
using System.Globalization;
using System.Windows;
using Fusion.UI;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.Enums;

namespace TimberFrame.PanelCode.SubControls.PlateControls.Converters
{
    /// <summary>
    /// Returns a Visibility value based on the DistanceOption and the parameter
    /// </summary>
    public class DistanceOptionToVisibility : TwoWayValueConverter<DistanceOption, Visibility>
    {
        public override Visibility Convert(DistanceOption value, object parameter, CultureInfo culture)
        {
            try
            {
                if (parameter == null)
                {
                    return Visibility.Collapsed;
                }

                // The parameter is parsed from its string form, so both a XAML "2" and a boxed int
                // 2 work. ByDistances with parameter 2 matches no branch and falls through to
                // Collapsed.
                if (int.TryParse(parameter.ToString(), out int targetMode))
                {
                    if (value == DistanceOption.ByDistances && targetMode == 1)
                    {
                        return Visibility.Visible;
                    }
                    else if (value == DistanceOption.ByDistanceWithRest && targetMode == 2)
                    {
                        return Visibility.Visible;
                    }
                    else if (value == DistanceOption.ByTargetDistance && targetMode == 3)
                    {
                        return Visibility.Visible;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so a failed conversion hides the element
                // instead of propagating into the binding.
                this.LogError("Error in Convert in DistanceOptionToVisibility", e);
            }
            return Visibility.Collapsed;
        }

        public override DistanceOption ConvertBack(Visibility value, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
