/*
 * Wraps one settable Segment3 value for a beam split line.
 */
using Tekla.Common.Geometry;

namespace TimberFrame.PluginCode.Plugin.Creators.RandomCutCreators.Models
{
    public class BeamSplitLine
    {
        public Segment3 Segment { get; set; }
    }
}
