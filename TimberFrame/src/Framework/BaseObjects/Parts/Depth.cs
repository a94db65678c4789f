/*
 * Depth placement: middle, front or behind. Middle is zero and so the default.
 */
using System.ComponentModel;

namespace TimberFrame.Framework.BaseObjects.Parts
{
    public enum Depth
    {
        [Description(nameof(Language.albl_middle))]
        Middle,
        [Description(nameof(Language.albl_front))]
        Front,
        [Description(nameof(Language.albl_behind))]
        Behind
    }
}
