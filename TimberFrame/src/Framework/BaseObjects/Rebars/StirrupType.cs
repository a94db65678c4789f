/*
 * Stirrup shapes: polygonal, spiral or tapered curved. Polygonal is zero and the default, and the
 * Descriptions are plain string literals.
 */
using System.ComponentModel;

namespace TimberFrame.Framework.BaseObjects.Rebars
{
    public enum StirrupType
    {
        [Description("albl_StirrupTypePolygonal")]
        StirrupTypePolygonal,
        [Description("albl_StirrupTypeSpiral")]
        StirrupTypeSpiral,
        [Description("albl_StirrupTypeTaperedCurved")]
        StirrupTypeTaperedCurved
    }
}
