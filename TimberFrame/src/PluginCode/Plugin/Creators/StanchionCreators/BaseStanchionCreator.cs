/*
 * Shared logic for stanchion creators. It chooses the plate treated as leading for stanchions and
 * places stanchion beams along given segments where they pass openings. GetLeadingPlateWidth
 * builds on GetLeadingPlate and falls back to a fixed width when no plate is found.
 * CreateStanchionsInOpening clips each segment to the polygon, picks the opening it belongs to and
 * splits it at that opening's contour. It then inserts beams for the qualifying pieces, each with
 * fittings at both ends, and registers each beam with OutsideProfileCreator. Both methods read the
 * frame and openings from the view model in the given input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators;
using TimberFrame.PluginCode.Plugin.Creators.PolygonGeometyCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;
using TimberFrame.PluginCode.PluginSetup;


namespace TimberFrame.PluginCode.Plugin.Creators.StanchionCreators
{
    public abstract class BaseStanchionCreator
    {
        /// <summary>
        /// Only items typed as plain plates count, collected outside plates first and then inside
        /// plates; that order decides which candidate wins. Returns null when none qualify or on
        /// error.
        /// </summary>
        protected Plate GetLeadingPlate(PluginInput input)
        {
            try
            {
                var frame = input.ViewModel.General.Frame;

                {
                    var plates = new List<Plate>();

                    foreach (var object1 in frame.OutsidePlates)
                    {
                        if (object1.ObjectPlateType == ObjectPlateType.Plate)
                        {
                            plates.Add(object1);
                        }
                    }

                    foreach (var object1 in frame.InsidePlates)
                    {
                        if (object1.ObjectPlateType == ObjectPlateType.Plate)
                        {
                            plates.Add(object1);
                        }
                    }

                    if (!plates.Any())
                    {
                        return null;
                    }

                    // An explicit leading flag beats width; if several plates are flagged, the
                    // first one collected is used.
                    var filteredPlates = plates.Where(s => s.LeadingPlateForStanchions).ToList();
                    if (filteredPlates.Any())
                    {
                        var filteredPlate = filteredPlates.First();
                        return filteredPlate;
                    }

                    // Otherwise the narrowest plate is chosen and ties go to the first collected:
                    // widths 1250, 600, 600 give index 1.
                    var widths = plates.Select(s => s.PlateWidth).ToList();
                    var minimum = widths.Min(s => s);
                    var index = widths.IndexOf(minimum);


                    var plate = plates[index];
                    return plate;
                }
            }
            catch (Exception response)
            {
                this.LogError("Error in GetLeadingPlate in BaseStanchionCreator", response);
            }

            return null;
        }


        /// <summary>
        /// Returns the leading plate's width plus its split line offset, e.g. 600 plus 5 gives 605.
        /// When there is no plate, or an error occurs, it logs a warning and returns 1200.0.
        /// </summary>
        protected double GetLeadingPlateWidth(PluginInput input)
        {
            try
            {
                var plate = GetLeadingPlate(input);

                if (plate != null)
                {
                    return plate.PlateWidth + plate.SplitLineOffset;
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in GetLeadingPlateWidth in BaseStanchionCreator", exception);
            }

            this.LogWarning("No plate could be found to act as an leading plate in GetLeadingPlateWidth in BaseStanchionCreator");
            return 1200.0;
        }


        /// <summary>
        /// Inserts stanchions for each segment, skipping hidden segments and those off the
        /// polygon's face. Errors are caught and logged, so one failure stops all remaining
        /// segments without reaching the caller.
        /// </summary>
        protected void CreateStanchionsInOpening(PluginInput input, List<StanchionSegment> stanchionSegments,
            PolygonGeometry geometry)
        {
            try
            {
                var frame = input.ViewModel.General.Frame;
                var face = new Face3(geometry.BoundaryContour);
                for (var segmentIndex = 0; segmentIndex < stanchionSegments.Count; segmentIndex++)
                {
                    // Hidden numbers are one-based, so the first segment is hidden by the number
                    // 1.
                    if (frame.HideStanchionsByNumber.Contains(segmentIndex + 1))
                    {
                        continue;
                    }


                    var stanchionSegment = stanchionSegments[segmentIndex];
                    // Segments whose origin lies more than 1 unit from the polygon's face are
                    // skipped.
                    var distance = face.DistanceTo(stanchionSegment.GetSegment().Origin);
                    if (distance > 1)
                    {
                        continue;
                    }

                    var segment = StanchionHelper.FindIntersections(stanchionSegment.GetSegment(), geometry);
                    // Starts with the opening whose contour is nearest the clipped segment's
                    // origin. An empty Openings list makes Aggregate throw, which the catch below
                    // logs, ending the method.
                    var opening = input.ViewModel.General.Openings.Aggregate(
                        (s1, s2) => s1.Contour.DistanceTo(segment.Origin) < s2.Contour.DistanceTo(segment.Origin)
                            ? s1
                            : s2);


                    // The first opening whose edges the segment crosses, after projecting it onto
                    // that opening's plane, replaces the nearest one.
                    foreach (var opening1 in input.ViewModel.General.Openings)
                    {
                        var face1 = new Face3(opening1.Contour);
                        var segment13 = segment.GetProjectedSegment(face1.Plane);
                        var intersectPoints = segment13.IntersectionPointsWith(face1.GetEdgeSegments()).ToList();

                        if (intersectPoints.Any())
                        {
                            opening = opening1;
                            break;
                        }
                    }

                    // The result is used as a segment: its two ends and its crossings with the
                    // opening's contour edges drive the split below.
                    var closestPointOnOpening = opening.Contour.ClosestPointTo(segment);
                    var intersectingPoints = closestPointOnOpening.IntersectionPointsWith(
                        opening.Contour.ToLinkedSegmentList(
                            false,
                            true)
                        ,
                        false,
                        GeometryTolerance.Graphics
                    ).ToList();

                    if (intersectingPoints.Any())
                    {
                        // Adding both ends and sorting from the negative end splits the segment
                        // into consecutive pieces. For ends A and B with crossings P1 and P2, this
                        // gives A–P1, P1–P2 and P2–B, with index 0 for A–P1 and the last index for
                        // P2–B.
                        intersectingPoints.Insert(0, closestPointOnOpening.NegativeEnd);
                        intersectingPoints.Add(closestPointOnOpening.PositiveEnd);

                        var segments = intersectingPoints.SortPoints(closestPointOnOpening.NegativeEnd);
                        var connectedSegments = segments.ToLinkedSegmentList(
                            false,
                            true
                        );

                        for (var i = 0; i < connectedSegments.Count; i++)
                        {
                            var connectedSegment = connectedSegments[i];
                            var distanceFromOpening = opening.Contour.DistanceTo(connectedSegment.Origin);

                            // Only pieces whose origin is more than 0.01 from the opening contour
                            // can get a stanchion.
                            if (distanceFromOpening > 0.01)
                            {
                                // Pieces in any of the opening's four corner areas are skipped.
                                if (opening.IsInsideBottomRightArea(input, connectedSegment, opening.Contour))
                                {
                                    continue;
                                }

                                if (opening.IsInsideTopRightArea(input, connectedSegment, opening.Contour))
                                {
                                    continue;
                                }

                                if (opening.IsInsideBottomLeftArea(input, connectedSegment, opening.Contour))
                                {
                                    continue;
                                }

                                if (opening.IsInsideTopLeftArea(input, connectedSegment, opening.Contour))
                                {
                                    continue;
                                }

                                // The first piece gets a stanchion only for windows that ask for
                                // stanchions below; for any other window type it gets none. It is
                                // resized by the width of the bottom profiles.
                                if (i == 0)
                                {
                                    if (opening.WindowType == WindowType.Window)
                                    {
                                        if (opening.CreateStanchionsBelow)
                                        {
                                            connectedSegment = connectedSegment.ResizeFromBothSides(0,
                                                opening.GetWidthBottomProfiles());
                                            // Pieces of length 10 or less after resizing are
                                            // dropped.
                                            if (connectedSegment.Length() > 10)
                                            {
                                                // Each beam gets fittings at both ends and is
                                                // registered with OutsideProfileCreator, as in the
                                                // other branches.
                                                var beam = frame.StanchionQ.Insert(connectedSegment, frame.Zone);
                                                input.ViewModel.General.PolygonGeometry.InsertFitting(input, beam,
                                                    connectedSegment.PositiveEnd);
                                                input.ViewModel.General.PolygonGeometry.InsertFitting(input, beam,
                                                    connectedSegment.NegativeEnd);

                                                OutsideProfileCreator.AddSegment(beam);
                                            }
                                        }
                                    }
                                }
                                else if (i == connectedSegments.Count - 1)
                                {
                                    // The last piece is used only when the opening asks for
                                    // stanchions above, and it is resized at the other end by the
                                    // top profiles' width.
                                    if (opening.CreateStanchionsAbove)
                                    {
                                        connectedSegment = connectedSegment.ResizeFromBothSides(
                                            opening.GetWidthTopProfiles(), 0);
                                        if (connectedSegment.Length() > 10)
                                        {
                                            var beam = frame.StanchionQ.Insert(connectedSegment, frame.Zone);
                                            input.ViewModel.General.PolygonGeometry.InsertFitting(input, beam,
                                                connectedSegment.PositiveEnd);
                                            input.ViewModel.General.PolygonGeometry.InsertFitting(input, beam,
                                                connectedSegment.NegativeEnd);

                                            OutsideProfileCreator.AddSegment(beam);
                                        }
                                    }
                                }
                                else
                                {
                                    // Middle pieces have no opening flag to check; only the length
                                    // limit applies.
                                    if (connectedSegment.Length() > 10)
                                    {
                                        var beam = frame.StanchionQ.Insert(connectedSegment, frame.Zone);
                                        input.ViewModel.General.PolygonGeometry.InsertFitting(input, beam,
                                            connectedSegment.PositiveEnd);
                                        input.ViewModel.General.PolygonGeometry.InsertFitting(input, beam,
                                            connectedSegment.NegativeEnd);

                                        OutsideProfileCreator.AddSegment(beam);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no crossings, the whole closest segment is used with the same
                        // corner checks but no length check.
                        if (opening.IsInsideBottomRightArea(input, closestPointOnOpening, opening.Contour))
                        {
                            continue;
                        }

                        if (opening.IsInsideTopRightArea(input, closestPointOnOpening, opening.Contour))
                        {
                            continue;
                        }

                        if (opening.IsInsideBottomLeftArea(input, closestPointOnOpening, opening.Contour))
                        {
                            continue;
                        }

                        if (opening.IsInsideTopLeftArea(input, closestPointOnOpening, opening.Contour))
                        {
                            continue;
                        }

                        var beam = frame.StanchionQ.Insert(closestPointOnOpening, frame.Zone);
                        input.ViewModel.General.PolygonGeometry.InsertFitting(input, beam,
                            closestPointOnOpening.PositiveEnd);
                        input.ViewModel.General.PolygonGeometry.InsertFitting(input, beam,
                            closestPointOnOpening.NegativeEnd);

                        OutsideProfileCreator.AddSegment(beam);
                    }
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateStanchionsInOpening in BaseStanchionCreator", exception);
            }
        }
    }
}
