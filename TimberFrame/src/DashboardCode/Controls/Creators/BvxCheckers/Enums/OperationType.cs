/*
 * Kinds of operation that a BvxOperationLog entry records as faulty.
 */
namespace TimberFrame.DashboardCode.Controls.Creators.BvxCheckers.Enums
{
    public enum OperationType
    {
        BooleanContour,
        BooleanBeam,
        BooleanPolyBeam,
        CutPlane,
        Fitting
    }
}
