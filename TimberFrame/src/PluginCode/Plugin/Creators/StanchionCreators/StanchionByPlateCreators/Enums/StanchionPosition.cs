/*
 * Stanchion position choices: middle line, end line, opening line or opening middle. Middle is
 * zero and so the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Enums
{
    public enum StanchionPosition
    {
        [Description(nameof(Language.albl_middle_line))]
        Middle,
        [Description(nameof(Language.albl_end_line))]
        EndLine,
        [Description(nameof(Language.albl_opening_line))]
        OpeningLine,
        [Description(nameof(Language.albl_opening_middle))]
        OpeningMiddle
    }
}
