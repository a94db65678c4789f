/*
 * Builds the bottom cable tubes, and optionally a bottom box, for one electrical box in a timber
 * frame wall, working in the picker's AxisX/AxisY/AxisZ frame. The constructor derives an outside
 * plane from the wall polygon and an inside plane shifted through the frame profile and the inside
 * plates. Create finds a center line below the box on the inside plane and resizes it. It then
 * calls CreateBottomBox and routes the line through CreateBottomTubes to the left, right, double
 * or middle builders. Each builder turns the line into polyline points with GetPolyPoints, and
 * InsertTube then extends, rounds, inserts and optionally cuts the tube.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Statics;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;

namespace TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.TubeCreators;

public class BottomTubeCreator
{
    /// <summary>
    /// Shared input whose ViewModel and PickerInput axes drive all geometry below.
    /// </summary>
    private readonly PluginInput _input;
    private readonly ElectraBox _electraBox;
    private readonly ElectraBoxQ _boxQ;
    /// <summary>
    /// Plane of the unshifted wall contour; TubeOutside end points are projected onto it.
    /// </summary>
    private readonly Plane3 _outsidePlane;
    private readonly Plane3 _insidePlane;
    private readonly Face3 _insideFace;

    public BottomTubeCreator(PluginInput input, ElectraBox electraBox)
    {
        _input = input;
        _electraBox = electraBox;
        _boxQ = electraBox.BoxQ;

        var insideContour = new List<Vector3>(_input.ViewModel.General.PolygonGeometry.PolygonContour);
        _outsidePlane = new Face3(insideContour).Plane;

        // Shifts the contour along AxisY by the frame profile height, e.g. a height of 70 moves
        // every contour point 70 units along AxisY.
        insideContour = insideContour.Translate(_input.ViewModel.General.Frame.DefaultProfileHeight * _input.PickerInput.AxisY);

        // Create clone polygon of outside with offset of plates
        insideContour = insideContour.Translate(_input.ViewModel.General.Frame.InsidePlates.Sum(s => s.PlateQ.GetThickness()) * _input.PickerInput.AxisY);
        
        // The inside plane and face both come from the contour after both shifts. With height 70
        // and inside plates of 12 and 15, they lie 97 units along AxisY from the outside plane.
        _insidePlane = new Face3(insideContour).Plane;
        _insideFace = new Face3(insideContour);
    }

    public void Create()
    {
        try
        {
            // Starting segment built from the box center, AxisX and half the box width; only its
            // Origin is used further on.
            Segment3 extendedSegment = new Segment3(_electraBox.CenterLocation, _input.PickerInput.AxisX,
                _boxQ.Width * 0.5);

            // Verlaag ons punt naar de helft van de hoogte van de box
            var translatedSegment = extendedSegment.Translate(-_input.PickerInput.AxisZ * (_boxQ.Height * 0.5));

            // Projects the lowered origin onto the inside plane, so the center line starts on the
            // same plane as _insideFace.
            var centerPoint = _insidePlane.ClosestPointTo(translatedSegment.Origin);

            // Probe segment of 10000 units along -AxisZ, long enough to reach an edge of the
            // inside face from the box.
            var straightUpSegment = new Segment3(centerPoint, centerPoint + 10000 * -_input.PickerInput.AxisZ);

            var edges = _insideFace.GetEdgeSegments();

            // Intersections are computed with graphics tolerance against every edge of the inside
            // face.
            var intersectionPoints =
                straightUpSegment.IntersectionPointsWith(edges, false, GeometryTolerance.Graphics).ToList();

            Segment3? centerLine = null;
            if (intersectionPoints.Any())
            {
                // Only a single crossing gives a center line. Zero crossings, or two or more (e.g.
                // the probe passing through an opening and a bottom edge), leave it null.
                if (intersectionPoints.Count == 1)
                    centerLine = new Segment3(centerPoint, intersectionPoints[0]);
            }

            if (centerLine == null)
            {
                this.LogWarning("Geen centerline kunnen maken voor de buis in Create in BottomTubeCreator");
                return;
            }

            // Moves the center line along -AxisY by three quarters of the box length and then by
            // TubeCenterOffset, placing the tubes off the inside plane.
            var extendedCenterLine = centerLine.Value.Translate(_electraBox.Length * 0.75 * -_input.PickerInput.AxisY);
            extendedCenterLine = extendedCenterLine.Translate(_electraBox.TubeCenterOffset * -_input.PickerInput.AxisY);
            // Resizes only the positive end, by OffsetBottom; CreateBottomBox reads that end, so
            // this must happen first.
            extendedCenterLine = extendedCenterLine.ResizeFromBothSides(0, _electraBox.OffsetBottom);

            CreateBottomBox(extendedCenterLine);

            // With an inside bottom box, the line is resized again at its positive end by the
            // bottom box height before the tubes are built.
            if (_electraBox.BottomPointType == ElectraPointType.InsideBox)
            {
                extendedCenterLine = extendedCenterLine.ResizeFromBothSides(0, _electraBox.BottomBoxQ.Height);
            }

            CreateBottomTubes(extendedCenterLine);
        }
        catch (Exception e)
        {
            this.LogError("Error in Create in BottomTubeCreator", e);
        }
    }

    /// <summary>
    /// Inserts the bottom box only for InsideBox. Its segment starts at the projection of the
    /// line's positive end onto the inside plane and runs the box Length along -AxisY.
    /// </summary>
    private void CreateBottomBox(Segment3 segment)
    {
        try
        {
            if (_electraBox.BottomPointType == ElectraPointType.InsideBox)
            {
                var startPoint = _insidePlane.ClosestPointTo(segment.PositiveEnd);
                var endPoint = startPoint + _electraBox.Length * -_input.PickerInput.AxisY;
                var boxSegment = new Segment3(startPoint, endPoint);
                _electraBox.BottomBoxQ.Insert(boxSegment, _electraBox.Zone);
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in CreateBottomBox in BottomTubeCreator", e);
        }
    }

    private void CreateBottomTubes(Segment3 segment)
    {
        try
        {
            // None and any unlisted value insert no tube.
            switch (_electraBox.BottomTube)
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
                default:
                    break;
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in CreateBottomTubes in BottomTubeCreator", e);
        }
    }

    private void CreateLeftTube(Segment3 segment)
    {
        try
        {
            // Left tube is the shared line shifted 10 units along AxisX; the right tube uses
            // -AxisX, so a double tube places two tubes 20 units apart.
            var newSegment = segment.Translate(10.0 * _input.PickerInput.AxisX);
            var points = GetPolyPoints(newSegment);
            InsertTube(points, _electraBox.TubeBottomLeft);
        }
        catch (Exception e)
        {
            this.LogError("Error in CreateLeftTube in BottomTubeCreator", e);
        }
    }

    private void CreateRightTube(Segment3 segment)
    {
        try
        {
            var newSegment = segment.Translate(10.0 * -_input.PickerInput.AxisX);
            var points = GetPolyPoints(newSegment);
            InsertTube(points, _electraBox.TubeBottomRight);
        }
        catch (Exception e)
        {
            this.LogError("Error in CreateRightTube in BottomTubeCreator", e);
        }
    }

    private void CreateDoubleTube(Segment3 segment)
    {
        try
        {
            // Each call has its own try/catch, so a failing left tube does not stop the right one.
            CreateLeftTube(segment);
            CreateRightTube(segment);
        }
        catch (Exception e)
        {
            this.LogError("Error in CreateDoubleTube in BottomTubeCreator", e);
        }
    }

    private void CreateMiddleTube(Segment3 segment)
    {
        try
        {
            var points = GetPolyPoints(segment);
            InsertTube(points, _electraBox.TubeBottomMiddle);
        }
        catch (Exception e)
        {
            this.LogError("Error in CreateMiddleTube in BottomTubeCreator", e);
        }
    }

    private void InsertTube(List<Vector3> tubePoints, ElectraTube tube)
    {
        try
        {
            // First and last points are captured before either switch edits the list, so both
            // switches project the original end points.
            var lastPoint = tubePoints.Last();
            var firstPoint = tubePoints.First();

            switch (_electraBox.BottomPointType)
            {
                case ElectraPointType.InsideBox:
                    break;
                // Removing and re-adding the last point leaves it in place. The net effect is
                // appending a point projected onto the inside plane and pushed ExtraLengthBottom
                // along AxisY.
                case ElectraPointType.TubeInside:
                    var boxPoint = _insidePlane.ClosestPointTo(lastPoint) +
                                   _electraBox.ExtraLengthBottom * _input.PickerInput.AxisY;
                    tubePoints.RemoveAt(tubePoints.Count - 1);
                    tubePoints.Add(lastPoint);
                    tubePoints.Add(boxPoint);
                    break;
                case ElectraPointType.TubeOutside:
                    // TubeOutside projects onto the outside plane and pushes along -AxisY instead.
                    boxPoint = _outsidePlane.ClosestPointTo(lastPoint) +
                               _electraBox.ExtraLengthBottom * -_input.PickerInput.AxisY;
                    tubePoints.RemoveAt(tubePoints.Count - 1);
                    tubePoints.Add(lastPoint);
                    tubePoints.Add(boxPoint);
                    break;
                default:
                    break;
            }

            switch (_electraBox.CenterPointType)
            {
                case ElectraPointType.InsideBox:
                    break;
                case ElectraPointType.TubeInside:
                    var boxPoint = _insidePlane.ClosestPointTo(firstPoint) +
                                   _electraBox.ExtraLengthCenterBottom * _input.PickerInput.AxisY;

                    // The first point is replaced by the projected point, and the old first point
                    // moves to index 1. With both ends extended, the six points become eight.
                    tubePoints.RemoveAt(0);
                    tubePoints.Insert(0, boxPoint);
                    tubePoints.Insert(1, firstPoint);
                    break;
                case ElectraPointType.TubeOutside:
                    boxPoint = _outsidePlane.ClosestPointTo(firstPoint) +
                               _electraBox.ExtraLengthCenterBottom * -_input.PickerInput.AxisY;

                    tubePoints.RemoveAt(0);
                    tubePoints.Insert(0, boxPoint);
                    tubePoints.Insert(1, firstPoint);
                    break;
                default:
                    break;
            }

            // A manually changed tube keeps its stored points, so the list computed above is
            // discarded. The chamfer indexes below then refer to the stored points.
            if (!tube.IsManualChanged)
            {
                tube.Points = tubePoints;
            }

            var polyPointsQ = tube.Points.Select(s => new PolyPointQ(s)).ToList();
            
            if (_electraBox.CenterPointType is ElectraPointType.TubeInside or ElectraPointType.TubeOutside)
            {
                // Rounding radius is the first leg minus 5, with legs over 55 clamped to 50. A leg
                // of 30 gives 25, a leg of 54 gives 49, and a leg of 80 gives 45.
                var lengthCenter = tube.Points[0].DistanceTo(tube.Points[1]);
                if (lengthCenter > 55) lengthCenter = 50;
                polyPointsQ[1].Chamfer.Type = ChamferType.Rounding;
                polyPointsQ[1].Chamfer.ChamferX = lengthCenter - 5;
            }

            if (_electraBox.BottomPointType is ElectraPointType.TubeInside or ElectraPointType.TubeOutside)
            {
                // Same clamped radius rule applied to the second-to-last point, the bend before
                // the appended end point.
                var lastTwoPointsLength = tube.Points[tube.Points.Count - 1].DistanceTo(tube.Points[tube.Points.Count - 2]);
                if (lastTwoPointsLength > 55) lastTwoPointsLength = 50;
                polyPointsQ[tube.Points.Count - 2].Chamfer.Type = ChamferType.Rounding;
                polyPointsQ[tube.Points.Count - 2].Chamfer.ChamferX = lastTwoPointsLength - 5;
            }


            var part = tube.TubeQ.Insert(polyPointsQ, _electraBox.Zone);

            // Cuts every tracked cutting part except those named like the box or the tube with the
            // newly inserted tube part.
            if (_electraBox.CutParts)
            {
                var parts = PartTracker.GetAllPartsForCutting();

                parts = parts.Where(s => !s.Name.Equals(_electraBox.BoxQ.Name)).ToList();
                parts = parts.Where(s => !s.Name.Equals(_electraBox.TubeName)).ToList();
                CutHelper.CutWithPart(parts, part);
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in InsertTube in BottomTubeCreator", e);
        }
    }

    private List<Vector3> GetPolyPoints(Segment3 segment)
    {
        // The segment length is rounded before the fractions are applied. A length of 1000 gives
        // resize amounts of 200 and 350 at each end.
        var length = segment.Length().Round();

        var smallSegment = segment.ResizeFromBothSides(length * (0.2), length * (0.2));
        var middleSegment =
            segment.ResizeFromBothSides(length * (0.35), length * (0.35));

        // Points run from the negative end through the 20% and 35% resized ends to the positive
        // end. The four inner points let InsertTube round bends near either end.
        var polyPoints = new List<Vector3>()
        {
            segment.NegativeEnd,
            smallSegment.NegativeEnd,
            middleSegment.NegativeEnd,
            middleSegment.PositiveEnd,
            smallSegment.PositiveEnd,
            segment.PositiveEnd
        };
        return polyPoints;
        
    }
}
