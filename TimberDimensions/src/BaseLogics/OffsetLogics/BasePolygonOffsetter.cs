/*
 * Offsets each edge of a closed planar polygon by its own distance and returns the corners where
 * neighbouring offset edges meet. The constructor derives the polygon normal and its closed edge
 * list from the points. Subclasses supply the per-edge offsets, a default for edges without one,
 * and a hook that may change each edge's move direction.
 */
using System.Collections.Generic;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;

namespace TimberDimensions.Framework.BaseLogics.OffsetLogics
{
    public abstract class BasePolygonOffsetter
    {
        private readonly List<Segment3> _edges;
        private UnitVector3 _upNormal;

        protected BasePolygonOffsetter(List<Tekla.Common.Geometry.Vector3> points)
        {
            Face3 face3 = new Face3(points);
            _upNormal = face3.Normal;
            _edges = points.ToLinkedSegmentList();
        }

        protected abstract List<double> GetOffsets();
        protected abstract double GetDefaultOffset();
        protected abstract UnitVector3 GetMoveDirection(UnitVector3 direction);
        
        public List<Tekla.Common.Geometry.Vector3> GetPoints()
        {
            List<Segment3> edgesLeft = MoveSegment();
            return IntersectionPoints(edgesLeft);
        }
        
        private List<Segment3> MoveSegment()
        {
            List<Segment3> offsetSegments = new List<Segment3>();
            List<double> offsetList = GetCorrectedOffsets();
            for (int i = 0; i < _edges.Count; i++)
            {
                Segment3 segment3 = _edges[i];
                double moveValue = offsetList[i];
                // Normal × edge direction lies in the polygon plane, perpendicular to the edge;
                // which side it faces depends on the order of the points.
                UnitVector3 direction = _upNormal.UnitCross(segment3.Direction);
                direction = GetMoveDirection(direction);
                // Extending by int.MaxValue makes each offset edge act as a line, so neighbours
                // still meet after the shift.
                Segment3 translatedSegment = segment3.Translate(direction, moveValue).Extend(int.MaxValue);
                offsetSegments.Add(translatedSegment);
            }

            return offsetSegments;
        }

        private List<double> GetCorrectedOffsets()
        {
            List<double> correctedOffsets = new List<double>();
            List<double> offsetList = GetOffsets();
            int totalLoops = _edges.Count;
            
            for (int i = 0; i < totalLoops; i++)
            {
                // Example: 4 edges, offsets [10, 20] and default 5 give [10, 20, 5, 5]; offsets
                // beyond the edge count are ignored.
                if (i <= offsetList.Count - 1)
                    correctedOffsets.Add(offsetList[i]);
                else
                    correctedOffsets.Add(GetDefaultOffset());
            }
            
            return correctedOffsets;
        }
        
        private List<Tekla.Common.Geometry.Vector3> IntersectionPoints(List<Segment3> segments)
        {
            List<Tekla.Common.Geometry.Vector3> intersectionPoints = new List<Tekla.Common.Geometry.Vector3>();
						
            // Calculate intersection points for adjacent edges
            for (int i = 0; i < segments.Count; i++)
            {
                // Pairs edge i with edge i − 1 and edge 0 with the last, so point i is the corner
                // where edge i begins; for 4 edges: (0,3), (1,0), (2,1), (3,2).
                int next = i - 1;
                if (next < 0)
                    next = segments.Count - 1; // Wrap around for the last pair
						
                Segment3 segment3 = segments[i];
                Segment3 extend = segments[next];
                Tekla.Common.Geometry.Vector3? intersection = segment3.IntersectionWith(extend, false, new GeometryTolerance(1, 1));
                // Pairs with no intersection, such as parallel edges, add nothing, so the result
                // can hold fewer points than edges.
                if (intersection != null) intersectionPoints.Add(intersection.Value);
            }

            return intersectionPoints;
        }
    }
}
