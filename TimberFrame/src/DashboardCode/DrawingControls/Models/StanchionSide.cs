/*
 * Bottom or top stanchion side; each Description is a string literal rather than a nameof
 * expression.
 */
using System.ComponentModel;

namespace TimberFrame.DashboardCode.DrawingControls.Models
{
    public enum StanchionSide
    {
        [Description("albl_stanchion_bottom")]
        Bottom,
        [Description("albl_stanchion_top")]
        Top
    }
}
