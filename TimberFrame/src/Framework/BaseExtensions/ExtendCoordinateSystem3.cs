/*
 * Gives a CoordinateSystem3 the matrices for moving points into and out of that system by
 * converting it to a Geometry3d CoordinateSystem and passing it to MatrixFactory.
 */
using Tekla.BIM.Geometry;
using Tekla.Structures.Geometry3d;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendCoordinateSystem3
    {
        /// <summary>
        /// Converts to the Open API coordinate system first so the same matrix factory applies.
        /// </summary>
        public static Matrix GetMatrixTo(this CoordinateSystem3 coordinateSystem)
        {
            return MatrixFactory.ToCoordinateSystem(
                Tekla.Structures.Geometry3d.CoordinateSystemConversions.ToCoordinateSystem(
                    coordinateSystem));
        }

        /// <summary>
        /// Reverse of GetMatrixTo: the returned matrix maps points given in this system back to
        /// global coordinates.
        /// </summary>
        public static Matrix GetMatrixFrom(this CoordinateSystem3 coordinateSystem)
        {
            return MatrixFactory.FromCoordinateSystem(
                Tekla.Structures.Geometry3d.CoordinateSystemConversions.ToCoordinateSystem(
                    coordinateSystem));
        }
    }
}
