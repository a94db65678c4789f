/*
 * Geometry helpers on a part: its largest solid face, and an axis-aligned bounding box built from
 * its solid's minimum and maximum points.
 */
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Point = System.Windows.Point;


namespace TimberFrame.Framework.BaseExtensions
{
	public static class ExtendPart
	{


		public static Face3 GetBiggestFace(this Part part)
		{

			var solid = part.GetSolid();

			var faces = solid.GetSolidFaces().ToList();

			// Delegates to ExtendFace3List.GetBiggestFace, which throws if the solid has no faces.
			return faces.GetBiggestFace();

		}

        public static AABB? GetAABB(this Part part)
        {
            var solid = part.GetSolid();
            // Returns null when the part yields no solid.
            return solid != null ? new AABB(solid.MinimumPoint, solid.MaximumPoint) : null;
        }
    }
}
