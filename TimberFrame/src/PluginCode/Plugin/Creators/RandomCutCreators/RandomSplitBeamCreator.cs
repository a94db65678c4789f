/*
 * Splits one beam into pieces wherever another part from PartTracker's cutting candidates crosses
 * it. The random part itself is skipped. For each crossing part whose bounding box collides with
 * the beam, a short segment is made where the beam's centre line meets the crossing part's plane.
 * Its ends are projected onto the start–end line, and those points join the beam's own start and
 * end. The sorted points are linked into consecutive segments. Each segment not lying on a split
 * segment becomes a new beam cloned from the original, in the random part's zone. Finally the
 * original beam is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseObjects.Casters;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Interfaces;
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.RandomCutCreators
{
    public class RandomSplitBeamCreator
    {
        #region Variables
        private readonly PluginInput _input;
        private readonly IRandomQ _randomPart;
        private readonly Beam _originalBeam;

        #endregion

        public RandomSplitBeamCreator(PluginInput input, IRandomQ randomPart, Beam originalBeam)
        {
            _input = input;
            _randomPart = randomPart;
            _originalBeam = originalBeam;
        }

        #region Main Methods

        public void Create()
        {
            try
            {
                // The original start point is added first so the first piece begins at the beam's
                // start.
                var allPoints = new List<Vector3>
                {
                    _originalBeam.StartPoint.ToVector3()
                };
                // The original beam is converted once to a FrameBeamQ, and each new piece is
                // inserted from a clone of it.
                var frameBeamQ= _originalBeam.ToBeamQ<FrameBeamQ>();

                var splitSegments = new List<Segment3>();
                var originalSegment = new Segment3(_originalBeam.StartPoint.ToVector3(), _originalBeam.EndPoint.ToVector3());
                var teklaParts = PartTracker.GetAllPartsForCutting();

                // Detect the columns and use the split lines on the beam
                if (teklaParts.Count > 0)
                {
                    foreach (var c in teklaParts)
                    {
                        // The random part's Guid is parsed into a Guid for this test, so the
                        // random part's own entry is never used to split the beam.
                        if (c.Identifier.GUID.Equals(new Guid(_randomPart.Guid)))
                        {
                            continue;
                        }

                        var splitLine = InsertSplitByStanchion(_originalBeam, c);

                        if (splitLine != null)
                        {
                            // Projecting onto the start–end line keeps every split point on the
                            // beam's own axis, even when the split segment runs slightly off it.
                            var startPoint = originalSegment.ClosestPointTo(splitLine.Value.NegativeEnd);
                            var endPoint = originalSegment.ClosestPointTo(splitLine.Value.PositiveEnd);

                            allPoints.Add(startPoint);
                            allPoints.Add(endPoint);

                            splitSegments.Add(new Segment3(startPoint, endPoint));
                        }
                    }
                }

                // With no crossing parts, allPoints holds only start and end, giving one
                // full-length piece. The original is then rebuilt as a single clone.
                allPoints.Add(_originalBeam.EndPoint.ToVector3());

                // The points are ordered relative to the start point before being linked into
                // consecutive segments.
                var pointsSorted = allPoints.SortPoints(_originalBeam.StartPoint.ToVector3());
                var newSegmentLines = pointsSorted.ToLinkedSegmentList();

                foreach (var splitSegment in newSegmentLines)
                {
                    // Pieces whose Origin is within 1 of any split segment lie between a pair of
                    // split points and are dropped. For example, a beam from 0 to 6000 with split
                    // points 2950 and 3050 yields pieces 0–2950, 2950–3050 and 3050–6000. The
                    // middle piece lies on the split segment, so no beam is made there. With no
                    // split segments, All is true and every piece is inserted.
                    var distances = splitSegments.Select(s => s.DistanceTo(splitSegment.Origin));
                    // Check to see if splitLine doesn't collide with any layered beams
                    if (distances.All(s => s > 1))
                    {
                        var newBeam = frameBeamQ.Clone();
                        newBeam.Insert(splitSegment.NegativeEnd, splitSegment.PositiveEnd, _randomPart.Zone);
                    }

                }

                // The original is deleted even if some piece inserts failed, unless an exception
                // was thrown earlier in the method.
                _originalBeam.Delete();
            }
            catch (Exception e)
            {
                this.LogError("Error in Create in RandomSplitBeamCreator", e);
            }
        }

        /// <summary>
        /// Returns a split segment only when the two bounding boxes collide and teklaPart is a
        /// Beam; otherwise it returns null.
        /// </summary>
        private Segment3? InsertSplitByStanchion(Part teklaPart, Part layerPart)
        {
            try
            {
                var aabbLayerPart = layerPart.GetAABB();
                var aabbTeklaPart = teklaPart.GetAABB();

                if (aabbLayerPart != null && aabbTeklaPart != null)
                {
                    if (aabbTeklaPart.Collide(aabbLayerPart))
                    {
                        if (teklaPart is Beam beam)
                        {
                            var beamCreated = CreateSplitBeam(beam, layerPart);

                            if (beamCreated != null)
                            {
                                return beamCreated.Value;
                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in InsertSplitByStanchion in RandomSplitBeamCreator", e);
            }

            return null;
        }


        private Segment3? CreateSplitBeam(Beam beamToSplit, Part layerPart)
        {
            try
            {
                var layerPoints = layerPart.GetCenterLine(false).Cast<Point>().ToVector3List();
                var layerCoordinateSystem = layerPart.GetCoordinateSystem();
                // The same plane construction as the cut-beam path is used: it passes through
                // layerPart's first centre-line point, with layerPart's local Y axis as the
                // normal.
                var layerPlane = new Tekla.Common.Geometry.Plane3(layerCoordinateSystem.AxisY.ToUnitVector3(), layerPoints[0]);
                var teklaBeamLine = beamToSplit.GetCenterLine(false).Cast<Point>().ToVector3List().ToSegment();
                var intersection = Tekla.Common.Geometry.IntersectionPlane3.IntersectionWith(layerPlane, teklaBeamLine);

                if (intersection != null)
                {
                    var layerPartHeight = layerPart.GetAttributeProperty<double>("HEIGHT");

                    // The size is half the HEIGHT value used for cut beams, and there is no
                    // zero-length check here.
                    var intersectingLineNotMillled = new Tekla.Common.Geometry.Segment3(intersection.Value, teklaBeamLine.Direction, layerPartHeight * 0.5);

                    return intersectingLineNotMillled;
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateSplitBeam in RandomSplitBeamCreator", e);
            }

            return null;
        }


        #endregion
    }
}
