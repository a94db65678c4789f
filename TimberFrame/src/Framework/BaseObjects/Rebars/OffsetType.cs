/*
 * Cover thickness or leg length offset; the Descriptions are string literals rather than nameof
 * expressions.
 */
using System.ComponentModel;

namespace TimberFrame.Framework.BaseObjects.Rebars
{
    public enum OffsetType
    {
        [Description("albl_CoverThickness")]
        CoverThickness,
        [Description("albl_LegLength")]
        LegLength
    }
}
