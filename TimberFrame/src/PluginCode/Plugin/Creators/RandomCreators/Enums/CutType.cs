/*
 * Cut choices none, fitting, trim line or disabled. None is zero and the default, and Disabled is
 * a separate value, 3.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums
{
    public enum CutType
    {
        [Description(nameof(Language.albl_none))]
        None,
        [Description(nameof(Language.albl_fitting))]
        Fitting,
        [Description(nameof(Language.albl_trim_line))]
        TrimLine,
        [Description(nameof(Language.albl_disabled))]
        Disabled
    }
}
