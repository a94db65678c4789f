/*
 * Finds a point's shortest distance to a face's outline by measuring against every edge segment
 * and taking the minimum; Min throws if the face has no edges.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Model;
using Point = Tekla.Structures.Geometry3d.Point;
using Vector = Tekla.Structures.Geometry3d.Vector;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendFace3
    {
 

        public static double DistanceToEdge(this Face3 face, Vector3 reference)
        {
            IList<Segment3> segments = face.GetEdgeSegments();

            List<double> allDistances = new List<double>();

            foreach (var segments3 in segments)
            {
                allDistances.Add(segments3.DistanceTo(reference));
            }

            return allDistances.Min();
        }
    }
}
