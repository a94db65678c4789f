/*
 * Value converter that collapses an element when a bound collection of window frames has at least
 * one item. It shows the element when the collection is null or empty, the reverse of
 * ItemSourceAnyToVisibility. Converting back is not supported.
 */
using Fusion.UI;
using System;
using System.Linq;
using System.Windows;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;

namespace TimberFrame.PanelCode.SubControls.OpeningControls.Converters
{
    public class ItemSourceAnyToInverseVisibility : TwoWayValueConverter<System.Collections.ObjectModel.ObservableCollection<WindowFrame>, Visibility>
    {
        public override Visibility Convert(System.Collections.ObjectModel.ObservableCollection<WindowFrame> value, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if(value != null && value.Any())
                {
                    return Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Convert in ItemSourceAnyToVisibility", ex);
            }

            // Reached when the collection is null or empty, or when checking it throws, so an
            // error leaves the element shown.
            return Visibility.Visible;
        }

        public override System.Collections.ObjectModel.ObservableCollection<WindowFrame> ConvertBack(Visibility value, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
