/*
 * Segment kinds Outside, Cut and Split; Outside is the zero default.
 */
namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper
{
    public enum SegmentType
    {
        Outside,
        Cut,
        Split
    }
}
