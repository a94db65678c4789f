/*
 * Measures a timber frame wall and writes the results into the view model's Information object:
 * length and height from the polygon contour, then gross area, net area and the share of the area
 * covered by timber. Create collects the front faces of the zone-zero parts and the main part and
 * passes their points to CreateBrutoArea, CreateNettoArea and CreatePercentageArea, in that order.
 * Those three read the shared Information settings (offset lists, ShowParts) and the openings, and
 * each stores its own result rounded to two decimals. When ShowParts is set, InsertFace adds each
 * measured region to the model as a contour plate, with openings cut out by boolean parts. Each
 * step catches and logs its own exceptions, so a failure leaves any values already written in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.PluginCode.Plugin.Creators.InformationCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.PluginSetup;

using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.InformationCreators
{
    public class InformationCreator
    {
        private readonly PluginInput _input;

        /// <summary>
        /// Same instance as input.ViewModel.General.Information, so every result written here is
        /// visible through the view model without copying back.
        /// </summary>
        private readonly Information _information;

        public InformationCreator(PluginInput input)
        {
            this._input = input;

            // A missing Information block is replaced by defaults and stored on the view model
            // first, so _information is never null after construction.
            if (input.ViewModel.General.Information == null) input.ViewModel.General.Information = Information.GetDefault();
            _information = input.ViewModel.General.Information;
        }

        public void Create()
        {
            try
            {
                // Assumes at least four boundary points, with 0 to 1 along the length and 0 to 3
                // up the height; fewer points throw and are logged.
                List<Vector3> allPoints = _input.ViewModel.General.PolygonGeometry.PolygonContour.GetBoundaryPoints();
                _information.Length = new Segment3(allPoints[0], allPoints[1]).Length().Round();
                _information.Height = new Segment3(allPoints[0], allPoints[3]).Length().Round();

                // The main part is appended to the zone-zero parts; null or invalid entries are
                // skipped in the loop below.
                var parts = PartTracker.GetZoneZeroParts();
                parts.Add(PartTracker.GetMainPart());
                if (parts.Any())
                {
                    var frontFaces = new List<Face3>();
                    var allPoints2 = new List<Vector3>();
                    foreach (var part in parts)
                    {
                        if (part == null) continue;
                        if (!part.Identifier.IsValid()) continue;
                        var faces = part.GetSolid().GetSolidFaces().ToList();
                        // The front face is the one whose normal points against AxisY; a part
                        // without such a face contributes no points.
                        var frontFace = faces.FirstOrDefault(s => s.Normal.Equivalent(-_input.PickerInput.AxisY, GeometryTolerance.Graphics));

                        var parallelFaces = faces.Where(s => s.Normal.ParallelTo(_input.PickerInput.AxisY, GeometryTolerance.Graphics)).ToList();
                        // With exactly two faces parallel to AxisY their gap is the part's depth;
                        // a part whose depth differs from DefaultProfileHeight by more than 1 is
                        // skipped, e.g. a gap of 140 against a height of 145 is dropped, 144.5 is
                        // kept.
                        if (parallelFaces.Count == 2)
                        {
                            //check distance in case of bent frame top plate
                            var parallelA = parallelFaces[0];
                            var parallelB = parallelFaces[1];
                            var centroidA = parallelA.Points.GetCentroid();
                            // Measures from A's centroid to the nearest point on B rather than
                            // centroid to centroid, so faces shifted sideways against each other
                            // still give the gap across.
                            var centroidB = parallelB.ClosestPointTo(centroidA);
                            var distance = centroidA.DistanceTo(centroidB);
                            if (Math.Abs(distance - _input.ViewModel.General.Frame.DefaultProfileHeight) > 1) continue;
                        }

                        if (frontFace != null)
                        {
                            frontFaces.Add(frontFace);
                            allPoints2.AddRange(frontFace.Points);
                        }
                    }

                    // Points are flattened onto a plane 250 behind StartPoint against AxisY; the
                    // gross and net steps reproject to 150 and 200, so with ShowParts the three
                    // plates sit 50 apart instead of overlapping.
                    var startPoint = _input.PickerInput.StartPoint - 250 * _input.PickerInput.AxisY;
                    var basePlane = new Plane3(_input.PickerInput.AxisY, startPoint);
                    allPoints2 = allPoints2.Select(s => basePlane.ClosestPointTo(s)).ToList();
                    // Fewer than three points cannot enclose an area, so none of the three area
                    // results is computed.
                    if (allPoints2.Count >= 3)
                    {
                        CreateBrutoArea(allPoints2);
                        CreateNettoArea(allPoints2);
                        CreatePercentageArea(basePlane, allPoints2, frontFaces);
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Create in InformationCreator", ex);
            }
        }

        /// <summary>
        /// The reference area is the convex hull of the front-face points, offset by
        /// BoundaryOffsets, minus the openings; the timber area is the part of the front faces that
        /// falls on that region; PercentageValue is timber divided by reference, times 100.
        /// </summary>
        private void CreatePercentageArea(Plane3 basePlane, List<Vector3> allPoints, List<Face3> frontFaces)
        {
            try
            {
                var openingFaces = new List<Face3>();
                foreach (var opening in _input.ViewModel.General.Openings)
                {
                    // OpeningOffsets are negated before the opening contour is offset;
                    // CreateNettoArea uses the same negation, so both steps cut the same base
                    // opening shape.
                    var openingOffsets = _information.OpeningOffsets.Select(s => -s).ToList();
                    var openingPoints = new OffsetCreator(opening.Contour, openingOffsets).GetPoints();
                    // With an adjustment frame the already offset contour is offset again by the
                    // negated adjustment offsets; only this step applies that second offset.
                    if (opening.WindowFrame.AdjustmentFrame.Create)
                    {
                        var adjustmentOffsets = opening.AdjustmentFrame.GetOffsets(opening).Select(s => s * (-1)).ToList();
                        openingPoints = new OffsetCreator(openingPoints, adjustmentOffsets).GetPoints();
                    }

                    openingPoints = openingPoints.Select(s => basePlane.ClosestPointTo(s)).ToList();
                    openingFaces.Add(new Face3(openingPoints));
                }

                var constructionPoints = allPoints.ToConvexPolygon().ToList();
                // The hull is reordered to start from StartPointForReordering along AxisX before
                // BoundaryOffsets are applied, so the offsets always meet the points in the same
                // order.
                constructionPoints = constructionPoints
                    .GetReorderedPointsInDirection(_input.PickerInput.StartPointForReordering, _input.PickerInput.AxisX);

                // Unlike OpeningOffsets, BoundaryOffsets are applied without negation.
                var boundaryOffsets = _information.BoundaryOffsets;
                constructionPoints = new OffsetCreator(constructionPoints, boundaryOffsets).GetPoints();

                var fullBoundary = new Face3(constructionPoints, openingFaces);
                if (_information.ShowParts)
                {
                    _ = InsertFace(fullBoundary, "PERCENTAGE_AREA", "3");
                }

                // openingArea ends up holding the reference area: hull area minus the openings,
                // both scaled by 0.000001, e.g. 12,000,000 minus 2,000,000 gives 10.0.
                var openingArea = new Face3(constructionPoints).Area() * 0.000001;
                var netArea = openingFaces.Sum(s => s.Area() * 0.000001);
                openingArea -= netArea;

                // Outer edges and opening edges together are used both to detect front faces
                // crossing the region and to split them below.
                var fullBoundaryEdgeSegments = fullBoundary.GetEdgeSegments().ToList();
                fullBoundaryEdgeSegments.AddRange(fullBoundary.GetCutEdgeSegments());
                var contourFaces = new List<Face3>();
                foreach (var frontFace in frontFaces)
                {
                    var projectedToFull = frontFace.Points.Select(s => fullBoundary.Plane.ClosestPointTo(s)).ToList();
                    // The distance from the projected centroid to the reference face decides
                    // whether the front face lies on it or must be tested for crossing its edges.
                    var distance = fullBoundary.DistanceTo(projectedToFull.GetCentroid());

                    //if the frontface is directly in the full boundary
                    if (distance < 1)
                    {
                        // A face whose centroid lies within 1 of one already collected is treated
                        // as a duplicate and not added again.
                        var distances = contourFaces.Select(s => s.Points.GetCentroid().DistanceTo(projectedToFull.GetCentroid())).ToList();
                        if (distances.All(s => s > 1))
                        {
                            contourFaces.Add(new Face3(projectedToFull)); 
                        }
                    }
                    else
                    {
                        // A front face off the region is kept only if one of its edges crosses a
                        // boundary or opening edge; several segments may hit, and the centroid
                        // check keeps the face from being added more than once.
                        foreach (var segment in projectedToFull.ToLinkedSegmentList())
                        {
                            var intersections = segment.IntersectionPointsWith(fullBoundaryEdgeSegments, true, GeometryTolerance.Graphics);
                            if (intersections.Any())
                            {
                                var distances = contourFaces.Select(s => s.Points.GetCentroid().DistanceTo(projectedToFull.GetCentroid()))
                                    .ToList();
                                if (distances.All(s => s > 1))
                                {
                                    contourFaces.Add(new Face3(projectedToFull));
                                }
                            }
                        }
                    }
                }

                var area = 0.0;
                foreach (var contourFace in contourFaces)
                {
                    // Each collected face is split along the boundary and opening edges so pieces
                    // inside and outside the region can be told apart.
                    var clipper = new SplitContourCreator(contourFace.Points.ToList(), new List<List<Vector3>>(),
                        fullBoundaryEdgeSegments, 0, false);
                    var contours = clipper.GetContours();

                    foreach (var contour in contours)
                    {
                        // If every point of the offset piece lies more than 0.5 from the reference
                        // face, the piece is outside the region and is neither shown nor counted.
                        var offsetPoints = new OffsetCreator(contour, new List<double>(), 2).GetPoints();
                        var distances = offsetPoints.Select(s => fullBoundary.DistanceTo(s)).ToList();
                        if (distances.All(s => s > 0.5))
                        {
                            continue;
                        }

                        if (_information.ShowParts)
                        {
                            var WorkPlane2DPlate = new ContourPlate
                            {
                                Name = "HOUTPERCENTAGE",
                                Profile =
                                {
                                    ProfileString = "PL12"
                                },
                                Class = "0",
                                Position = { Depth = Position.DepthEnum.BEHIND }
                            };
                            foreach (var point in contour)
                            {
                                WorkPlane2DPlate.AddContourPoint(new ContourPoint(point.ToPoint(), null));
                            }

                            WorkPlane2DPlate.Insert();
                        }

                        // Area accumulates in model square units and is scaled once below.
                        area += new Face3(contour).Area();
                    }
                }

                var contourArea = area * 0.000001;
                // For example 1.5 of timber over a 10.0 reference area gives 15; a zero reference
                // area yields infinity or NaN in double arithmetic rather than an exception.
                var percentage = contourArea / openingArea * 100;

                _information.PercentageValue = percentage.Round(2);



            }
            catch (Exception ex)
            {
                this.LogError("Error in CreatePercentageArea in InformationCreator", ex);
            }
        }

        private void CreateNettoArea(List<Vector3> allPoints)
        {
            try
            {
                // Projection plane 200 behind the start point, between the gross plane at 150 and
                // the percentage plane at 250.
                var startPoint = _input.PickerInput.StartPoint - 200 * _input.PickerInput.AxisY;
                var basePlane = new Plane3(_input.PickerInput.AxisY, startPoint);
                allPoints = allPoints.Select(s => basePlane.ClosestPointTo(s)).ToList();

                // The outline is the convex hull of the front-face points, so notches in the frame
                // outline are filled in.
                var constructionPoints = allPoints.ToConvexPolygon().ToList();

                var openingFaces = new List<Face3>();
                var netArea = 0.0;
                foreach (var opening in _input.ViewModel.General.Openings)
                {
                    var openingOffsets = _information.OpeningOffsets.Select(s => -s).ToList();
                    var openingPoints = new OffsetCreator(opening.Contour, openingOffsets).GetPoints();
                    openingPoints = openingPoints.Select(s => basePlane.ClosestPointTo(s)).ToList();
                    openingFaces.Add(new Face3(openingPoints));
                    // Opening areas are summed separately and subtracted from the hull area below,
                    // e.g. 12.0 minus 2.0 gives a NetArea of 10.0.
                    netArea += new Face3(openingPoints).Area();
                }

                // Openings become cuts of this face so the displayed plate shows them as holes.
                var constructionFace = new Face3(constructionPoints, openingFaces);
                if (_information.ShowParts)
                {
                    _ = InsertFace(constructionFace, "NETTO_AREA", "2");
                }

                netArea = netArea * 0.000001;
                var totalArea = constructionFace.Area() * 0.000001;
                _information.NetArea = (totalArea - netArea).Round(2);
            }
            catch (Exception ex)
            {
                this.LogError("Error in CreateNettoArea in InformationCreator", ex);
            }
        }

        private void CreateBrutoArea(List<Vector3> allPoints)
        {
            try
            {
                var startPoint = _input.PickerInput.StartPoint - 150 * _input.PickerInput.AxisY;
                var basePlane = new Plane3(_input.PickerInput.AxisY, startPoint);
                allPoints = allPoints.Select(s => basePlane.ClosestPointTo(s)).ToList();

                var constructionPoints = allPoints.ToConvexPolygon().ToList();
                var constructionFace = new Face3(constructionPoints);
                if (_information.ShowParts)
                {
                    _ = InsertFace(constructionFace, "BRUTO_AREA", "1");
                }

                // Gross area is the hull area scaled by 0.000001, e.g. 12,000,000 becomes 12.0;
                // openings are not subtracted here.
                _information.GrossArea = (constructionFace.Area() * 0.000001).Round(2);
            }
            catch (Exception ex)
            {
                this.LogError("Error in CreateBrutoArea in InformationCreator", ex);
            }
        }

        /// <summary>
        /// Inserts the face as a contour plate named by name, with color as its class and thickness
        /// as its profile string, then removes each cut through a boolean part built from a
        /// recursively inserted cut plate; returns the plate, or null after logging if insertion
        /// throws.
        /// </summary>
        public ContourPlate InsertFace(Face3 face, string name, string color, double thickness = 10)
        {
            try
            {
                var invertPlate = new ContourPlate
                {
                    Name = name,
                    Profile =
                    {
                        ProfileString = $"{thickness}"
                    },
                    Class = color,
                    Position = { Depth = Position.DepthEnum.MIDDLE }
                };
                foreach (var point in face.Points)
                {
                    invertPlate.AddContourPoint(new ContourPoint(point.ToPoint(), null));
                }

                invertPlate.Insert();

                foreach (var cut in face.Cuts)
                {
                    // The cut plate is 50 thicker than its parent and both are centred on the
                    // contour, so it reaches 25 past each side and cuts fully through; nested cuts
                    // grow by another 50 per level.
                    var cutFace = InsertFace(cut, "CUT", "BlOpCl", thickness + 50);
                    if (cutFace == null) continue;
                    var finalPlate = new BooleanPart
                    {
                        Father = invertPlate,
                        OperativePart = cutFace
                    };
                    // The cut plate is deleted only after the boolean part is inserted; if that
                    // insert fails the cut plate stays in the model.
                    if (finalPlate.Insert())
                    {
                        cutFace.Delete();
                    }
                }

                return invertPlate;
            }
            catch (Exception ex)
            {
                this.LogError("Error in InsertFace in InformationCreator", ex);
            }

            return null;
        }
    }
}
