/*
 * Exclusion choices none, first, last or both, numbered explicitly from 1 to 4.
 * default(ExcludeType) is therefore 0, which matches no named member.
 */
using System.ComponentModel;

namespace TimberFrame.Framework.BaseObjects.Rebars
{
    public enum ExcludeType
    {
        [Description(nameof(Language.albl_ExcludeTypeNone))]
        ExcludeTypeNone = 1,
        [Description(nameof(Language.albl_ExcludeTypeFirst))]
        ExcludeTypeFirst = 2,
        [Description(nameof(Language.albl_ExcludeTypeLast))]
        ExcludeTypeLast = 3,
        [Description(nameof(Language.albl_ExcludeTypeBoth))]
        ExcludeTypeBoth = 4
    }
}
