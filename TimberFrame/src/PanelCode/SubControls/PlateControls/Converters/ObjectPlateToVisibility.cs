/*
 * Maps an ObjectPlateType to a Visibility, where an integer converter parameter names a group of
 * plate types: 0 for Plate, 1 for horizontal or vertical profiles and 2 for horizontal or vertical
 * boards. Both orientations of a kind share one mode, so a single element can serve either of
 * them. A missing or non-integer parameter, a type outside the requested group, or any exception
 * gives Collapsed. ConvertBack is not supported.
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
    /// Converts the PlateType to Visibility
    /// </summary>
    public class ObjectPlateToVisibility : TwoWayValueConverter<ObjectPlateType, Visibility>
    {
        public override Visibility Convert(ObjectPlateType value, object parameter, CultureInfo culture)
        {
            try
            {
                if (parameter != null)
                {
                    // For example, ProfileVertical with parameter "1" matches the profile group
                    // and returns Visible, while the same value with "2" or "0" collapses.
                    if (int.TryParse(parameter.ToString(), out int targetMode))
                    {
                        if (value == ObjectPlateType.Plate && targetMode == 0)
                        {
                            return Visibility.Visible;
                        }
                        else if (value == ObjectPlateType.ProfileHorizontal && targetMode == 1)
                        {
                            return Visibility.Visible;
                        }
                        else if (value == ObjectPlateType.ProfileVertical && targetMode == 1)
                        {
                            return Visibility.Visible;
                        }
                        else if (value == ObjectPlateType.BoardHorizontal && targetMode == 2)
                        {
                            return Visibility.Visible;
                        }
                        else if (value == ObjectPlateType.BoardVertical && targetMode == 2)
                        {
                            return Visibility.Visible;
                        }
                    }
                }
            }

            catch (Exception e)
            {
                // Errors are logged and the element stays collapsed.
                this.LogError("Error in Convert in ObjectPlateToVisibility", e);
            }
            return Visibility.Collapsed;
        }

        public override ObjectPlateType ConvertBack(Visibility value, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
