/*
 * Part kind, either not defined or stanchion; NotDefined is zero and the default.
 */
using System.ComponentModel;

namespace TimberFrame.PluginCode.Plugin.Profiles.Enums
{
    public enum PartType
    {
        [Description(nameof(Language.albl_not_define))]
        NotDefined,
        [Description(nameof(Language.albl_stanchion))]
        Stanchion
    }
}
