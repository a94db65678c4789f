/*
 * Builds an axis-aligned boundary quadrilateral around a set of 3D points and classifies points
 * and segments against it. The constructor keeps the points, makes one face from them as given,
 * then a second face from the four boundary corners together with that face's edge segments. The
 * later checks project each query point onto the boundary plane first, so offsets along that
 * plane's normal are ignored. Every distance test uses a fixed tolerance of 0.01.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;

namespace TimberDimensions.Framework.BaseExtensions.Collectors
{
    public class BoundaryPointCollector
    {
        private readonly List<Vector3> _localPoints;
        private readonly Face3 _boundaryFace;
        private readonly IList<Segment3> _boundaryEdges;
        private readonly Face3 _originalFace;

        /// <summary>
        /// The assignment order matters: GetBoundaryPoints reads _localPoints, so it must be set
        /// before the boundary face is built. An empty list makes the LINQ Min and Max calls throw.
        /// </summary>
        public BoundaryPointCollector(List<Vector3> inputPoints)
        {
            _localPoints = inputPoints;
            _originalFace = new Face3(inputPoints);
            var rectanglePoints = GetBoundaryPoints();
            _boundaryFace = new Face3(rectanglePoints);
            _boundaryEdges = _boundaryFace.GetEdgeSegments();
        }

        private double GetMinX()
        {
            var	minXCoordinate = _localPoints.Min(p => p.X);
            
            return minXCoordinate;
        }
        private double GetMinY()
        {
            var minYCoordinate = _localPoints.Min(p => p.Y);
            return minYCoordinate;
        }
        private double GetMinZ()
        {
            var minZCoordinate =_localPoints.Min(p => p.Z);
            return minZCoordinate;
        }
        private double GetMaxX()
        {
            var maxXCoordinate =_localPoints.Max(p => p.X);
            return maxXCoordinate;
        }
        private double GetMaxY()
        {
            var maxYCoordinate =_localPoints.Max(p => p.Y);
            return maxYCoordinate;
        }
        private double GetMaxZ()
        {
            var maxZCoordinate =_localPoints.Max(p => p.Z);
            return maxZCoordinate;
        }

        public List<Vector3> GetBoundaryPoints()
        {
            // Corners run min-min, max-min, max-max, min-max in X and Y, with Z at its minimum for
            // the first two and its maximum for the last two. For points (0,0,0), (4,0,0),
            // (4,2,0), (0,2,0) this gives (0,0,0), (4,0,0), (4,2,0), (0,2,0).
            var boundingBoxPoints = new List<Vector3>
            {
                new Vector3(GetMinX(), GetMinY(), GetMinZ()),//D1
                new Vector3(GetMaxX(), GetMinY(), GetMinZ()),//D2
                new Vector3(GetMaxX(), GetMaxY(), GetMaxZ()),//D3
                new Vector3(GetMinX(), GetMaxY(), GetMaxZ())//D4
            };
            return boundingBoxPoints;
        }

        public Face3 GetBoundaryFace()
        {
            var face3 =
                new Face3(GetBoundaryPoints());
            return face3;
        }

        /// <summary>
        /// Rebuilds the corners on every call and is true only when the projected point lies within
        /// 0.01 of one of the four corners, not merely on an edge.
        /// </summary>
        public bool IsBoundaryPoint(Vector3 pointToCheck)
        {
            var points = GetBoundaryPoints();
            //Project the point on the plane because every difference in the Z axis will return false
            var projectedPoint = DistancePlane3.ClosestPointTo(new Face3(points).Plane, pointToCheck);
            var boundaryPoints = points.Select(s => s.DistanceTo(projectedPoint));
           
            return boundaryPoints.Any(d => Math.Abs(d) < 0.01);
        }

        /// <summary>
        /// True when the projected point is within 0.01 of any of the four edge segments, corners
        /// included.
        /// </summary>
        private bool IsOnBoundaryEdge(Vector3 pointToCheck)
        {
            var projectedPoint = DistancePlane3.ClosestPointTo(_boundaryFace.Plane, pointToCheck);
            var boundaryPoints = _boundaryEdges.Select(s => s.DistanceTo(projectedPoint));
            return boundaryPoints.Any(d => Math.Abs(d) < 0.01);
        }

        /// <summary>
        /// True when exactly one end lies on a boundary edge; both on or both off gives false.
        /// </summary>
        public bool IsEdgePartlyInFace(Segment3 edge)
        {
            var isNegativeEnd = IsOnBoundaryEdge(edge.NegativeEnd);
            var isPositiveEnd = IsOnBoundaryEdge(edge.PositiveEnd);
            if (isNegativeEnd && !isPositiveEnd)
            {
                return true;
            } 
            if (isPositiveEnd && !isNegativeEnd)
            {
                return true;
            } 
            return false;
        }
        /// <summary>
        /// Looks only at the two ends: true when neither lies on a boundary edge, without testing
        /// whether they are inside the face.
        /// </summary>
        public bool IsEdgeFullInFace(Segment3 edge)
        {
            var isNegativeEnd = IsOnBoundaryEdge(edge.NegativeEnd);
            var isPositiveEnd = IsOnBoundaryEdge(edge.PositiveEnd);

            return !isNegativeEnd && !isPositiveEnd;
        }

        public bool IsEdgeOnBoundaryEdge(Segment3 edge)
        {
            var isNegativeEnd = IsOnBoundaryEdge(edge.NegativeEnd);
            var isPositiveEnd = IsOnBoundaryEdge(edge.PositiveEnd);

            return isNegativeEnd & isPositiveEnd;
        }

        private bool IsEdgeOriginOnBoundaryEdge(Segment3 edge)
        {
            var isOrigin = IsOnBoundaryEdge(edge.Origin);

            return isOrigin;
        }

        /// <summary>
        /// Classifies in order: both ends on the boundary gives FullBoundaryEdge if the segment's
        /// Origin is on it too, otherwise SkewBoundaryEdge; exactly one end on it gives
        /// PartlyBoundaryEdge; otherwise NoBoundaryEdge.
        /// </summary>
        public SingleEdgeType GetEdgeType(Segment3 edge)
        {
            if (IsEdgeOnBoundaryEdge(edge))
            {
                if (IsEdgeOriginOnBoundaryEdge(edge)) return SingleEdgeType.FullBoundaryEdge;
                return SingleEdgeType.SkewBoundaryEdge;
            } 
            if (IsEdgePartlyInFace(edge)) return SingleEdgeType.PartlyBoundaryEdge;
            return SingleEdgeType.NoBoundaryEdge;
        }

        /// <summary>
        /// Projects onto the boundary plane but measures against the face built from the original
        /// points, not the rectangle; the point counts as inside when that distance is under 0.01.
        /// </summary>
        public bool IsPointInsideBoundary(Vector3 pointToCheck)
        {
            var projectedPoint = DistancePlane3.ClosestPointTo(_boundaryFace.Plane, pointToCheck);
            var distance = DistanceFace3.DistanceTo(_originalFace, projectedPoint);
            return distance < 0.01;
        }
    }
}
