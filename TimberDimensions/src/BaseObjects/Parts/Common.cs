/*
 * Enums for part depth, plane and rotation, chamfer shape and cast unit type. Each member's
 * Description holds a string key starting with albl_ rather than readable text. No member has an
 * explicit value, so values run from 0 in declaration order.
 */
using System.ComponentModel;

namespace TimberDimensions.Framework.BaseObjects.Parts
{
    /// <summary>
    /// Middle and Front share their keys with Plane.Middle and Rotation.Front, so a key alone does
    /// not tell which enum a label came from.
    /// </summary>
    public enum Depth
    {
        [Description("albl_middle")]
        Middle, 
        [Description("albl_front")]
        Front, 
        [Description("albl_behind")]
        Behind
    }

    public enum Plane
    {
        [Description("albl_middle")]
        Middle,
        [Description("albl_left")]
        Left,
        [Description("albl_right")]
        Right
    }

    /// <summary>
    /// Values run 0 to 3 in order, so inserting or reordering members would shift any number
    /// already stored for a rotation.
    /// </summary>
    public enum Rotation
    {
        [Description("albl_front")]
        Front, 
        [Description("albl_top")]
        Top,
        [Description("albl_back")]
        Back,
        [Description("albl_below")]
        Below,
    }

    /// <summary>
    /// The region encloses every member, and None is 0, so an unset ChamferType reads as None.
    /// </summary>
    public enum ChamferType
    {
        #region Normal
        [Description("albl_Chamfer_None")]
        None, 
        [Description("albl_Chamfer_Line")]
        Line,
        [Description("albl_Chamfer_Rounding")]
        Rounding,
        [Description("albl_Chamfer_Arc")]
        Arc,
        [Description("albl_Chamfer_ArcPoint")]
        ArcPoint, 
        [Description("albl_Chamfer_Square")]
        Square,
        [Description("albl_Chamfer_SquareParallel")]
        SquareParallel, 
        [Description("albl_Chamfer_LineAndArc")]
        LineAndArc
        #endregion
    }

    public enum CastUnitType
    {
        [Description("albl_precast")]
        Precast, 
        [Description("albl_castinplace")]
        CastInPlace
    }
}
