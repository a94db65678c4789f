/*
 * Merges an outer polygon with the inner polygons that touch its edges into a single outline, and
 * keeps the other inner polygons apart. The constructor projects every inner point onto the outer
 * polygon's plane. Execute then sorts the inner polygons by touching, cuts outer edges where
 * touching inner edges cross them, drops the parts both share, and chains the remaining segments
 * end to end into one point list. Every getter throws until Execute has finished, and the analyzed
 * getters rebuild corners and edges from that list on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Merger.MergerEnums;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Merger.MergerExtensions;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Merger.MergerModels;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Merger
{
    public class PolygonMerger
    {
         /// <summary>
         /// Kept as passed in and not projected; its plane is the reference for the inner points.
         /// </summary>
         private readonly List<Vector3> _outsidePolygon;
         /// <summary>
         /// Inner polygons after projection; FindTouchingPolygons puts each of them into exactly
         /// one of the two lists below.
         /// </summary>
         private readonly List<List<Vector3>> _insidePolygons;
         private readonly List<List<Vector3>> _noneTouchingPolygons;
         /// <summary>
         /// Filled by appending during Execute and never cleared; only these polygons take part in
         /// the merge.
         /// </summary>
         private readonly List<List<Vector3>> _touchingPolygons;
         private List<Vector3> _outsidePoints;
         /// <summary>
         /// Set only as the last step of Execute, so an exception during Execute leaves every
         /// getter throwing.
         /// </summary>
         private bool _isExecuted;

         public PolygonMerger(List<Vector3> outsidePolygon, List<List<Vector3>> insidePolygons)
        {
            _outsidePolygon = outsidePolygon;
            var outsideFace = new Face3(outsidePolygon);
            // Each inner point is replaced by its closest point on the outer plane, so later
            // distances and intersections are measured in one plane. New lists are built, and the
            // caller's inner lists stay as they were.
            _insidePolygons = insidePolygons.Select(s => s.Select(p => DistancePlane3.ClosestPointTo(outsideFace.Plane, p)).ToList()).ToList();
            _noneTouchingPolygons = new List<List<Vector3>>();
            _touchingPolygons = new List<List<Vector3>>();
            _outsidePoints = new List<Vector3>();
        }

        public void Execute()
        {
            // This must come first, because every step below works only on the touching polygons.
            FindTouchingPolygons();
            var orderedOutsideSegments = _outsidePolygon.ToLinkedSegmentList(); 
            // Edges of all touching inner polygons, pooled in one list that the next two calls
            // shrink in place.
            var orderedInsideSegments = _touchingPolygons.SelectMany(s => s.ToLinkedSegmentList()).ToList();
            // Returns the outer pieces to keep and removes from the inner pool each edge that
            // matches a dropped piece.
            var outsideSegments = GetIntersectingSegments(orderedOutsideSegments, orderedInsideSegments);
            // Runs against the uncut outer edges and removes inner edges that still lie on the
            // outline.
            CleanInsideSegments(orderedOutsideSegments, orderedInsideSegments);
            outsideSegments.AddRange(orderedInsideSegments);
            // Consumes outsideSegments, leaving it empty unless chaining stops early.
            var arrangedSegments = GetArrangedSegments(outsideSegments);
            _outsidePoints = arrangedSegments.GetPointsFromMergedSegments();
            _isExecuted = true;
        }

        /// <summary>
        /// Returns the stored list itself, so changes the caller makes show up in later calls.
        /// </summary>
        public List<Vector3> GetOutsidePoints()
        {
            if (_isExecuted)
            {
                return _outsidePoints;
            }

            throw new Exception("Execute the PolygonMerger first with the Execute method");
        }
        
        public List<MergerVectorX> GetAnalyzedPoints()
        {
            if (_isExecuted)
            {
                return GetVectorX(_outsidePoints);
            }

            throw new Exception("Execute the PolygonMerger first with the Execute method");
        }      

        /// <summary>
        /// Corners are classified first, then neighbouring corners are paired into edges.
        /// </summary>
        public List<MergerSegmentX> GetAnalyzedSegments()
        {
            if (_isExecuted)
            {
                return GetSegmentsX(GetVectorX(_outsidePoints));
            }

            throw new Exception("Execute the PolygonMerger first with the Execute method");
        }

        public List<List<Vector3>> GetNoneTouchingPolygons()
        {
            if (_isExecuted)
            {
                return _noneTouchingPolygons;
            }

            throw new Exception("Execute the PolygonMerger first with the Execute method");
        }

        public List<List<Vector3>> GetTouchingPolygons()
        {
            if (_isExecuted)
            {
                return _touchingPolygons;
            }

            throw new Exception("Execute the PolygonMerger first with the Execute method");
        }

        /// <summary>
        /// For each point of the closed outline, builds the triangle from its previous, own and
        /// next points and measures how far that triangle's centroid lies from the face of the
        /// whole outline. A centroid more than 0.01 away marks the corner Inside, otherwise it is
        /// Outside. For a square every corner triangle lies within the face, so all four corners
        /// are Outside.
        /// </summary>
        private List<MergerVectorX> GetVectorX(List<Vector3> framePointsWithOpening)
        {
            var returnValue = new List<MergerVectorX>();
            
            var referenceFace3 = new Face3(framePointsWithOpening);
            for (var index = 0; index < framePointsWithOpening.Count; index++)
            {
                // Indices wrap at both ends: with 4 points, index 3 has next 0 and index 0 has
                // previous 3.
                var nextIndex = index + 1;
                if (nextIndex >= framePointsWithOpening.Count)
                {
                    nextIndex -= framePointsWithOpening.Count;
                }
                var previousIndex = index - 1;
                if (previousIndex < 0)
                {
                    previousIndex = framePointsWithOpening.Count - 1;
                }

                var previousPoint = framePointsWithOpening[previousIndex];
                var point = framePointsWithOpening[index];
                var nextPoint = framePointsWithOpening[nextIndex];

                var face3 = new Face3(new List<Vector3>{previousPoint, point, nextPoint});
                var distance = DistanceFace3.DistanceTo(referenceFace3, face3.Points.GetCentroid());
                if (distance > 0.01)
                {
                    returnValue.Add(new MergerVectorX
                    {
                        CornerType = MergeCornerType.Inside,
                        Point = point,
                        NextSegment = new Segment3(point, nextPoint),
                        PreviousSegment = new Segment3(previousPoint, point)
                    });
                }
                else
                {
                    returnValue.Add(new MergerVectorX
                    {
                        CornerType = MergeCornerType.Outside,
                        Point = point,
                        NextSegment = new Segment3(point, nextPoint),
                        PreviousSegment = new Segment3(previousPoint, point)
                    });
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Pairs each corner with the next and wraps the last back to the first, so n corners give
        /// n edges. The two edges that meet at a corner share the same MergerVectorX object.
        /// </summary>
        private List<MergerSegmentX> GetSegmentsX(List<MergerVectorX> analyzedPoints)
        {
            var returnValue = new List<MergerSegmentX>();

            for (var index = 0; index < analyzedPoints.Count; index++)
            {
                var nextIndex = index + 1;
                if (nextIndex >= analyzedPoints.Count)
                {
                    nextIndex -= analyzedPoints.Count;
                }
                var point = analyzedPoints[index];
                var nextPoint = analyzedPoints[nextIndex];
                
                returnValue.Add(new MergerSegmentX
                {
                    NegativeEnd = point,
                    PositiveEnd = nextPoint
                });
            }

            return returnValue;
        }

        private void FindTouchingPolygons()
        {
            // Finding which polygons are touching the outside polygon
            var outsideSegments = _outsidePolygon.ToLinkedSegmentList();
            // A single inner edge close to any outer edge is enough to class the whole polygon as
            // touching.
            foreach (var polygon in _insidePolygons)
            {
                var insideSegments = polygon.ToLinkedSegmentList();
                var isTouching = false;
                foreach (var insideSegment in insideSegments)
                {
                    // Distances from this inner edge's origin to each outer edge.
                    var closestSegments = outsideSegments.Select(s => s.DistanceTo(insideSegment.Origin)).ToList();
                    // The distance is rounded to whole units before the test, so any edge whose
                    // midpoint lies under 0.5 from the outline counts as touching.
                    if (closestSegments.Any(s => s.Round(0) < 0.01))
                    {
                        isTouching = true;
                        break;
                    }
                }
                if (isTouching)
                {
                    _touchingPolygons.Add(polygon);
                }
                else
                {
                    _noneTouchingPolygons.Add(polygon);
                }
            }
        }

        /// <summary>
        /// Adds an outer edge's two end points to its crossings with inner edges, sorts all points
        /// from its negative end, and splits the edge into pieces between neighbouring points. A
        /// piece whose origin lies within 0.01 of an inner edge's origin counts as shared. That
        /// inner edge is removed from the caller's list and the piece is dropped. Outer edges
        /// without crossings pass through whole.
        /// </summary>
        private List<Segment3> GetIntersectingSegments(List<Segment3> outsideSegments, List<Segment3> insideSegments)
        {
            var returnValue = new List<Segment3>();
            foreach (var outsideSegment in outsideSegments)
            {
                var unorderedIntersectingPoints = outsideSegment.IntersectionPointsWith(insideSegments, false, GeometryTolerance.Graphics).ToList();
                if (unorderedIntersectingPoints.Any())
                {
                    unorderedIntersectingPoints.Insert(0, outsideSegment.NegativeEnd);
                    unorderedIntersectingPoints.Add(outsideSegment.PositiveEnd);
                    var orderedIntersectingPoints = unorderedIntersectingPoints
                        .SortPoints(outsideSegment.NegativeEnd);
                    // E.g. an edge from x=0 to x=100 with crossings at 40 and 60 gives the pieces
                    // 0–40, 40–60 and 60–100. If 40–60 is also an inner edge, only the first and
                    // last pieces are kept.
                    var orderedSegments = orderedIntersectingPoints.ToLinkedSegmentList(false);
                    foreach (var orderSegment in orderedSegments)
                    {
                        var distancesToInsidePolygons = insideSegments
                            .Select(s => s.Origin.DistanceTo(orderSegment.Origin))
                            .ToList();
                        if (distancesToInsidePolygons.Any(s => s < 0.01))
                        {
                            // Only the first matching inner edge is removed for each dropped
                            // piece.
                            var segment = insideSegments
                                .FirstOrDefault(s => s.Origin.DistanceTo(orderSegment.Origin) < 0.01);
                            var index = insideSegments.IndexOf(segment);
                            if (index > -1)
                            {
                                insideSegments.Remove(segment);
                            }
                        }
                        else
                        {
                            returnValue.Add(orderSegment);
                        }
                    }
                }
                else
                {
                    returnValue.Add(outsideSegment);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// For each outer edge, removes the first inner edge whose origin lies within 0.01 of it,
        /// so an inner edge lying on the outline is not chained a second time. At most one inner
        /// edge is removed per outer edge.
        /// </summary>
        private void CleanInsideSegments(List<Segment3> outsideSegments, List<Segment3> insideSegments)
        {
            foreach (var frameSegment in outsideSegments)
            {
                var distancesToInsidePolygons = insideSegments
                    .Select(s => s.Origin.DistanceTo(frameSegment))
                    .ToList();
                if (distancesToInsidePolygons.Any(s => s < 0.01))
                {
                    var segment = insideSegments
                        .FirstOrDefault(s => s.Origin.DistanceTo(frameSegment) < 0.01);
                    var index = insideSegments.IndexOf(segment);

                    if (index > -1)
                    {
                        insideSegments.Remove(segment);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the chain with the first pool segment. It then keeps appending the pool segment
        /// that touches the last one's positive end, turned to continue in the same direction,
        /// until the pool is empty. First throws on an empty pool.
        /// </summary>
        private List<Segment3> GetArrangedSegments(List<Segment3> singleSegments)
        {
            var returnValue = new List<Segment3>();
            var lastSegment = singleSegments
                .First();
            returnValue.Add(lastSegment);
            singleSegments.Remove(lastSegment);
            while(singleSegments.Count > 0)
            {
                var closest = lastSegment.GetClosestMergerSegment(singleSegments);
                if (closest.HasValue)
                {
                    returnValue.Add(closest.Value);
                    // The pool entry is looked up again by origin within 0.01. It is removed, and
                    // the chain advanced, only when the entry found has a non-zero origin.
                    var segment = singleSegments
                        .FirstOrDefault(s => s.Origin.DistanceTo(closest.Value.Origin) < 0.01);
                    if(!segment.Origin.ZeroVector())
                    {
                        singleSegments.Remove(segment);
                        lastSegment = closest.Value;
                    }
                }
                else
                {
                    // Nothing continues the chain, so a message box is shown and the partial chain
                    // is returned, leaving the rest in the pool.
                    MessageBox.Show("No hitting edge found... ComplexFrameCreator.cs");
                    return returnValue;
                }
                // Caps the chain at 1000 segments; past that a message is shown and the partial
                // chain is returned.
                if (returnValue.Count > 1000)
                {
                    MessageBox.Show("Something went wrong in calculation complex frame... ComplexFrameCreator.cs");
                    break;
                }
            }            
            return returnValue;
        }
    }
}
