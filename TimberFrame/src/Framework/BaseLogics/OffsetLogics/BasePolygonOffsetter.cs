/*
 * Offsets each edge of a closed polygon sideways within the polygon's plane by its own distance.
 * It then intersects neighbouring moved edges to get the new corners. The constructor fixes the
 * plane normal and the closed edge list from the given points. GetPoints runs MoveSegment, which
 * uses GetCorrectedOffsets and GetMoveDirection from the subclass, and then runs
 * IntersectionPoints.
 */
using System.Collections.Generic;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseLogics.FaceLogic;

namespace TimberFrame.Framework.BaseLogics.OffsetLogics
{
    /// <summary>
    /// Baseclass for creating an offset for all sides 
    /// </summary>
    public abstract class BasePolygonOffsetter
    {
        private readonly List<Segment3> _edges;
        /// <summary>
        /// Normal of the input polygon. Together with each edge's direction, it sets the side the
        /// edge moves to.
        /// </summary>
        private UnitVector3 _upNormal;

        protected abstract List<double> GetOffsets();

        protected abstract double GetDefaultOffset();

        protected abstract UnitVector3 GetMoveDirection(UnitVector3 direction);

        protected BasePolygonOffsetter(List<Vector3> points)
        {
            var face = new Face3(points);
            this._upNormal = face.Normal;
            this._edges = points.ToLinkedSegmentList(true);
        }

        public List<Vector3> GetPoints()
        {
            var segments = this.MoveSegment();
            // interseremos los egmentos y obtenemos un nuevo poligono
            return this.IntersectionPoints(segments);
        }

        private List<Segment3> MoveSegment()
        {
            var reVal = new List<Segment3>();
            var offsetValues = GetCorrectedOffsets();
            for (int i = 0; i < _edges.Count; i++)
            {
                var segment = _edges[i];
                var offset = offsetValues[i];
                // The side vector is normal cross edge direction. Whether a positive offset moves
                // an edge inward or outward depends on the polygon's winding.
                var direction = this._upNormal.UnitCross(segment.Direction);
                direction = this.GetMoveDirection(direction);
                // Stretching the moved edge lets it reach its neighbour's line, even when
                // offsetting separates their ends.
                var newSegment = segment.Translate(direction, offset ).Extend(int.MaxValue);
                reVal.Add(newSegment);
            }
            return reVal;
        }

        /// <summary>
        /// Pads or trims the subclass offsets to one value per edge. For 4 edges, offsets [10,20]
        /// and default 5 give [10,20,5,5]. Extra offsets are ignored.
        /// </summary>
        private List<double> GetCorrectedOffsets()
        {
            List<double> reVal = new List<double>();
            var offsetValues = this.GetOffsets();
            var size = this._edges.Count;
            for (var i = 0; i < size; i++)
            {
                if (i <= offsetValues.Count - 1)
                {
                    reVal.Add(offsetValues[i]);
                }
                else
                {
                    reVal.Add(this.GetDefaultOffset());
                }
            }

            return reVal;
        }

        private List<Vector3> IntersectionPoints(List<Segment3> segments)
        {
            var points = new List<Vector3>();
            for (int i = 0; i < segments.Count; i++)
            {
                // New point i is where edge i meets edge i-1, with edge 0 paired with the last
                // edge.
                var prevIndex = i - 1;
                if (prevIndex < 0)
                {
                    prevIndex = segments.Count - 1;
                }
                var seg = segments[i];
                var prevSeg = segments[prevIndex];
                var point = seg.IntersectionWith(prevSeg,false ,new GeometryTolerance(1.0,1.0));
                // Neighbours that do not meet within the 1.0 tolerance, such as parallel edges,
                // add no point, so the result can have fewer corners than the input.
                if (point != null)
                {
                    points.Add(point.Value);
                }
            }
            return points;
        }
    }
}
