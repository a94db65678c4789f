using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using static Tekla.Structures.Model.Solid;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.InsulationCreators
{
    /// <summary>
    /// Zone-specific version of InsulationCreator. It only considers parts in the plate's zone and
    /// fills only the plate's first insulation layer.
    /// </summary>
    public class InsulationZoneCreator
    {
        private readonly PluginInput _input;
        private readonly Plate _plate;
        private readonly List<Part> _parts;
        public InsulationZoneCreator(PluginInput input, Plate plate)
        {
            _input = input;
            _plate = plate;
            _parts = PartTracker.GetPartsByZone(plate.Zone);
            // Fills in a profile default so Create can read the flag. This writes into the plate
            // passed in.
            if (plate.OutsideProfile.Insulation == null)
                plate.OutsideProfile.Insulation = Models.Insulation.GetDefaultForProfile();
        }

        public void Create()
        {
            try
            {
                // Only Create is checked. CreateSecond and SecondInsulationQ are never used here.
                if (!_plate.OutsideProfile.Insulation.Create)
                    return;

                var contour = _input.ViewModel.General.PolygonGeometry.PolygonContour.GetBoundaryPoints();

                var basePlane = new Face3(contour).Plane;
                if (_parts.Any())
                {
                    var segments = new List<Segment3>();
                    var contours = new List<List<Vector3>>();
                    foreach (var part in _parts)
                    {
                        if (part is null)
                        {
                            continue;
                        }

                        if (part.Identifier.IsValid())
                        {
                            var part3 = part.GetSolid(SolidCreationTypeEnum.COARSE_MATHEMATICAL)
                                .GetSolidFaces()
                                .ToList();
                            var face3 = part3.FirstOrDefault(s =>
                                s.Normal.Equivalent(-_input.PickerInput.AxisY, GeometryTolerance.Graphics));
                            if (face3 is not null)
                            {
                                // Face points are projected onto the wall plane so the cut
                                // segments lie in the same plane as the contour being split.
                                var contFaceUnMoved = face3.Points.Select(s => basePlane.ClosestPointTo(s)).ToList();
                                segments.AddRange(contFaceUnMoved.ToLinkedSegmentList());
                                contours.Add(contFaceUnMoved.ToList());
                            }
                        }
                    }

                    // Opening outlines are added as cut lines, so each opening becomes its own
                    // region.
                    foreach (var opening in _input.ViewModel.General.Openings)
                    {
                        segments.AddRange(opening.Contour
                            .ToLinkedSegmentList());
                    }
                    var test2 = new SplitContourCreator(contour, new List<List<Vector3>>(), segments, 0, false, 0);
                    var splitContours = test2.GetContours();

                    foreach (var splitContour in splitContours)
                    {
                        var skip = false;
                        foreach (var opening in _input.ViewModel.General.Openings)
                        {
                            // The opening outline is offset with 400 in the first and third
                            // entries and 0 in the others. Regions whose centroid falls within 5
                            // of this larger outline are skipped as well.
                            var openingContour = new OffsetCreator(opening.Contour,
                                    new List<double>() { 400, 0, 400, 0 }, 0)
                                .GetPoints();

                            var contourNew = splitContour
                                .Select(s => new Face3(openingContour).Plane.ClosestPointTo(s))
                                .ToList();
                            var dd = openingContour.DistanceTo(contourNew.GetCentroid());
                            if (dd < 5)
                            {
                                skip = true;
                            }
                        }

                        if (skip)
                        {
                            continue;
                        }

                        var contsA = contours.Where(s => new Face3(s).Plane.DistanceTo(splitContour.GetCentroid()) < 1).ToList();

                        var cont = contsA.Aggregate((s1, s2) =>
                            s1.GetCentroid().DistanceTo(splitContour.GetCentroid()) <
                            s2.GetCentroid().DistanceTo(splitContour.GetCentroid()) ? s1 : s2);

                        // Regions within 5 of the nearest part face are covered by that part.
                        var dd2 = cont.DistanceTo(splitContour.GetCentroid()).Round();

                        if (dd2 < 5)
                        {
                            continue;
                        }

                        var points = splitContour.GetReorderedPointsInDirection(_input.PickerInput.StartPointForReordering, _input.PickerInput.AxisX);

                        _plate.OutsideProfile.Insulation.FirstInsulationQ.Insert(points.Select(s => new PolyPointQ(s)).ToList(), _plate.Zone);
                    }

                }

            }
            catch (Exception e)
            {
                this.LogError("Error in Create in InsulationCreator", e);
            }
        }
    }
}
