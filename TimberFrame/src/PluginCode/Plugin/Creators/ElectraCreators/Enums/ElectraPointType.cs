/*
 * Electra point choices: none, inside box, tube inside or tube outside. None is zero and so the
 * default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Enums
{
    public enum ElectraPointType
    {
        [Description(nameof(Language.albl_box_none))]
        None,
        [Description(nameof(Language.albl_box_inside))]
        InsideBox,
        [Description(nameof(Language.albl_box_tube_inside))]
        TubeInside,
        [Description(nameof(Language.albl_box_tube_outside))]
        TubeOutside
    }
}
