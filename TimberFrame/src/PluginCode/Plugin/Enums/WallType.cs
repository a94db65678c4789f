/*
 * Ground or floor level wall; Ground is zero and the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Enums
{
    public enum WallType
    {
        [Description(nameof(Language.albl_ground_floor))]
        Ground,
        [Description(nameof(Language.albl_floor_level))]
        Floor
    }
}
