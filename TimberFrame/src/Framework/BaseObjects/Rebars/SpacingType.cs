/*
 * Bar spacing rules. Undefined is zero and so the default, and the seven remaining modes take
 * values 1 to 7 in declaration order.
 */
using System.ComponentModel;
 
namespace TimberFrame.Framework.BaseObjects.Rebars
{
    public enum SpacingType
    {
        /// <summary>
        /// nameof ties this label to a Language member of exactly this name, so renaming either
        /// side without the other breaks the build.
        /// </summary>
        [Description(nameof(Language.albl_Underfined))]
        Undefined,
        [Description(nameof(Language.albl_ExactSpacings))]
        ExactSpacings,
        [Description(nameof(Language.albl_ExactNumber))]
        ExactNumber,
        [Description(nameof(Language.albl_TargetSpacing))]
        TargetSpacing,
        [Description(nameof(Language.albl_ExactSpacingFlexAtStart))]
        ExactSpacingFlexAtStart,
        [Description(nameof(Language.albl_ExactSpacingFlexAtEnd))]
        ExactSpacingFlexAtEnd,
        [Description(nameof(Language.albl_ExactSpacingFlexAtBoth))]
        ExactSpacingFlexAtBoth,
        [Description(nameof(Language.albl_ExactSpacingFlexAtMiddle))]
        ExactSpacingFlexAtMiddle
    }
}
