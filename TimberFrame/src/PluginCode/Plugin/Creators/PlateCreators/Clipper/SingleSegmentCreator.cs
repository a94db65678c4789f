/*
 * Breaks a plate outline into edge pieces. The outline and its cut loops are merged first, then
 * cut loops and split lines are projected onto the outline's plane. The constructor does all
 * set-up, so GetSegments can be called directly. It gathers outline, cut and split edges, each
 * tagged with a type and counter, and collects the nodes where pieces may start or end. It then
 * splits each edge at the nodes lying on it and keeps only pieces whose start is within 0.01 of
 * the face that has the cuts as holes.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.BIM.Geometry;

using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Models;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper
{
    public class SingleSegmentCreator
    {
        private readonly List<Vector3> _outsidePoints;
        /// <summary>
        /// Cut loops left by the merger that do not touch the outline, still in their unprojected
        /// positions.
        /// </summary>
        private readonly List<List<Vector3>> _cuts;
        private readonly List<Segment3> _splitLines;
        /// <summary>
        /// Outline with the projected cut loops as holes, used to test whether a piece's start lies
        /// on the plate.
        /// </summary>
        private readonly Face3 _exactFace;
        private readonly Plane3 _basePlane;
        public SingleSegmentCreator(List<Vector3> outsidePoints, List<List<Vector3>> cuts, List<Segment3> splitLines)
        {
            var polygonMerger = new Merger.PolygonMerger(outsidePoints, cuts);
            polygonMerger.Execute();
            _outsidePoints = polygonMerger.GetOutsidePoints();
            _cuts = polygonMerger.GetNoneTouchingPolygons();
            // Equal split lines are reduced to one here, so a repeated line does not add its edge
            // twice.
            _splitLines = splitLines.Distinct(new SegmentComparer()).ToList();
            // The plane must be set before GetProjectedFace runs, because that method and every
            // later projection read it.
            _basePlane = new Face3(_outsidePoints).Plane;
            _exactFace = GetProjectedFace();
        }

        public List<SegmentCounter> GetSegments()
        {
            List<SegmentCounter> result = new List<SegmentCounter>();
            AddOutsidePoints(result);
            AddCutPoints(result);
            AddSplitLinePoints(result);

            // The edges are first gathered whole, and then divided at the nodes found on them.
            return GetDividedSegments(result);
        }

        private void AddOutsidePoints(List<SegmentCounter> result)
        {
            // Each outline edge gets counter 1 and the Outside type, which GetDividedSegments uses
            // to handle it in its first pass.
            result.AddRange(_outsidePoints.ToLinkedSegmentList().Select(s =>
            new SegmentCounter
            {
                Counter = 1,
                Type = SegmentType.Outside,
                Segment = s
            }));
        }

        public Face3 GetProjectedFace()
        {
            List<Face3> cutFaces = new List<Face3>();
            foreach(var loop in _cuts)
            {
                // Cut points are projected onto the plane in the same way here as in AddCutPoints
                // and GetAllNodes, so nodes and edge ends match within the 0.01 tolerance.
                var projectPoints = loop.Select(p => DistancePlane3.ClosestPointTo(_basePlane, p)).ToList();
                cutFaces.Add(new Face3(projectPoints));
            }
            var exactFace = new Face3(_outsidePoints, cutFaces);

            return exactFace;
        }

        private void AddSplitLinePoints(List<SegmentCounter> result)
        {
            foreach (var splitLine in _splitLines)
            {
                // Split line ends are projected onto the plane. Split edges get counter 2, while
                // outline and cut edges get 1. The counter is carried unchanged onto every piece
                // cut from the edge.
                Vector3 e1 = DistancePlane3.ClosestPointTo(_basePlane, splitLine.NegativeEnd);
                Vector3 e2 = DistancePlane3.ClosestPointTo(_basePlane, splitLine.PositiveEnd);

                Segment3 segment = new Segment3(e1, e2);
                result.Add(new SegmentCounter
                {
                    Counter = 2,
                    Type = SegmentType.Split,
                    Segment = segment
                });
            }
        }

        private void AddCutPoints(List<SegmentCounter> result)
        {

            foreach (var loop in _cuts)
            {
                var projectPoints = loop.Select(p => DistancePlane3.ClosestPointTo(_basePlane, p)).ToList();
                result.AddRange(projectPoints.ToLinkedSegmentList().Select(s =>
                new SegmentCounter
                {
                    Counter = 1,
                    Type = SegmentType.Cut,
                    Segment = s
                }));
            }
        }

        /// <summary>
        /// Outline edges are handled in the first loop and cut or split edges in the second. Only
        /// outline pieces get an OutsideSegment. An edge with fewer than two nodes on it adds
        /// nothing.
        /// </summary>
        private List<SegmentCounter> GetDividedSegments(List<SegmentCounter> segmentsWithCounter)
        {
            var nodes = GetAllNodes(segmentsWithCounter);
            List<SegmentCounter> result = new List<SegmentCounter>();

            foreach (var segmentCounted in segmentsWithCounter)
            {
                if (segmentCounted.Type == SegmentType.Outside)
                {
                    var segment = segmentCounted.Segment;
                    var possibleSegmentPoints = nodes.Where(p => p.DistanceTo(segment) < 0.01).ToList();

                    // With exactly two nodes, the edge has no inner node and is kept whole in its
                    // own direction.
                    if (possibleSegmentPoints.Count == 2)
                    {
                        var added = segmentCounted.Segment;
                        if (_exactFace.DistanceTo(added.Origin) < 0.01)
                        {
                            result.Add(new SegmentCounter
                            {
                                Segment = added,
                                OutsideSegment = GetOutsideSegment(added, _exactFace),
                                Type = segmentCounted.Type,
                                Counter = segmentCounted.Counter
                            });
                        }
                    }
                    else if (possibleSegmentPoints.Count > 1)
                    {
                        // With three or more nodes, they are sorted by distance from the edge's
                        // negative end and linked in order. For example, edge (0,0)-(10,0) with a
                        // split crossing at (4,0) gives nodes at distances 0, 4 and 10, so the
                        // pieces are (0,0)-(4,0) and (4,0)-(10,0).
                        var reorderedPoints = possibleSegmentPoints.Select(s => new OrderPoint
                        { Distance = s.DistanceTo(segmentCounted.Segment.NegativeEnd), Point = s }).OrderBy(s => s.Distance).Select(p => p.Point);

                        var reorderedSegments = reorderedPoints.ToLinkedSegmentList(false);
                        foreach (var added in reorderedSegments)
                        {
                            if (_exactFace.DistanceTo(added.Origin) < 0.01)
                            {
                                result.Add(new SegmentCounter
                                {
                                    Segment = added,
                                    OutsideSegment = GetOutsideSegment(added, _exactFace),
                                    Type = segmentCounted.Type,
                                    Counter = segmentCounted.Counter
                                });
                            }
                        }
                    }
                }
            }
            foreach (var segmentCounted in segmentsWithCounter)
            {
                if (segmentCounted.Type != SegmentType.Outside)
                {
                    var segment = segmentCounted.Segment;
                    var possibleSegmentPoints = nodes.Where(p => p.DistanceTo(segment) < 0.01).ToList();

                    if (possibleSegmentPoints.Count == 2)
                    {
                        // For cut and split edges, the piece is rebuilt from the two nodes in
                        // node-list order, not from the edge's own ends.
                        var added = new Segment3(possibleSegmentPoints[0], possibleSegmentPoints[1]);
                        if (_exactFace.DistanceTo(added.Origin) < 0.01)
                        {
                            result.Add(new SegmentCounter
                            {
                                Segment = added,
                                Type = segmentCounted.Type,
                                Counter = segmentCounted.Counter
                            });
                        }
                    }
                    else if (possibleSegmentPoints.Count > 1)
                    {
                        // The line through the first two nodes is lengthened by 50000, so its
                        // negative end lies far from the nodes. Sorting by distance from that end
                        // then orders the nodes along the line, provided that end lies beyond all
                        // of them.
                        var reorderSegment = new Segment3(possibleSegmentPoints[0], possibleSegmentPoints[1]).Extend(50000);
                        var reorderedPoints = possibleSegmentPoints.Select(s => new OrderPoint
                        { Distance = s.DistanceTo(reorderSegment.NegativeEnd), Point = s }).OrderBy(s => s.Distance).Select(p => p.Point);

                        var reorderedSegments = reorderedPoints.ToLinkedSegmentList(false);
                        foreach (var added in reorderedSegments)
                        {
                            // Only the piece's origin is tested, so a piece is dropped when its
                            // start lies off the face, such as inside a cut hole or outside the
                            // outline.
                            if (_exactFace.DistanceTo(added.Origin) < 0.01)
                            {
                                result.Add(new SegmentCounter
                                {
                                    Segment = added,
                                    Type = segmentCounted.Type,
                                    Counter = segmentCounted.Counter
                                });
                            }
                        }
                    }
                }
            }
            

            return result;
        }

        private Segment3 GetOutsideSegment(Segment3 possibleSegment, Face3 currentFace)
        {
            // The cross product of the piece direction and the face normal gives a direction in
            // the plane, perpendicular to the piece.
            UnitVector3 outsideDirecectionVector = possibleSegment.Direction.UnitCross(currentFace.Normal);
            Segment3 testSegment = new Segment3(possibleSegment.Origin, possibleSegment.Origin + 5 * outsideDirecectionVector);
            var dist = possibleSegment.DistanceTo(testSegment.PositiveEnd);

            // When the test end lies further than 0.01 from the piece, the piece is returned as it
            // is. Otherwise it is returned with its ends swapped.
            if (dist > 0.01)
            {
                return possibleSegment;
            }
            else
                return new Segment3(possibleSegment.PositiveEnd, possibleSegment.NegativeEnd);
        }

        private List<Vector3> GetAllNodes(List<SegmentCounter> segmentsWithCounter)
        {
            List<Vector3> nodes = new List<Vector3>();
            // Nodes are the outline corners, the projected cut corners, and the points where
            // projected split lines cross any gathered edge.
            nodes.AddRange(_outsidePoints);

            foreach (var loop in _cuts)
            {
                var projectPoints = loop.Select(p => DistancePlane3.ClosestPointTo(_basePlane, p)).ToList();
                nodes.AddRange(projectPoints);
            }

            var segmentsList = segmentsWithCounter.Select(s => s.Segment).ToList();
            foreach (var splitLine in _splitLines)
            {
                var projectSegment = new Segment3(DistancePlane3.ClosestPointTo(_basePlane, splitLine.NegativeEnd), DistancePlane3.ClosestPointTo(_basePlane, splitLine.PositiveEnd));
                // Split lines are tested against every gathered edge, including the split edges,
                // so crossings between split lines also become nodes.
                var intersectionPoints = projectSegment.IntersectionPointsWith(segmentsList, false, GeometryTolerance.Graphics).ToList();

                if (intersectionPoints.Any())
                {
                    nodes.AddRange(intersectionPoints);
                }
            }

            // Duplicates are removed because corners and crossing points can repeat, and repeats
            // would change the node counts checked in GetDividedSegments.
            nodes.RemoveDuplicates();

            return nodes;
        }
    }
}
