using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper;
using TimberFrame.PluginCode.Plugin.Trackers;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using static Tekla.Structures.Model.Solid;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.PluginCode.Plugin.Creators.InsulationCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.InsulationCreators
{
    public class InsulationCreator
    {
        private readonly PluginInput _input;

        public InsulationCreator(PluginInput input)
        {
            _input = input;

            // Fills in a default so Create can read the flags and layers without null checks. This
            // writes into the shared view model, not a copy.
            if (_input.ViewModel.General.Insulation == null)
            {
                _input.ViewModel.General.Insulation = Models.Insulation.GetDefault();
            }
        }

        /// <summary>
        /// Splits the wall outline along the back faces of zone-zero parts and the main part, then
        /// inserts insulation into every region that is neither an opening nor covered by a part.
        /// </summary>
        public void Create()
        {
            try

            {
                var contour = _input.ViewModel.General.PolygonGeometry.PolygonContour.GetBoundaryPoints();

                var parts = PartTracker.GetZoneZeroParts();
                // The main part may be null, which is why the loop below skips null entries.
                parts.Add(PartTracker.GetMainPart());

                if (parts.Any())
                {
                    var segments = new List<Segment3>();
                    var contours = new List<List<Vector3>>();
                    foreach (var part in parts)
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
                            // Only the face whose normal points along -AxisY is used. A part with
                            // no such face adds no cut lines.
                            var face3 = part3.FirstOrDefault(s =>
                                s.Normal.Equivalent(-_input.PickerInput.AxisY, GeometryTolerance.Graphics));
                            if (face3 is not null)
                            {
                                segments.AddRange(face3.GetEdgeSegments());
                                contours.Add(face3.Points.ToList());
                            }
                        }
                    }

                    // Cuts the wall boundary into separate regions along the collected part edges.
                    var test2 = new SplitContourCreator(contour, new List<List<Vector3>>(), segments, 0, false, 0);
                    var splitContours = test2.GetContours();

                    foreach (var splitContour in splitContours)
                    {
                        var skip = false;
                        // A region whose centroid, projected onto the opening plane, lies within 5
                        // of an opening contour is treated as the opening itself.
                        foreach (var opening in _input.ViewModel.General.Openings)
                        {
                            var openingContour = opening.Contour;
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

                        // Keeps only part faces whose plane passes within 1 of this region's
                        // centroid.
                        var contsA = contours.Where(s => new Face3(s).Plane.DistanceTo(splitContour.GetCentroid()) < 1).ToList();

                        // Picks the candidate face whose centroid is nearest. Aggregate throws on
                        // an empty list, and the catch then logs and abandons all remaining
                        // regions.
                        var cont = contsA.Aggregate((s1, s2) =>
                            s1.GetCentroid().DistanceTo(splitContour.GetCentroid()) <
                            s2.GetCentroid().DistanceTo(splitContour.GetCentroid()) ? s1 : s2);

                        var dd2 = cont.DistanceTo(splitContour.GetCentroid()).Round();

                        // The region sits on a part face, so it is not insulated.
                        if (dd2 < 5)
                        {
                            continue;
                        }


                        // Points start from a common point and run along AxisX, so both layers are
                        // ordered the same way.
                        var points = splitContour.GetReorderedPointsInDirection(_input.PickerInput.StartPointForReordering, _input.PickerInput.AxisX);

                        if (_input.ViewModel.General.Insulation.Create)
                        {
                            _input.ViewModel.General.Insulation.FirstInsulationQ.Insert(points.Select(s => new PolyPointQ(s)).ToList(), _input.ViewModel.General.Frame.Zone);
                        }

                        if (_input.ViewModel.General.Insulation.CreateSecond)
                        {
                            // The first layer has already used the unshifted points. The second
                            // layer is pushed along AxisY by the first layer's thickness, for
                            // example 100 with the default profile.
                            points = points.Translate(_input.ViewModel.General.Insulation.FirstInsulationQ.GetThickness() * _input.PickerInput.AxisY);
                            _input.ViewModel.General.Insulation.SecondInsulationQ.Insert(points.Select(s => new PolyPointQ(s)).ToList(), _input.ViewModel.General.Frame.Zone);
                        }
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
