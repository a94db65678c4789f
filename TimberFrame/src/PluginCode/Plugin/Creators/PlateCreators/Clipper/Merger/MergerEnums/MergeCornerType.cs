/*
 * Corner kinds Inside and Outside, with Inside as the zero default.
 */
namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Merger.MergerEnums
{
    public enum MergeCornerType
    {
        Inside,
        Outside
    }
}
