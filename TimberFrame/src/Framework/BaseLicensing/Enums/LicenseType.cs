/*
 * License durations. The Description of None is a Language member name, while the other members
 * hold literal strings.
 */
using System.ComponentModel;

namespace TimberFrame.Framework.BaseLicensing.Enums
{
    public enum LicenseType
    {
        [Description(nameof(Language.albl_none))]
        None,

        [Description("trial")]
        Trial,

        [Description("month")]
        Monthly,

        [Description("year")]
        Yearly
    }
}
