/*
 * Adds horizontal members across a timber frame at the height of a plate and splits them around
 * every vertical member they cross. Create resets the two frame flags, picks the outside side, the
 * inside side or both from plate counts and plate heights, and calls CreateHorizontalStanchions
 * once per chosen side; that method sets the matching flag when it inserts a beam.
 * CreateHorizontalStanchions builds a line from the polygon contour, gathers cut points through
 * AddStanchionIntersections and AddTopFrameIntersections, and inserts a beam with fittings at both
 * ends for each piece that survives the filters. Model beams are looked up by stored Guid through
 * GetFrameBeam, and each method logs and swallows its own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators;
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.PluginCode.Plugin.Statics;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;
using Point = Tekla.Structures.Geometry3d.Point;
using Vector3 = Tekla.Common.Geometry.Vector3;

namespace TimberFrame.PluginCode.Plugin.Creators.StanchionHorizontalCreators;

/// <summary>
/// Holds the plugin input together with its frame and polygon contour, which every method reads;
/// Create is the only public entry point.
/// </summary>
public class StanchionHorizontalCreator : BaseStanchionCreator
{
    private readonly PluginInput _input;
    private readonly Frame _frame;
    /// <summary>
    /// Polygon contour that the plate outline is derived from by offsetting.
    /// </summary>
    private readonly List<Vector3> _points;

    public StanchionHorizontalCreator(PluginInput input)
    {
        _input = input;
        _frame = input.ViewModel.General.Frame;
        _points = _input.ViewModel.General.PolygonGeometry.PolygonContour;
    }

    public void Create()
    {
        try
        {
            // Cleared first so that a flag ends up true only when this run inserts a horizontal
            // member on that side.
            _frame.CreateHorizontalInsideStanchion = false;
            _frame.CreateHorizontalOutsideStanchion = false;

            // Counts only plates whose PlateQ.Create is set; the outside count can still be zeroed
            // below.
            var quantityOutsidePlate = _frame.OutsidePlates.Where(s => s.PlateQ.Create).ToList().Count;
            var quantityInsidePlate = _frame.InsidePlates.Where(s => s.PlateQ.Create).ToList().Count;

            var plateTypeOutside = _frame.OutsidePlates.Select(s => s.ObjectPlateType).ToList();

            var profileHorizontalCountOut = plateTypeOutside.Count(s => s == ObjectPlateType.ProfileHorizontal);
            var profileVerticalCountOut = plateTypeOutside.Count(s => s == ObjectPlateType.ProfileVertical);

            // When every outside plate is of ProfileHorizontal or ProfileVertical type, the
            // outside side is treated as having no plates and the inside branch decides instead.
            // Example: 2 horizontal and 1 vertical out of 3 plates sets the count to 0.
            if (profileHorizontalCountOut + profileVerticalCountOut == _frame.OutsidePlates.Count)
            {
                quantityOutsidePlate = 0;
            }

            if (quantityOutsidePlate > 0)
            {
                // Only the first plate on each side is compared, and a missing inside plate counts
                // as height 0.
                var outsidePlateHeight = _frame.OutsidePlates.First().PlateHeight;

                double insidePlateHeight = 0;
                if (_frame.InsidePlates.Any())
                {
                    insidePlateHeight = _frame.InsidePlates.First().PlateHeight;
                }

                var minSideOffset = Math.Abs(outsidePlateHeight - insidePlateHeight);

                // A height difference above 38 gives each side its own line; otherwise only the
                // outside line is built. Example: 1250 against 1200 gives 50, so both sides; 1250
                // against 1230 gives 20, so outside only.
                if (minSideOffset > 38)
                {
                    CreateHorizontalStanchions(_frame.OutsidePlates, PlateSide.Outside);
                    CreateHorizontalStanchions(_frame.InsidePlates, PlateSide.Inside);
                }
                else
                {
                    CreateHorizontalStanchions(_frame.OutsidePlates, PlateSide.Outside);
                }
            }
            else
            {
                if (quantityInsidePlate > 0)
                {
                    CreateHorizontalStanchions(_frame.InsidePlates, PlateSide.Inside);
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in Create in StanchionHorizontalCreator", e);
        }
    }

    /// <summary>
    /// Works from the first plate only, and returns without inserting anything for an empty
    /// collection or for a plate taller than the frame.
    /// </summary>
    private void CreateHorizontalStanchions(IReadOnlyCollection<Plate> plates, PlateSide plateSide)
    {
        try
        {
            if (!plates.Any())
            {
                return;
            }

            var plate = plates.First();

            // The contour is offset by the plate offsets taken from the input, then by the plate's
            // OutsideOffsets, and, when a bottom edge exists, by its negated width.
            var platePoints = new OffsetCreator(_points, plate.GetOffsets(_input), 0).GetPoints().GetBoundaryPoints();

            platePoints = new OffsetCreator(platePoints, plate.OutsideOffsets, 0).GetPoints().GetBoundaryPoints();

            if (_frame.BottomEdgeQ.Create)
            {
                platePoints = new OffsetCreator(platePoints, new List<double> {-_frame.BottomEdgeQ.GetWidth()}, 0).GetPoints().GetBoundaryPoints();
            }

            var height = plate.PlateHeight;
            var addVertices = 0;

            if(height > _input.ViewModel.General.Frame.Height)
            {
                return;
            }

            // The first two boundary points give the base edge; addVertices is 0, so these are
            // always indexes 0 and 1.
            var horizontalLine = new Segment3(platePoints[addVertices + 0], platePoints[addVertices + 1]);
            // The line is raised along AxisZ by the plate height, then by half the split line
            // offset, then by the bottom edge width when that edge exists. Example: height 1250,
            // split offset 4 and bottom edge 45 raise it by 1297.
            var offsetVector = height * _input.PickerInput.AxisZ;

            horizontalLine = horizontalLine.Translate(offsetVector);

            horizontalLine = horizontalLine.Translate(plate.SplitLineOffset*0.5*_input.PickerInput.AxisZ);

            if (_frame.BottomEdgeQ.Create)
            {
                horizontalLine = horizontalLine.Translate(_frame.BottomEdgeQ.GetWidth() * _input.PickerInput.AxisZ);
            }

            // Both start members and both end members add their widths, and the two sums are
            // passed to ResizeFromBothSides for the two ends of the line.
            var startOffset = _input.ViewModel.General.Frame.StartQ.GetWidth() + _input.ViewModel.General.Frame.SecondStartQ.GetWidth();
            var endOffset = _input.ViewModel.General.Frame.EndQ.GetWidth() + _input.ViewModel.General.Frame.SecondEndQ.GetWidth();

            horizontalLine = horizontalLine.ResizeFromBothSides(startOffset, endOffset);

            // Tracked stanchions and the opening beams found in the model together make the set of
            // members that cut the line.
            var stanchions = PartTracker.GetStanchions();

            // Add Openings 

            stanchions.AddRange(GetOpeningBeams());


            var intersectionPoints = new List<Vector3>();

            AddStanchionIntersections(stanchions, platePoints, horizontalLine, intersectionPoints);

            AddTopFrameIntersections(platePoints, horizontalLine, intersectionPoints);

            // Cut points are ordered from the negative end and then framed by both ends, so
            // consecutive points bound the pieces. Example: ends A and B with cuts at 600 and 645
            // give A–600, 600–645 and 645–B.
            intersectionPoints = intersectionPoints.SortPoints(horizontalLine.NegativeEnd);

            intersectionPoints.Insert(0, horizontalLine.NegativeEnd);

            intersectionPoints.Add(horizontalLine.PositiveEnd);

            // Every point is projected onto the plate plane so that all pieces lie in that plane.
            intersectionPoints = intersectionPoints.Select(s => new Face3(platePoints).Plane.ClosestPointTo(s)).ToList();

            var lineList = intersectionPoints.ToLinkedSegmentList();

            foreach (var lineSegment in lineList)
            {
                // Pieces whose rounded length matches one, two or three default profile widths lie
                // across members and are skipped. Example: with width 45, pieces of 45, 90 and 135
                // are dropped.
                var length = lineSegment.Length().Round();

                if (Math.Abs(length - _frame.DefaultProfileWidth) < 0.01)
                {
                    continue;
                }

                if (Math.Abs(length - _frame.DefaultProfileWidth*2) < 0.01)
                {
                    continue;
                }

                if (Math.Abs(length - _frame.DefaultProfileWidth*3) < 0.01)
                {
                    continue;
                }

                // A piece whose origin is more than 1.0 away from a face built from the convex
                // form of the offset polygon contour is dropped.
                var pointsWithoutOffset = _input.ViewModel.General.PolygonGeometry.PolygonWithOffsetContour.ToConvexPolygon().ToList();

                var distanceLineToFrame = new Face3(pointsWithoutOffset).DistanceTo(lineSegment.Origin);

                if (distanceLineToFrame > 1.0)
                {
                    continue;
                }

                if (_input.ViewModel.General.Openings.Any())
                {
                    // Picks the opening whose contour lies nearest to the piece's origin.
                    var closestOpening = _input.ViewModel.General.Openings
                        .Aggregate((s1, s2) => s1.Contour.DistanceTo(lineSegment.Origin) < s2.Contour.DistanceTo(lineSegment.Origin) ? s1 : s2);

                    var closestPoint = new Face3(closestOpening.Contour).Plane.ClosestPointTo(lineSegment.Origin);

                    var distance = closestOpening.Contour.DistanceTo(closestPoint);

                    // The piece is dropped when its origin, projected onto the opening plane, lies
                    // on the opening contour.
                    if (distance < 0.01)
                    {
                        continue;
                    }

                    // The piece is also dropped when that point lies on the opening contour offset
                    // by -5000 on the first and third entries and 0 on the others.
                    var offsetList = new OffsetCreator(closestOpening.Contour, new List<double>{-5000,0,-5000,0}, 0).GetPoints();

                    var contourDistance = offsetList.DistanceTo(closestPoint);

                    if (contourDistance < 0.01)
                    {
                        continue;
                    }
                }

                // Outside pieces are inserted where they lie, and a fitting is placed at each end.
                if (plateSide == PlateSide.Outside)
                {
                    _frame.CreateHorizontalOutsideStanchion = true;
                    var beam = _frame.HorizontalStanchionQ.Insert(lineSegment, _frame.Zone);
                    FittingHelper.CreatePartFitting(_input, beam, lineSegment.PositiveEnd);
                    FittingHelper.CreatePartFitting(_input, beam, lineSegment.NegativeEnd);
                }

                if (plateSide == PlateSide.Inside)
                {
                    _frame.CreateHorizontalInsideStanchion = true;
                    // Inside pieces are shifted along AxisY by the default profile height before
                    // insertion, but the fittings still use the ends of the unshifted piece.
                    var newOffset = _frame.DefaultProfileHeight * _input.PickerInput.AxisY;
                    var lineSegment2 = lineSegment.Translate(newOffset);
                    var beam = _frame.InsideHorizontalStanchionQ.Insert(lineSegment2, _frame.Zone);
                    FittingHelper.CreatePartFitting(_input, beam, lineSegment.PositiveEnd);
                    FittingHelper.CreatePartFitting(_input, beam, lineSegment.NegativeEnd);
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in CreateHorizontalStanchions in StanchionHorizontalCreator", e);
        }
    }

    /// <summary>
    /// For each member whose line, projected onto the plate plane, crosses the run, adds the points
    /// where the run meets those of its faces whose normal is parallel to the run, so a crossing
    /// yields one point per such face.
    /// </summary>
    private void AddStanchionIntersections(List<Beam> stanchions, List<Vector3> platePoints, Segment3 horizontalLine, List<Vector3> intersectionPoints)
    {
        try
        {
            foreach (var stanchion in stanchions)
            {
                var stanchionLine = new Segment3(stanchion.StartPoint.ToVector3(), stanchion.EndPoint.ToVector3());

                stanchionLine = stanchionLine.GetProjectedSegment(new Face3(platePoints));

                if (!horizontalLine.IntersectionWith(stanchionLine, false, GeometryTolerance.Graphics).HasValue)
                {
                    continue;
                }

                var stanchionFaces = stanchion.GetObjectSolid().GetFaces();

                var stanchionFaces2 = stanchionFaces.Where(s => s.Normal.ParallelTo(horizontalLine.Direction, GeometryTolerance.Graphics)).ToList();

                if (!stanchionFaces2.Any())
                {
                    continue;
                }

                foreach (var stanchionFace in stanchionFaces2)
                {
                    var surface = stanchionFace.Plane;

                    var intersection = horizontalLine.IntersectionWith(surface);

                    if (intersection != null)
                    {
                        intersectionPoints.Add(intersection.Value);
                    }
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in AddStanchionIntersections in StanchionHorizontalCreator", e);
        }
    }

    /// <summary>
    /// Handles the skewed start and end beams. The run is projected onto a plane built from AxisY
    /// and the beam's first centre line point, and every face of the solid is tested against it
    /// instead of only faces parallel to the run.
    /// </summary>
    private void AddTopFrameIntersections(List<Vector3> platePoints, Segment3 horizontalLine, List<Vector3> intersectionPoints)
    {
        try
        {
            var beams = GetFrameBeams();

            foreach (var stanchion in beams)
            {
                var stanchionLine = new Segment3(stanchion.StartPoint.ToVector3(), stanchion.EndPoint.ToVector3());

                stanchionLine = stanchionLine.GetProjectedSegment(new Face3(platePoints));

                if (!horizontalLine.IntersectionWith(stanchionLine, false, GeometryTolerance.Graphics).HasValue)
                {
                    continue;
                }

                var stanchionFaces = stanchion.GetObjectSolid().GetFaces();

                var point = stanchion.GetCenterLine(false).Cast<Point>().ToVector3List().First();

                var profilePlane = new Plane3(_input.PickerInput.AxisY, point);

                foreach (var stanchionFace in stanchionFaces)
                {
                    var line2 = horizontalLine.GetProjectedSegment(profilePlane);
                    var intersection = stanchionFace.IntersectionWith(line2, false, GeometryTolerance.Graphics);

                    if (intersection != null)
                    {
                        intersectionPoints.Add(intersection.Value);
                    }
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in AddTopFrameIntersections in StanchionHorizontalCreator", e);
        }
    }

    /// <summary>
    /// Collects the beams of each opening's four top members and of all its left and right
    /// profiles; entries that do not resolve to a model beam add nothing.
    /// </summary>
    private List<Beam> GetOpeningBeams()
    {
        var beams = new List<Beam>();

        try
        {
            foreach (var openingQ in _input.ViewModel.General.Openings)
            {
                GetFrameBeam(beams, openingQ.TopLeftQ);
                GetFrameBeam(beams, openingQ.TopLeftShortQ);
                GetFrameBeam(beams, openingQ.TopRightQ);
                GetFrameBeam(beams, openingQ.TopRightShortQ);

                foreach (var openingProfileQ in openingQ.LeftProfiles)
                {
                    GetFrameBeam(beams, openingProfileQ);
                }

                foreach (var openingProfileQ in openingQ.RightProfiles)
                {
                    GetFrameBeam(beams, openingProfileQ);
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in GetFrameBeam in StanchionHorizontalCreator", e);
        }

        return beams;
    }

    private List<Beam> GetFrameBeams()
    {
        var beams = new List<Beam>();

        try
        {
            GetFrameBeam(beams, _frame.StartSkewQ);
            GetFrameBeam(beams, _frame.EndSkewQ);
        }
        catch (Exception e)
        {
            this.LogError("Error in GetFrameBeams in StanchionHorizontalCreator", e);
        }

        return beams;
    }

    /// <summary>
    /// Looks up beamQ.Guid in a new Model connection and appends the result only when it is a Beam;
    /// other objects and failed lookups leave the list unchanged.
    /// </summary>
    private void GetFrameBeam(List<Beam> beams, FrameBeamQ beamQ)
    {
        try
        {
            var frameModel = new Model();

            var beam = frameModel.SelectModelObject(new Identifier(beamQ.Guid)) as Beam;

            if (beam != null)
            {
                beams.Add(beam);
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in GetFrameBeam in StanchionHorizontalCreator", e);
        }
    }
}
