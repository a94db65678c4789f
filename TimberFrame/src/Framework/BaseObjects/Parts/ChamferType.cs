/*
 * Chamfer shapes, each labelled by a Language member name through its Description. None is zero
 * and so the default. Inserting or reordering members changes the integer value of every member
 * after the change.
 */
using System.ComponentModel;

namespace TimberFrame.Framework.BaseObjects.Parts
{
    public enum ChamferType
    {
        [Description(nameof(Language.albl_Chamfer_None))]
        None,
        [Description(nameof(Language.albl_Chamfer_Line))]
        Line,
        [Description(nameof(Language.albl_Chamfer_Rounding))]
        Rounding,
        [Description(nameof(Language.albl_Chamfer_Arc))]
        Arc,
        [Description(nameof(Language.albl_Chamfer_ArcPoint))]
        ArcPoint,
        [Description(nameof(Language.albl_Chamfer_Square))]
        Square,
        [Description(nameof(Language.albl_Chamfer_SquareParallel))]
        SquareParallel,
        [Description(nameof(Language.albl_Chamfer_LineAndArc))]
        LineAndArc
    }
}
