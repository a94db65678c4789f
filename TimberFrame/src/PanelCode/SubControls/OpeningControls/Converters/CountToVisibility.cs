/*
 * Value converter that shows an element when a bound count is greater than the integer given as
 * the converter parameter, and collapses it otherwise. Converting back is not supported.
 */
using Fusion.UI;
using System;
using System.Windows;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode.SubControls.OpeningControls.Converters
{
    public class CountToVisibility : TwoWayValueConverter<Int32, Visibility>
    {
        public override Visibility Convert(int value, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // With no parameter there is no threshold, so the element is always shown.
                if (parameter == null)
                {
                    return Visibility.Visible;
                }
                else
                {
                    int number;
                    if (int.TryParse(parameter.ToString(), out number))
                    {
                        // The comparison is strict: with parameter "2", a count of 3 shows the
                        // element while a count of 2 collapses it. A parameter that does not parse
                        // also ends in Collapsed.
                        if(number < value)
                        {
                            return Visibility.Visible;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Convert in CountToVisibility", ex);
            }

            return Visibility.Collapsed;
        }

        public override int ConvertBack(Visibility value, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
