/*
 * Thin wrappers over MatrixFactory: GetMatrixTo gives the transform into the given coordinate
 * system, and GetMatrixFrom gives the transform out of it.
 */
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendCoordinateSystem
    {
        public static Matrix GetMatrixTo(this CoordinateSystem coordinateSystem)
        {
            return MatrixFactory.ToCoordinateSystem(coordinateSystem);
        }

        public static Matrix GetMatrixFrom(this CoordinateSystem coordinateSystem)
        {
            return MatrixFactory.FromCoordinateSystem(coordinateSystem);
        }
    }
}
