/*
 * Whether to split a plate; SplitPlate is zero, so splitting is the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums
{
    public enum PlateSplitOption
    {
        [Description(nameof(Language.albl_split_plate))]
        SplitPlate,
        [Description(nameof(Language.albl_dont_split_plate))]
        DontSplit
    }
}
