/*
 * Enums for rebar spacing mode, hook shape, excluded bars, stirrup shape and offset kind. Each
 * member's Description carries an albl_ label key.
 */
using System.ComponentModel;

namespace TimberDimensions.Framework.BaseObjects.Rebars
{
    /// <summary>
    /// Undefined is 0, so an unset SpacingType is Undefined rather than any real spacing mode.
    /// </summary>
    public enum SpacingType
    {
        [Description("albl_Underfined")]
        Undefined, 
        [Description("albl_ExactSpacings")]
        ExactSpacings, 
        [Description("albl_ExactNumber")]
        ExactNumber, 
        [Description("albl_TargetSpacing")]
        TargetSpacing, 
        [Description("albl_ExactSpacingFlexAtStart")]
        ExactSpacingFlexAtStart, 
        [Description("albl_ExactSpacingFlexAtEnd")]
        ExactSpacingFlexAtEnd, 
        [Description("albl_ExactSpacingFlexAtBoth")]
        ExactSpacingFlexAtBoth, 
        [Description("albl_ExactSpacingFlexAtMiddle")]
        ExactSpacingFlexAtMiddle
    }

    /// <summary>
    /// NoHook is 0 and thus the default, and CustomHook is the last member at 4.
    /// </summary>
    public enum RebarHookType
    {
        [Description("albl_NoHook")]
        NoHook, 
        [Description("albl_Hook90Degrees")] 
        Hook90Degrees, 
        [Description("albl_Hook135Degrees")]
        Hook135Degrees, 
        [Description("albl_Hook180Degrees")]
        Hook180Degrees, 
        [Description("albl_CustomHook")]
        CustomHook
    }

    /// <summary>
    /// Values are set explicitly to 1 through 4, so default(ExcludeType) is 0, a value no member
    /// names. An unset field is therefore not ExcludeTypeNone and needs setting before use.
    /// </summary>
    public enum ExcludeType
    {
        [Description("albl_ExcludeTypeNone")]
        ExcludeTypeNone = 1, 
        [Description("albl_ExcludeTypeFirst")]
        ExcludeTypeFirst = 2, 
        [Description("albl_ExcludeTypeLast")]
        ExcludeTypeLast = 3, 
        [Description("albl_ExcludeTypeBoth")]
        ExcludeTypeBoth = 4
    }

    /// <summary>
    /// Polygonal is 0, so a stirrup with no chosen type reads as polygonal.
    /// </summary>
    public enum StirrupType
    {
        [Description("albl_StirrupTypePolygonal")]
        StirrupTypePolygonal, 
        [Description("albl_StirrupTypeSpiral")]
        StirrupTypeSpiral, 
        [Description("albl_StirrupTypeTaperedCurved")]
        StirrupTypeTaperedCurved
    }
    /// <summary>
    /// CoverThickness is pinned to 0 and LegLength follows as 1, so an unset OffsetType means cover
    /// thickness.
    /// </summary>
    public enum OffsetType
    {
        [Description("albl_CoverThickness")]
        CoverThickness = 0,
        [Description("albl_LegLength")]
        LegLength
    }
}
