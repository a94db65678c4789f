/*
 * Plane placement: middle, left or right. Middle is zero and so the default.
 */
using System.ComponentModel;

namespace TimberFrame.Framework.BaseObjects.Parts
{
    public enum Plane
    {
        [Description(nameof(Language.albl_middle))]
        Middle,
        [Description(nameof(Language.albl_left))]
        Left,
        [Description(nameof(Language.albl_right))]
        Right
    }
}
