/*
 * Pairs a projected nail segment with the Zone of the outside plate it was found on.
 */
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.Plugin.Enums;

namespace TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Models
{
    public class NailSegment
    {
        public Segment3 Segment { get; set; }
        public Zone Zone { get; set; }
    }
}
