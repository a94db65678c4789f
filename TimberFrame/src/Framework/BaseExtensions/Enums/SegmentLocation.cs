/*
 * Where a segment lies; Undefined is zero, so it is the default value.
 */
namespace TimberFrame.Framework.BaseExtensions.Enums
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
}
