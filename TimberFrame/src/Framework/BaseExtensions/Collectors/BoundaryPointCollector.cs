/*
 * Builds a four-corner boundary from the coordinate extremes of a set of points and classifies
 * points and segments against it. The constructor keeps the input list, a face through the
 * original points, and the boundary face with its edges. The edge checks project a point onto the
 * boundary plane and test whether it lies within 0.01 of a boundary edge. GetEdgeType combines
 * these checks into a SingleEdgeType. IsPointInsideBoundary tests the projected point against the
 * original face rather than the boundary, so it follows the real outline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Vector3 = Tekla.Common.Geometry.Vector3;

namespace TimberFrame.Framework.BaseExtensions.Collectors
{
    public class BoundaryPointCollector
    {
        private readonly List<Vector3> _localPoints;
        private readonly Face3 _boundaryFace;
        private readonly IList<Segment3> _boundaryEdges;
        private readonly Face3 _originalFace;

        public BoundaryPointCollector(List<Vector3> inputPoints)
        {
            // The list is kept by reference, so the extreme-value lookups below read its current
            // contents each time.
            _localPoints = inputPoints;
            _originalFace = new Face3(inputPoints);
            var boundaryPoints = GetBoundaryPoints();
            // The boundary face and its edges are fixed here, while GetBoundaryPoints and
            // IsBoundaryPoint recompute the corners on every call.
            _boundaryFace = new Face3(boundaryPoints);
            _boundaryEdges = _boundaryFace.GetEdgeSegments();
        }

        private double GetMinX()
        {
            var minX = _localPoints.Min(p => p.X);
            return minX;
        }

        private double GetMinY()
        {
            var minY = _localPoints.Min(p => p.Y);
            return minY;
        }

        private double GetMinZ()
        {
            var minZ = _localPoints.Min(p => p.Z);
            return minZ;
        }

        private double GetMaxX()
        {
            var maxX = _localPoints.Max(p => p.X);
            return maxX;
        }

        private double GetMaxY()
        {
            var maxY = _localPoints.Max(p => p.Y);
            return maxY;
        }

        private double GetMaxZ()
        {
            var maxZ = _localPoints.Max(p => p.Z);
            return maxZ;
        }

        /// <summary>
        /// Corners come in this order: (minX,minY,minZ), (maxX,minY,minZ), (maxX,maxY,maxZ),
        /// (minX,maxY,maxZ), so Y and Z rise together between the first and second pair. For
        /// example, points (0,0,0), (4,0,0) and (4,3,2) give (0,0,0), (4,0,0), (4,3,2) and (0,3,2).
        /// An empty list makes Min throw InvalidOperationException.
        /// </summary>
        public List<Vector3> GetBoundaryPoints()
        {
            var boundaryPoints = new List<Vector3>
            {
                new Vector3(GetMinX(), GetMinY(), GetMinZ()),
                new Vector3(GetMaxX(), GetMinY(), GetMinZ()),
                new Vector3(GetMaxX(), GetMaxY(), GetMaxZ()),
                new Vector3(GetMinX(), GetMaxY(), GetMaxZ())
            };

            return boundaryPoints;
        }

        public Face3 GetBoundaryFace()
        {
            return new Face3(GetBoundaryPoints());
        }

        /// <summary>
        /// Projects the point onto the boundary plane and returns true only when the projection
        /// lies within 0.01 of one of the four corners.
        /// </summary>
        public bool IsBoundaryPoint(Vector3 pointToCheck)
        {
            var boundaryPoints = GetBoundaryPoints();
            var boundaryFace = new Face3(boundaryPoints);
            var projectedPoint = DistancePlane3.ClosestPointTo(boundaryFace.Plane, pointToCheck);
            var distances = boundaryPoints.Select(s => s.DistanceTo(projectedPoint));
            return distances.Any(d => Math.Abs(d) < 0.01);
        }

        /// <summary>
        /// True when the point, projected onto the boundary plane, lies within 0.01 of any boundary
        /// edge, so the point's height off the plane does not count.
        /// </summary>
        private bool IsOnBoundaryEdge(Vector3 pointToCheck)
        {
            var projectedPoint = DistancePlane3.ClosestPointTo(_boundaryFace.Plane, pointToCheck);
            var distances = _boundaryEdges.Select(s => s.DistanceTo(projectedPoint));
            return distances.Any(d => Math.Abs(d) < 0.01);
        }

        /// <summary>
        /// True only when exactly one end lies on a boundary edge; if both ends or neither end lie
        /// on one, the result is false.
        /// </summary>
        public bool IsEdgePartlyInFace(Segment3 edge)
        {
            var startPointIsBoundary = IsOnBoundaryEdge(edge.NegativeEnd);
            var endPointIsBoundary = IsOnBoundaryEdge(edge.PositiveEnd);
            if (startPointIsBoundary && !endPointIsBoundary) return true;
            if (endPointIsBoundary && !startPointIsBoundary) return true;
            return false;
        }
        /// <summary>
        /// True when neither end lies on a boundary edge.
        /// </summary>
        public bool IsEdgeFullInFace(Segment3 edge)
        {
            var startPointIsBoundary = IsOnBoundaryEdge(edge.NegativeEnd);
            var endPointIsBoundary = IsOnBoundaryEdge(edge.PositiveEnd);
            return !startPointIsBoundary && !endPointIsBoundary;
        }
        public bool IsEdgeOnBoundaryEdge(Segment3 edge)
        {
            var startPointIsBoundary = IsOnBoundaryEdge(edge.NegativeEnd);
            var endPointIsBoundary = IsOnBoundaryEdge(edge.PositiveEnd);
            return startPointIsBoundary && endPointIsBoundary;
        }
        private bool IsEdgeOriginOnBoundaryEdge(Segment3 edge)
        {
            var startPointIsBoundary = IsOnBoundaryEdge(edge.Origin);
            return startPointIsBoundary;
        }

        /// <summary>
        /// If both ends lie on boundary edges, the edge is FullBoundaryEdge when its Origin also
        /// lies on one and SkewBoundaryEdge otherwise. If exactly one end does, it is
        /// PartlyBoundaryEdge. Otherwise it is NoBoundaryEdge.
        /// </summary>
        public SingleEdgeType GetEdgeType(Segment3 edge)
        {
            if (IsEdgeOnBoundaryEdge(edge))
            {
                if (IsEdgeOriginOnBoundaryEdge(edge))
                {
                    return SingleEdgeType.FullBoundaryEdge;
                }
                return SingleEdgeType.SkewBoundaryEdge;
            }
            if (IsEdgePartlyInFace(edge)) return SingleEdgeType.PartlyBoundaryEdge;
            return SingleEdgeType.NoBoundaryEdge;
        }

        /// <summary>
        /// Checks against the original face, so a point inside the boundary rectangle but outside
        /// the original polygon returns false. The distance must be under 0.01.
        /// </summary>
        public bool IsPointInsideBoundary(Vector3 pointToCheck)
        {
            var projectedPoint = DistancePlane3.ClosestPointTo(_boundaryFace.Plane, pointToCheck);
            var distanceToOriginal = _originalFace.DistanceTo(projectedPoint);
            return distanceToOriginal < 0.01;
        }
    }
}
