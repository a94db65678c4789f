/*
 * Ties a part Guid to a reference point and a difference vector, all settable properties.
 */
using System;
using Tekla.Common.Geometry;

namespace TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Geometry
{
    public class ReferenceVector
    {
        public Guid PartGuid { get; set; }
        public Vector3 Difference { get; set; }
        public Vector3 ReferencePoint { get; set; }
    }
}
