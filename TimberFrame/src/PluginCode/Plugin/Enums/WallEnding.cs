/*
 * Wall ending detail, none or A to E. None is zero and the default, and A to E take values 1 to 5.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Enums
{
    public enum WallEnding
    {
        [Description(nameof(Language.albl_detail_none))]
        None,
        [Description(nameof(Language.albl_detail_a))]
        A,
        [Description(nameof(Language.albl_detail_b))]
        B,
        [Description(nameof(Language.albl_detail_c))]
        C,
        [Description(nameof(Language.albl_detail_d))]
        D,
        [Description(nameof(Language.albl_detail_e))]
        E
    }
}
