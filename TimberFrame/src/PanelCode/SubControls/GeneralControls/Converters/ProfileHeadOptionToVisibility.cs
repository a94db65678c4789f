/*
 * Maps a profile head option to Visible or Collapsed so a panel element shows only for the option
 * its binding parameter names. The parameter is turned into text and parsed as an integer before
 * matching, and conversion works in one direction only.
 */
using System;
using System.Globalization;
using Fusion.UI;
using System.Windows;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode.SubControls.GeneralControls.Converters
{
    /// <summary>
    /// The converter parameter picks the option that shows the element: 0 for Free, 1 for
    /// PreDefined. Any other option, a missing or non-numeric parameter, or an error gives
    /// Collapsed.
    /// </summary>
    public class ProfileHeadOptionToVisibility : TwoWayValueConverter<ProfileHeadOption, Visibility>
    {
        public override Visibility Convert(ProfileHeadOption value, object parameter, CultureInfo culture)
        {
            try
            {
                if (parameter != null)
                {
                    // Parsing the text form accepts both an int and a numeric string from markup.
                    // For example, PreDefined with parameter "1" gives Visible, and with "0" gives
                    // Collapsed.
                    if (int.TryParse(parameter.ToString(), out int parameterValue))
                    {
                        if (value == ProfileHeadOption.Free && parameterValue == 0)
                        {
                            return Visibility.Visible;
                        }

                        if (value == ProfileHeadOption.PreDefined && parameterValue == 1)
                        {
                            return Visibility.Visible;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and execution falls through to Collapsed instead of throwing
                // out of the binding.
                this.LogError("Error in Convert in ProfileHeadOptionToVisibility", ex);
            }
            return Visibility.Collapsed;
        }

        public override ProfileHeadOption ConvertBack(Visibility value, object parameter, CultureInfo culture)
        {
            // Going back from a visibility is not supported, so this converter suits one-way
            // bindings only.
            throw new NotSupportedException();
        }
    }
}
