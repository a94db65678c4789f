using Fusion.UI;
using System;
using System.Globalization;
using System.Windows;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums;

namespace TimberFrame.PanelCode.SubControls.GeneralControls.Converters
{
    /// <summary>
    /// The parameter picks the option that shows the element: 0 for ByDistance, 1 for ByPlates, 2 for
    /// ByManualDistances. A null or non-numeric parameter, any other option, or an exception gives
    /// Collapsed, and no error is logged.
    /// </summary>
    public class StanchionDivideOptionToVisibility : TwoWayValueConverter<StanchionDivideOption, Visibility>
    {
        public override Visibility Convert(StanchionDivideOption value, object parameter, CultureInfo culture)
        {
            try
            {
                if (parameter == null)
                {
                    return Visibility.Collapsed;
                }

                if (int.TryParse(parameter.ToString(), out int parameterValue))
                {
                    if (value == StanchionDivideOption.ByDistance && parameterValue == 0)
                    {
                        return Visibility.Visible;
                    }

                    if (value == StanchionDivideOption.ByPlates && parameterValue == 1)
                    {
                        return Visibility.Visible;
                    }

                    if (value == StanchionDivideOption.ByManualDistances && parameterValue == 2)
                    {
                        return Visibility.Visible;
                    }
                }
            }
            catch
            {
            }
            return Visibility.Collapsed;
        }

        public override StanchionDivideOption ConvertBack(Visibility value, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
