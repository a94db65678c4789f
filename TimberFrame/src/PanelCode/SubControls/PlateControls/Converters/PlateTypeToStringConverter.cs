/*
 * Turns an ObjectPlateType into the Dutch label shown in the UI, such as "Plaat" for Plate or
 * "Verticale profielen" for ProfileVertical. Each of the five known types has its own label, and
 * any other value yields an empty string. Only the forward direction works, since ConvertBack
 * throws NotSupportedException.
 */
using System;
using System.Globalization;
using Fusion.UI;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;

namespace TimberFrame.PanelCode.SubControls.PlateControls.Converters
{
    /// <summary>
    /// Returns the a string value of the PlateType Enum
    /// </summary>
    public class PlateTypeToStringConverter : TwoWayValueConverter<ObjectPlateType, string>
    {
        public override string Convert(ObjectPlateType value, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case ObjectPlateType.Plate:
                    return "Plaat";
                case ObjectPlateType.ProfileVertical:
                    return "Verticale profielen";
                case ObjectPlateType.ProfileHorizontal:
                    return "Horizontale profielen";
                case ObjectPlateType.BoardHorizontal:
                    return "Horizontale planken";
                case ObjectPlateType.BoardVertical:
                    return "Verticale planken";
                // A value outside the five listed cases, such as an integer cast to the enum,
                // gives an empty label instead of throwing.
                default:
                    return string.Empty;
            }
        }

        public override ObjectPlateType ConvertBack(string value, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
