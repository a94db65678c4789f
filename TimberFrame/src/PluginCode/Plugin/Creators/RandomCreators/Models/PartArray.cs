/*
 * Stores a Guid with two end points, named negative and positive, as settable properties.
 */
using System;
using Tekla.Common.Geometry;

namespace TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models
{
    public class PartArray
    {
        public Guid Guid { get; set; }
        public Vector3 NegativeEnd { get; set; }
        public Vector3 PositiveEnd { get; set; }
    }
}
