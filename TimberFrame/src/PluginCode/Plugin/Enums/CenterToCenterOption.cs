/*
 * Preset centre distances 300, 400 and 600, or Custom. The member values are 0 to 3, not the
 * distances themselves.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Enums
{
    public enum CenterToCenterOption
    {
        [Description(nameof(Language.albl_300))]
        S300,
        [Description(nameof(Language.albl_400))]
        S400,
        [Description(nameof(Language.albl_600))]
        S600,
        [Description(nameof(Language.albl_custom))]
        Custom
    }
}
