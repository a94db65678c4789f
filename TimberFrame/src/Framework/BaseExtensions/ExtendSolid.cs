/*
 * Lazily walks a solid's faces, skipping null faces and faces whose normal has zero length, and
 * yields each one that ToFace3 turns into a non-null Face3; the enumerator only advances as the
 * caller iterates.
 */
using System.Collections.Generic;
using Tekla.BIM.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Solid;
using Face = Tekla.Structures.Solid.Face;

namespace TimberFrame.Framework.BaseExtensions;

public static class ExtendSolid
{
    public static IEnumerable<Face3> GetSolidFaces(this Solid solid)
    {
        var enumerator = solid.GetFaceEnumerator();
        while (enumerator.MoveNext())
        {
            var face = enumerator.Current;
            if (face is null || face.Normal.GetLength().ZeroLength()) continue;
            var convert = face.ToFace3();
            if (convert != null) yield return convert;
        }
    }
}
