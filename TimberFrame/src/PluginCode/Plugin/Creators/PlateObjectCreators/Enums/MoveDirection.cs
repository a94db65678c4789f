/*
 * Positive X or positive Z only; PositiveZ is 1 here but 2 in PlacingDirection.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.Enums
{
    public enum MoveDirection
    {
        [Description(nameof(Language.albl_positive_x))]
        PositiveX,
        [Description(nameof(Language.albl_positive_z))]
        PositiveZ
    }
}
