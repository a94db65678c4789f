/*
 * Holds a plane as an origin point and two axis vectors.
 */
using Tekla.Common.Geometry;

namespace TimberDimensions.Framework.BaseObjects.Booleans;

public class CutPlaneQ
{
    public Vector3 Origin { get; set; }

    public Vector3 AxisX { get; set; }

    public Vector3 AxisY { get; set; }
}
