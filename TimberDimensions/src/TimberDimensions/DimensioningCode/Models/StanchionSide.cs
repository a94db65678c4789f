/*
 * Two stanchion sides, each with an albl_ label key; Bottom is 0 and the default.
 */
using System.ComponentModel;

namespace TimberDimensions.DimensioningCode.Models
{
    public enum StanchionSide
    {
        [Description("albl_bottom")]
        Bottom,
        [Description("albl_top")]
        Top
    }
}
