/*
 * Two enums: segment positions around an outline, including Skew, and view names; the first member
 * of each is 0 and so the default.
 */
namespace TimberDimensions.Framework.BaseExtensions.Enums
{
    public enum SegmentLocation
    {
        Undefined, 
        Bottom, 
        End, 
        Top, 
        Start, 
        Skew
    }

    public enum ViewName
    {
        NotDefined, 
        FrontView,
        TopView, 
        BackView, 
        BottomView, 
        PositiveSection,
        NegativeSection
    }
}
