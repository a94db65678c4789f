/*
 * Places the electrical tubes that run from the top of a box up to the edge of the panel, and
 * optionally a second box at that edge. The constructor derives an outside plane from the panel
 * contour, and an inside plane and face offset from it along AxisY. Create searches upward from
 * the box top for the inside face's edge, shifts and trims that line, then runs CreateTopBox
 * before CreateTopTubes. Each tube starts as six collinear points, may gain a bend to a plane at
 * either end, and is inserted as a polybeam with rounded bends. Default tubes are created on first
 * use and written back onto the ElectraBox, and each step logs and swallows its own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Statics;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.TubeCreators
{
    public class TopTubeCreator
    {
        private readonly PluginInput _input;
        private readonly ElectraBox _electraBox;
        private readonly ElectraBoxQ _boxQ;
        /// <summary>
        /// Plane of the panel contour itself; TubeOutside ends are projected onto it.
        /// </summary>
        private readonly Plane3 _outsidePlane;
        /// <summary>
        /// Parallel plane that the top box, TubeInside ends and the upward search all lie on.
        /// </summary>
        private readonly Plane3 _insidePlane;
        private readonly Face3 _insideFace;

        public TopTubeCreator(PluginInput input, ElectraBox electraBox)
        {
            _input = input;
            _electraBox = electraBox;
            _boxQ = electraBox.BoxQ;

            List<Vector3> contour = new List<Vector3>(_input.ViewModel.General.PolygonGeometry.PolygonContour);
            _outsidePlane = new Face3(contour).Plane;

            // The contour moves along +AxisY by the frame profile height, then by the summed
            // inside plate thicknesses. For example, a height of 90 with plates of 12 and 15 puts
            // the inside plane 117 from the outside plane.
            contour = contour.Translate(_input.ViewModel.General.Frame.DefaultProfileHeight * _input.PickerInput.AxisY);
            contour = contour.Translate(_input.ViewModel.General.Frame.InsidePlates.Sum(s => s.PlateQ.GetThickness()) * _input.PickerInput.AxisY);

            _insidePlane = new Face3(contour).Plane;
            _insideFace = new Face3(contour);
        }

        public void Create()
        {
            try
            {
                // Built from the box centre along AxisX, with half the box width as its size;
                // raised by half the box height, it lies on the box's top edge.
                Segment3 boxSegment = new Segment3(_electraBox.CenterLocation, _input.PickerInput.AxisX, _boxQ.Width * 0.5);
                Segment3 topSegment = boxSegment.Translate(_input.PickerInput.AxisZ * (_boxQ.Height * 0.5));
                // Projecting onto the inside plane puts the search line in the plane of
                // _insideFace, so it can meet that face's edges; only edges within 10000 along
                // AxisZ are found.
                Vector3 startPoint = DistancePlane3.ClosestPointTo(_insidePlane, topSegment.Origin);
                Segment3 searchLine = new Segment3(startPoint, startPoint + 10000d * _input.PickerInput.AxisZ);

                List<Vector3> intersections = searchLine
                    .IntersectionPointsWith(_insideFace.GetEdgeSegments(), false, GeometryTolerance.Graphics)
                    .ToList();

                Segment3? centerLine = null;
                if (intersections.Any())
                {
                    // Exactly one crossing is required; none or several leave centerLine empty.
                    if (intersections.Count == 1)
                    {
                        centerLine = new Segment3(startPoint, intersections[0]);
                    }
                }

                // Without a centre line neither the top box nor any tube is created; only a
                // warning is logged.
                if (!centerLine.HasValue)
                {
                    this.LogWarning("Geen centerline kunnen maken voor de buis in Create in TopTubeCreator", null);
                    return;
                }

                // Both shifts run along -AxisY, away from the inside plane. For example, a Length
                // of 60 and a TubeCenterOffset of 5 put the tube axis 45 + 5 = 50 behind it.
                Segment3 tubeSegment = centerLine.Value.Translate(_electraBox.Length * 0.75 * -_input.PickerInput.AxisY);
                tubeSegment = tubeSegment.Translate(_electraBox.TubeCenterOffset * -_input.PickerInput.AxisY);
                // Trims OffsetTop off the top end only. Positive amounts shorten the segment,
                // which the point order in GetPolyPoints also depends on.
                tubeSegment = tubeSegment.ResizeFromBothSides(0d, _electraBox.OffsetTop);

                // Must run before the InsideBox shortening below, because the box is positioned at
                // this segment's untrimmed top end.
                CreateTopBox(tubeSegment);

                if (_electraBox.TopPointType == ElectraPointType.InsideBox)
                {
                    // With a top box, the tube loses another TopBoxQ height at the top end so
                    // it ends below the top box.
                    tubeSegment = tubeSegment.ResizeFromBothSides(0d, _electraBox.TopBoxQ.Height);
                }

                CreateTopTubes(tubeSegment);
            }
            catch (Exception exception)
            {
                this.LogError("Error in Create in TopTubeCreator", exception);
            }
        }

        /// <summary>
        /// Acts only for TopPointType InsideBox. The box starts on the inside plane level with the
        /// segment's top end and runs one ElectraBox Length along -AxisY.
        /// </summary>
        private void CreateTopBox(Segment3 segment)
        {
            try
            {
                if (_electraBox.TopPointType == ElectraPointType.InsideBox)
                {
                    Vector3 boxStart = DistancePlane3.ClosestPointTo(_insidePlane, segment.PositiveEnd);
                    Vector3 boxEnd = boxStart + _electraBox.Length * -_input.PickerInput.AxisY;
                    Segment3 boxSegment = new Segment3(boxStart, boxEnd);

                    var box = _electraBox.TopBoxQ.Insert(boxSegment, _electraBox.Zone);

                    if (_electraBox.CutParts)
                    {
                        var partsForCutting = PartTracker.GetAllPartsForCutting();
                        // Parts whose Name equals the box profile's name or TubeName are excluded;
                        // every other tracked part is cut by the new box.
                        partsForCutting = partsForCutting.Where(s => !s.Name.Equals(_electraBox.BoxQ.Name)).ToList();
                        partsForCutting = partsForCutting.Where(s => !s.Name.Equals(_electraBox.TubeName)).ToList();
                        CutHelper.CutWithPart(partsForCutting, box);
                    }
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateTopBox in TopTubeCreator", exception);
            }
        }

        /// <summary>
        /// Double inserts two tubes via the left and right paths, and Middle inserts one on the
        /// line itself. None, or any other value, inserts nothing.
        /// </summary>
        private void CreateTopTubes(Segment3 segment)
        {
            try
            {
                switch (_electraBox.TopTube)
                {
                    case ElectraTubeSide.Double:
                        CreateDoubleTube(segment);
                        break;
                    case ElectraTubeSide.Right:
                        CreateRightTube(segment);
                        break;
                    case ElectraTubeSide.Left:
                        CreateLeftTube(segment);
                        break;
                    case ElectraTubeSide.Middle:
                        CreateMiddleTube(segment);
                        break;
                    case ElectraTubeSide.None:
                        break;
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateTopTubes in TopTubeCreator", exception);
            }
        }

        /// <summary>
        /// TubeTopLeft is created on first use and stored on the ElectraBox, so later runs reuse it
        /// together with its Points and IsManualChanged.
        /// </summary>
        private void CreateLeftTube(Segment3 segment)
        {
            try
            {
                if (_electraBox.TubeTopLeft == null)
                {
                    _electraBox.TubeTopLeft = ElectraTube.GetDefault();
                }

                double halfDiameter = _electraBox.TubeDiameter * 0.5;
                // Half a diameter along +AxisX puts the tube wall on the centre line; the right
                // tube moves along -AxisX. With Double and a diameter of 20, the two axes
                // therefore lie 10 on either side of the line.
                Segment3 tubeSegment = segment.Translate(halfDiameter * _input.PickerInput.AxisX);
                List<Vector3> tubePoints = GetPolyPoints(tubeSegment);
                InsertTube(tubePoints, _electraBox.TubeTopLeft);
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateLeftTube in TopTubeCreator", exception);
            }
        }

        private void CreateRightTube(Segment3 segment)
        {
            try
            {
                if (_electraBox.TubeTopRight == null)
                {
                    _electraBox.TubeTopRight = ElectraTube.GetDefault();
                }

                double halfDiameter = _electraBox.TubeDiameter * 0.5;
                Segment3 tubeSegment = segment.Translate(halfDiameter * -_input.PickerInput.AxisX);
                List<Vector3> tubePoints = GetPolyPoints(tubeSegment);
                InsertTube(tubePoints, _electraBox.TubeTopRight);
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateRightTube in TopTubeCreator", exception);
            }
        }

        /// <summary>
        /// Each side has its own try/catch, so a failure on the left still lets the right tube be
        /// inserted.
        /// </summary>
        private void CreateDoubleTube(Segment3 segment)
        {
            try
            {
                CreateLeftTube(segment);
                CreateRightTube(segment);
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateDoubleTube in TopTubeCreator", exception);
            }
        }

        private void CreateMiddleTube(Segment3 segment)
        {
            try
            {
                if (_electraBox.TubeTopMiddle == null)
                {
                    _electraBox.TubeTopMiddle = ElectraTube.GetDefault();
                }

                List<Vector3> tubePoints = GetPolyPoints(segment);
                InsertTube(tubePoints, _electraBox.TubeTopMiddle);
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateMiddleTube in TopTubeCreator", exception);
            }
        }

        private void InsertTube(List<Vector3> tubePoints, ElectraTube tube)
        {
            try
            {
                Vector3 lastPoint = tubePoints.Last();
                Vector3 firstPoint = tubePoints.First();

                // CenterPointType acts on the first point, the end nearest the box; None and
                // InsideBox keep a straight start.
                switch (_electraBox.CenterPointType)
                {
                    case ElectraPointType.None:
                        break;
                    case ElectraPointType.InsideBox:
                        break;
                    case ElectraPointType.TubeInside:
                        // The new start lies on the inside plane, pushed ExtraLengthCenterTop
                        // further along +AxisY. The old first point goes back at index 1, so the
                        // list grows by one and the tube bends there; TubeOutside does the same on
                        // the outside plane along -AxisY.
                        Vector3 insideStart = DistancePlane3.ClosestPointTo(_insidePlane, firstPoint) + _electraBox.ExtraLengthCenterTop * _input.PickerInput.AxisY;
                        tubePoints.RemoveAt(0);
                        tubePoints.Insert(0, insideStart);
                        tubePoints.Insert(1, firstPoint);
                        break;
                    case ElectraPointType.TubeOutside:
                        Vector3 outsideStart = DistancePlane3.ClosestPointTo(_outsidePlane, firstPoint) + _electraBox.ExtraLengthCenterTop * -_input.PickerInput.AxisY;
                        tubePoints.RemoveAt(0);
                        tubePoints.Insert(0, outsideStart);
                        tubePoints.Insert(1, firstPoint);
                        break;
                }

                // Mirrors the start handling on the last point using ExtraLengthTop. Removing and
                // re-adding lastPoint leaves it in place, so only the new end is appended; with
                // both ends bent, the list holds eight points.
                switch (_electraBox.TopPointType)
                {
                    case ElectraPointType.None:
                        break;
                    case ElectraPointType.InsideBox:
                        break;
                    case ElectraPointType.TubeInside:
                        Vector3 insideEnd = DistancePlane3.ClosestPointTo(_insidePlane, lastPoint) + _electraBox.ExtraLengthTop * _input.PickerInput.AxisY;
                        tubePoints.RemoveAt(tubePoints.Count - 1);
                        tubePoints.Add(lastPoint);
                        tubePoints.Add(insideEnd);
                        break;
                    case ElectraPointType.TubeOutside:
                        Vector3 outsideEnd = DistancePlane3.ClosestPointTo(_outsidePlane, lastPoint) + _electraBox.ExtraLengthTop * -_input.PickerInput.AxisY;
                        tubePoints.RemoveAt(tubePoints.Count - 1);
                        tubePoints.Add(lastPoint);
                        tubePoints.Add(outsideEnd);
                        break;
                }

                // A tube marked IsManualChanged keeps its stored Points and the computed ones are
                // dropped; the rounding below indexes into whichever points the tube holds.
                if (!tube.IsManualChanged)
                {
                    tube.Points = tubePoints;
                }

                List<PolyPointQ> polyPoints = tube.Points.Select(s => new PolyPointQ(s)).ToList();

                // Rounds the bend at index 1 with a radius 5 less than the first leg. For example,
                // a 40 leg gives 35 and a 53 leg gives 48, while any leg above 55 is first set to
                // 50 and gives 45. The bend second from the end is rounded the same way from the
                // last leg.
                if (_electraBox.CenterPointType == ElectraPointType.TubeInside || _electraBox.CenterPointType == ElectraPointType.TubeOutside)
                {
                    double startDistance = DistanceVector3.DistanceTo(tube.Points[0], tube.Points[1]);
                    if (startDistance > 55d)
                    {
                        startDistance = 50d;
                    }

                    polyPoints[1].Chamfer.Type = ChamferType.Rounding;
                    polyPoints[1].Chamfer.ChamferX = startDistance - 5d;
                }

                if (_electraBox.TopPointType == ElectraPointType.TubeInside || _electraBox.TopPointType == ElectraPointType.TubeOutside)
                {
                    double endDistance = DistanceVector3.DistanceTo(tube.Points[tube.Points.Count - 1], tube.Points[tube.Points.Count - 2]);
                    if (endDistance > 55d)
                    {
                        endDistance = 50d;
                    }

                    polyPoints[tube.Points.Count - 2].Chamfer.Type = ChamferType.Rounding;
                    polyPoints[tube.Points.Count - 2].Chamfer.ChamferX = endDistance - 5d;
                }

                var polyBeam = tube.TubeQ.Insert(polyPoints, _electraBox.Zone);

                if (_electraBox.CutParts)
                {
                    var partsForCutting = PartTracker.GetAllPartsForCutting();
                    partsForCutting = partsForCutting.Where(s => !s.Name.Equals(_electraBox.BoxQ.Name)).ToList();
                    partsForCutting = partsForCutting.Where(s => !s.Name.Equals(_electraBox.TubeName)).ToList();
                    CutHelper.CutWithPart(partsForCutting, polyBeam);
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in InsertTube in TopTubeCreator", exception);
            }
        }

        /// <summary>
        /// Returns six collinear points: the segment's ends, then points 20 and 35 percent of its
        /// rounded length in from each end. For a length of 1000 they fall at 0, 200, 350, 650, 800
        /// and 1000.
        /// </summary>
        private List<Vector3> GetPolyPoints(Segment3 segment)
        {
            double length = segment.Length().Round(0);
            Segment3 outerSegment = segment.ResizeFromBothSides(length * 0.2, length * 0.2);
            Segment3 innerSegment = segment.ResizeFromBothSides(length * 0.35, length * 0.35);

            List<Vector3> points = new List<Vector3>
            {
                segment.NegativeEnd,
                outerSegment.NegativeEnd,
                innerSegment.NegativeEnd,
                innerSegment.PositiveEnd,
                outerSegment.PositiveEnd,
                segment.PositiveEnd
            };
            return points;
        }
    }
}
