/*
 * Four rotation settings, valued 0 to 3 in declaration order; Front is zero, so it is the default.
 */
using System.ComponentModel;

namespace TimberFrame.Framework.BaseObjects.Parts
{
    public enum Rotation
    {
        [Description(nameof(Language.albl_front))]
        Front,
        [Description(nameof(Language.albl_top))]
        Top,
        [Description(nameof(Language.albl_back))]
        Back,
        [Description(nameof(Language.albl_below))]
        Below
    }
}
