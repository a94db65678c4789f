/*
 * Holds a 3D segment together with a distance value attached to it.
 */
using Tekla.Common.Geometry;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Models;

public class TouchingSegment
{
    public double Distance { get; set; }

    public Segment3 Segment { get; set; }
}
