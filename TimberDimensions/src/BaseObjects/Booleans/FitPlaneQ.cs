/*
 * Holds a fit plane as an origin point and two axis vectors, the same shape as CutPlaneQ.
 */
using Tekla.Common.Geometry;

namespace TimberDimensions.Framework.BaseObjects.Booleans;

public class FitPlaneQ
{
    public Vector3 Origin { get; set; }
    public Vector3 AxisX { get; set; }
    public Vector3 AxisY { get; set; }
}
