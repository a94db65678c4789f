/*
 * Four edge categories: full, skew, partly or no boundary edge.
 */
namespace TimberFrame.Framework.BaseExtensions.Collectors
{
    public enum SingleEdgeType
    {
        FullBoundaryEdge,
        SkewBoundaryEdge,
        PartlyBoundaryEdge,
        NoBoundaryEdge
    }
}
