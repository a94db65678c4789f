/*
 * Finds the face of a contour plate's solid that faces the same way as the normal of the polygon
 * through its contour points, so which face is returned depends on the winding order of those
 * points.
 */
using System.Collections.Generic;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendContourPlate
    {
        public static Face3 GetTopFace(this ContourPlate contourPlate)
        {
            List<Vector3> controutPoints = contourPlate.Contour.ContourPoints.ToVector3List();
            Face3 controutPlatePolyface = new Face3(controutPoints);

            Solid contourPlateSolid = contourPlate.GetObjectSolid();
            var contourPlateFaces = contourPlateSolid.GetSolidFaces();
            var contourPlateTopFace = contourPlateFaces.GetFaceInDirection(controutPlatePolyface.Normal);

            return contourPlateTopFace;
        }
    }
}
