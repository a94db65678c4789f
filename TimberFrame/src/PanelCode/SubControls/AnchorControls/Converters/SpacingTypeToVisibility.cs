/*
 * Shows a panel element for exactly one AnchorSpacingType, chosen by the integer
 * ConverterParameter: 0 ByNumber, 1 TargetSpacing, 2 ExactSpacing, 3 ByNumberWithFixedStartEnd, 4
 * ExactSpacingAbsolute. The parameter is parsed from its ToString text, so a XAML string such as
 * "2" works. A null or non-integer parameter, any other number, a mismatched pair or a thrown
 * exception all give Collapsed. Converting back is not supported.
 */
using Fusion.UI;
using System;
using System.Globalization;
using System.Windows;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Enums;

namespace TimberFrame.PanelCode.SubControls.AnchorControls.Converters
{
    /// <summary>
    /// Converter voor de anchorspacingtype tov visibility
    /// </summary>
    public class SpacingTypeToVisibility : TwoWayValueConverter<AnchorSpacingType, Visibility>
    {
        /// <summary>
        /// convert from <see cref="AnchorSpacingType"/> to <see cref="Visibility"/>.
        /// </summary>
        /// <param name="value"><see cref="AnchorSpacingType"/>.</param>
        /// <param name="parameter">additional parameter.</param>
        /// <param name="culture">CultureInfo.</param>
        /// <returns><see cref="Visibility"/> value.</returns>
        public override Visibility Convert(AnchorSpacingType value, object parameter, CultureInfo culture)
        {
            try
            {
                if (parameter != null)
                {
                    // For example, value ExactSpacing with parameter "2" returns Visible, while
                    // the same value with "0" falls through every check to Collapsed.
                    if (int.TryParse(parameter.ToString(), out var par))
                    {
                        if (value == AnchorSpacingType.ByNumber && par == 0)
                        {
                            return Visibility.Visible;
                        }

                        if (value == AnchorSpacingType.TargetSpacing && par == 1)
                        {
                            return Visibility.Visible;
                        }

                        if (value == AnchorSpacingType.ExactSpacing && par == 2)
                        {
                            return Visibility.Visible;
                        }

                        if (value == AnchorSpacingType.ByNumberWithFixedStartEnd && par == 3)
                        {
                            return Visibility.Visible;
                        }

                        if (value == AnchorSpacingType.ExactSpacingAbsolute && par == 4)
                        {
                            return Visibility.Visible;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Convert in SpacingTypeToVisibility", ex);
            }

            // Collapsed rather than Hidden, so a non-matching element takes up no layout space.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value">the value.</param>
        /// <param name="parameter">the parameter.</param>
        /// <param name="culture">CultureInfo.</param>
        /// <returns>nothing, always throws.</returns>
        /// <exception cref="NotSupportedException"></exception>
        public override AnchorSpacingType ConvertBack(Visibility value, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
