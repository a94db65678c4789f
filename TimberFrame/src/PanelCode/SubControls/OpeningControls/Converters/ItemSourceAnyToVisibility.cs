/*
 * Value converter that shows an element only when a bound collection of window frames has at least
 * one item, and collapses it for a null or empty collection. Converting back is not supported.
 */
using Fusion.UI;
using System;
using System.Linq;
using System.Windows;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;

namespace TimberFrame.PanelCode.SubControls.OpeningControls.Converters
{
    public class ItemSourceAnyToVisibility : TwoWayValueConverter<System.Collections.ObjectModel.ObservableCollection<WindowFrame>, Visibility>
    {
        public override Visibility Convert(System.Collections.ObjectModel.ObservableCollection<WindowFrame> value, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value != null && value.Any())
                {
                    return Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Convert in ItemSourceAnyToVisibility", ex);
            }

            // Reached when the collection is null or empty, or when checking it throws, so an
            // error leaves the element hidden.
            return Visibility.Collapsed;
        }

        public override System.Collections.ObjectModel.ObservableCollection<WindowFrame> ConvertBack(Visibility value, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
