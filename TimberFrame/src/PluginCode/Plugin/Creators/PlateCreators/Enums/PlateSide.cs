/*
 * Outside or inside plate side; Outside is zero and so the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums
{
    public enum PlateSide
    {
        [Description(nameof(Language.albl_outside))]
        Outside,
        [Description(nameof(Language.albl_inside))]
        Inside
    }
}
