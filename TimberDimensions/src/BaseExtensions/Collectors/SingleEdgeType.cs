namespace TimberDimensions.Framework.BaseExtensions.Collectors
{
    /// <summary>
    /// The four kinds describe how a boundary edge runs along the selected beam: all the way along,
    /// at an angle, over part of its length, or not at all.
    /// </summary>
    public enum SingleEdgeType
    {
        /// <summary>
        /// Boundary Edge along all over the selected beam
        /// </summary>
        FullBoundaryEdge, 
        /// <summary>
        /// Boundary Edge along the selected beam but has angle
        /// </summary>
        SkewBoundaryEdge, 
        /// <summary>
        /// Boundary Edge on somepart along the selected beam
        /// </summary>
        PartlyBoundaryEdge, 
        /// <summary>
        /// No Boundary Edge along the selected beam
        /// </summary>
        NoBoundaryEdge
    }
}
