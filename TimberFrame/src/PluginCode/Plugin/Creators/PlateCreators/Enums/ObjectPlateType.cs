/*
 * Object kinds: a plate, a vertical or horizontal profile, or a horizontal or vertical board. The
 * board members use shelf labels, and their horizontal-then-vertical order reverses the order of
 * the profile pair.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums
{
    public enum ObjectPlateType
    {
        [Description(nameof(Language.albl_plate_object))]
        Plate,
        [Description(nameof(Language.albl_profile_object_vertical))]
        ProfileVertical,
        [Description(nameof(Language.albl_profile_object_horizontal))]
        ProfileHorizontal,
        [Description(nameof(Language.albl_shelf_object_horizontal))]
        BoardHorizontal,
        [Description(nameof(Language.albl_shelf_object_vertical))]
        BoardVertical
    }
}
