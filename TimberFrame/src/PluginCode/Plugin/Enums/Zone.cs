/*
 * Zone choices, each with a Language label and a UdaDescription text such as "-3". The enum values
 * follow declaration order, not that text: MinThree has the value 2 yet carries "-3", and Six
 * follows Three directly at 9.
 */
using TimberFrame.Framework.BaseExtensions.Enums;
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Enums
{
    public enum Zone
    {
        [UdaDescription("")] 
        [Description(nameof(Language.albl_zone_none))]
        None,
        /// <summary>
        /// MainPart and Zero share the text "0", so a lookup from that text back to a member cannot
        /// tell them apart.
        /// </summary>
        [UdaDescription("0")]
        [Description(nameof(Language.albl_main_part))]
        MainPart,
        [UdaDescription("-3")]
        [Description(nameof(Language.albl_zone_minus_three))]
        MinThree,
        [UdaDescription("-2")]
        [Description(nameof(Language.albl_zone_minus_two))]
        MinTwo,
        [UdaDescription("-1")]
        [Description(nameof(Language.albl_zone_minus_one))]
        MinOne,
        [UdaDescription("0")]
        [Description(nameof(Language.albl_zone_zero))]
        Zero,
        [UdaDescription("1")]
        [Description(nameof(Language.albl_zone_one))]
        One,
        [UdaDescription("2")]
        [Description(nameof(Language.albl_zone_two))]
        Two,
        [UdaDescription("3")]
        [Description(nameof(Language.albl_zone_three))]
        Three,
        [UdaDescription("6")]
        [Description(nameof(Language.albl_zone_six))]
        Six
    }
}
