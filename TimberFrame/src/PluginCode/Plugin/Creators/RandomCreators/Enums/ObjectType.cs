/*
 * Object choices part, cut, part and cut, or split by parts. Part is zero and so the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums
{
    public enum ObjectType
    {
        [Description(nameof(Language.albl_part))]
        Part,
        [Description(nameof(Language.albl_cut))]
        Cut,
        [Description(nameof(Language.albl_part_and_cut))]
        PartAndCut,
        [Description(nameof(Language.albl_split_by_parts))]
        SplitByParts
    }
}
