/*
 * Maps a CustomPhase to an integer warning level: 2 when its phase number is zero or its name is
 * blank, and 0 otherwise, including a null value. Any exception thrown while reading these
 * properties is logged and also yields 0. Converting back is not supported and throws.
 */
using Britemex.Logger.BaseLogger;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Models;
using Fusion.UI;
using System;
using System.Globalization;

namespace TimberFrame.DashboardCode.Controls.Converters
{
    public class NoPhaseToWarningConverter : TwoWayValueConverter<CustomPhase, int>
    {
        public override int Convert(CustomPhase value, object parameter, CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    // A missing Phase returns 0 before PhaseNumber is read, so the next check
                    // never dereferences a null Phase.
                    if(value.Phase == null)
                    {
                        return 0;
                    }
                    if (value.Phase.PhaseNumber == 0 || string.IsNullOrWhiteSpace(value.Name))
                    {
                        return 2;
                    }
                }
                
            }
            catch (Exception e)
            {
                this.LogError("Error in Convert in NoPhaseToWarningConverter", e);
            }

            return 0;
        }

        public override CustomPhase ConvertBack(int value, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
