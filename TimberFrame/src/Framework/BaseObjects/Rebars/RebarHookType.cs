/*
 * Hook shapes for a bar end. NoHook is zero and so the default. The three fixed angles take values
 * 1 to 3, and CustomHook comes last at 4.
 */
using System.ComponentModel;

namespace TimberFrame.Framework.BaseObjects.Rebars
{
    public enum RebarHookType
    {
        [Description(nameof(Language.albl_NoHook))]        // none
        NoHook,
        [Description(nameof(Language.albl_Hook90Degrees))] // 90
        Hook90Degrees,
        [Description(nameof(Language.albl_Hook135Degrees))]// 135
        Hook135Degrees,
        [Description(nameof(Language.albl_Hook180Degrees))]// 180
        Hook180Degrees,
        [Description(nameof(Language.albl_CustomHook))]    // custom
        CustomHook
    }
}
