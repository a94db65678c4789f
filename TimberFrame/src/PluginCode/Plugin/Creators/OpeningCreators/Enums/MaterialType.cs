/*
 * Material choices timber, plastic or aluminium. Timber is zero, so an unset value reads as
 * timber.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums
{
    public enum MaterialType
    {
        [Description(nameof(Language.albl_timber))]
        Timber,
        [Description(nameof(Language.albl_plastic))]
        Plastic,
        [Description(nameof(Language.albl_aluminium))]
        Aluminium
    }
}
