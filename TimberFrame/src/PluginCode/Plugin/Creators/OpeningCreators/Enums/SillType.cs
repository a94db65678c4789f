/*
 * Keep or remove the sill; Keep is zero and so the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums
{
    public enum SillType
    {
        [Description(nameof(Language.albl_keep))]
        Keep,
        [Description(nameof(Language.albl_remove))]
        Remove
    }
}
