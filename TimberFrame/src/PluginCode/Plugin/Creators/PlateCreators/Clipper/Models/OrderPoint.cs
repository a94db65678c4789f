/*
 * Holds a 3D point together with a distance value attached to it.
 */
using Tekla.Common.Geometry;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Models;

public class OrderPoint
{
    public double Distance { get; set; }

    public Vector3 Point { get; set; }
}
