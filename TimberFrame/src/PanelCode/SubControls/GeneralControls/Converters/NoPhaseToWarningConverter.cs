/*
 * Maps a CustomPhase to a warning level for bindings: 2 when the phase number is 0 or the name is
 * blank, and 0 otherwise. A null value, a null Phase or an exception also gives 0, and only the
 * exception is logged. Converting back is not supported.
 */
using Fusion.UI;
using System;
using System.Globalization;
using TimberFrame.PluginCode.Plugin.Models;
using System.Windows;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode.SubControls.GeneralControls.Converters
{
    public class NoPhaseToWarningConverter : TwoWayValueConverter<CustomPhase, int>
    {
        public override int Convert(CustomPhase value, object parameter, CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    if(value.Phase == null)
                    {
                        return 0;
                    }

                    // The blank placeholder that SetPhases in GeneralControlViewModel puts first
                    // in its list has number 0 and an empty name, so it gives 2 here.
                    if (value.Phase.PhaseNumber == 0 || string.IsNullOrWhiteSpace(value.Name))
                    {
                        return 2;
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Convert in NoPhaseToWarningConverter", ex);
            }
            return 0;

        }

        public override CustomPhase ConvertBack(int value, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
