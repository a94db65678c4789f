using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace TimberFrame.Framework.BaseObjects.Casters
{
    /// <summary>
    /// Turns points given in a part's own frame into model points. The frame starts at the part's
    /// start, its z runs along the part and its y is the part's own y axis, so (0, w / 2, L) is the
    /// end of the line at half the width w along a part of length L.
    /// </summary>
    public class GeometryCaster
    {
        public Point GetRealPoint(Part part, Point point)
        {
            var coordinateSystem = part.GetCoordinateSystem();
            var z = coordinateSystem.AxisX.GetNormal();
            var y = coordinateSystem.AxisY.GetNormal();
            var x = y.Cross(z).GetNormal();
            return coordinateSystem.Origin + point.X * x + point.Y * y + point.Z * z;
        }
    }
}
