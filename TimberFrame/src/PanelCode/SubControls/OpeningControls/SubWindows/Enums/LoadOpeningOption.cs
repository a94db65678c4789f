/*
 * Three choices for loading an opening. NewWithDefault is zero and so the default, and each label
 * comes from a Language member name.
 */
using System.ComponentModel;

namespace TimberFrame.PanelCode.SubControls.OpeningControls.SubWindows.Enums
{
    public enum LoadOpeningOption
    {
        [Description(nameof(Language.albl_new_with_defaul))]
        NewWithDefault,
        [Description(nameof(Language.albl_new_with_loaded))]
        NewWithLoaded,
        [Description(nameof(Language.albl_overwrite_selected))]
        OverwriteSelected
    }
}
