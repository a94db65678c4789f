/*
 * Two setup steps: one returns a CoordinateSystem3, and SetInput returns nothing.
 */
using Tekla.BIM.Geometry;

namespace TimberFrame.Framework.BaseDirectModification.Interfaces
{
    public interface IGeometrySetup
    {
        CoordinateSystem3 SetCoordinateSystem();

        void SetInput();
    }
}
