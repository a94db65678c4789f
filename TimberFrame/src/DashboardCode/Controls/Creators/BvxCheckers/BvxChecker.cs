/*
 * Checks the boolean cuts on the beams and contour plates currently selected in the Tekla model
 * and reports the cuts that do not meet the part they belong to. Create gathers the selection,
 * runs CheckPlates and then CheckBeams, and joins their results with plate logs first. For each
 * part, a cut is tested only if its operative part's name is in the semicolon-separated list given
 * to the constructor. Beam cutters and contour plate cutters each have their own geometric test. A
 * part gets a BvxLog only when at least one of its cuts is faulty, and each fault records the
 * cutter's GUID and an OperationType. Both check methods report progress per part through the
 * shared ProgressReporter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.DashboardCode.Controls.Creators.BvxCheckers.Enums;
using TimberFrame.DashboardCode.Controls.Creators.BvxCheckers.Models;
using TimberFrame.DashboardCode.Progress;
using TimberFrame.Framework.BaseComparers;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using Point = Tekla.Structures.Geometry3d.Point;
using Vector3 = Tekla.Common.Geometry.Vector3;

namespace TimberFrame.DashboardCode.Controls.Creators.BvxCheckers
{
    /// <summary>
    /// Holds only the cutter name filter and the progress sink, both readonly and never changed
    /// after construction, so Create can be called again for a new selection.
    /// </summary>
    public class BvxChecker
    {
        /// <summary>
        /// Receives a percentage per checked part. CheckPlates and CheckBeams each count up to
        /// their own total, so when both plates and beams are selected the reported value climbs to
        /// 100 twice.
        /// </summary>
        private readonly ProgressReporter _progressReporter;
        /// <summary>
        /// Names of operative parts whose cuts are checked, matched by List.Contains with exact,
        /// case-sensitive string equality.
        /// </summary>
        private readonly List<string> _namesForChecking;

        public BvxChecker(ProgressReporter progressReporter, string names)
        {
            _progressReporter = progressReporter;
            // Only the whole string is trimmed, not each entry. "A;B " gives "A" and "B", but "A;
            // B" gives "A" and " B", which will not match a part named B. An empty string yields
            // one empty entry, so only cutters with an empty name pass. A null string throws here.
            _namesForChecking = names.Trim().Split(';').ToList();
        }

        /// <summary>
        /// Returns the fault logs for the current selection, plate logs before beam logs. Any
        /// exception while reading the selection or joining the results is logged, and an empty
        /// list is returned instead.
        /// </summary>
        public List<BvxLog> Create()
        {
            try
            {
                // Beams and contour plates go into separate lists because each kind has its own
                // check.
                var selectedBeams = new List<Beam>();
                var selectedPlates = new List<ContourPlate>();

                var selector = new ModelObjectSelector();
                var selectedObjects = selector.GetSelectedObjects();

                // Objects that are neither beams nor contour plates are ignored.
                while (selectedObjects.MoveNext())
                {
                    if (selectedObjects.Current is Beam beam)
                    {
                        selectedBeams.Add(beam);
                    }

                    if (selectedObjects.Current is ContourPlate plate)
                    {
                        selectedPlates.Add(plate);
                    }
                }

                // The count is passed as the progress total so that each check reports 100 after
                // its last part. With zero parts the loop body never runs, so the division by the
                // total is never reached.
                var platesLogs = CheckPlates(selectedPlates, selectedPlates.Count);
                var beamsLogs = CheckBeams(selectedBeams, selectedBeams.Count);

                // platesLogs is reused as the combined result.
                platesLogs.AddRange(beamsLogs);

                return platesLogs;
            }
            catch (Exception e)
            {
                this.LogError("Error in Create in BvxChecker", e);
            }

            return new List<BvxLog>();
        }

        /// <summary>
        /// Tests the boolean cuts of each selected beam and returns one log per beam that has
        /// faults. An exception anywhere stops the whole loop: beams not yet reached are skipped,
        /// but the logs already gathered are still returned.
        /// </summary>
        private List<BvxLog> CheckBeams(List<Beam> selectedBeams, int totalFrames)
        {
            List<BvxLog> logs = new List<BvxLog>();
            try
            {
                for (int frameIndex = 0; frameIndex < selectedBeams.Count; frameIndex++)
                {
                    // The cast to double avoids integer division. With 4 beams the reported values
                    // are 25, 50, 75 and 100.
                    var progress = (double)(frameIndex + 1) / totalFrames * 100;
                    _progressReporter.Report(progress);

                    var selectedBeam = selectedBeams[frameIndex];
                    // The log is built before any test but is kept only if a fault is added to it.
                    BvxLog log = new BvxLog()
                    {
                        FatherPartGuid = selectedBeam.Identifier.GUID,
                        Name = selectedBeam.Name,
                        PartPos = selectedBeam.GetAttributeProperty<string>("PART_POS")
                    };

                    // The beam's axis direction, taken from its centre line. It is used only by
                    // the shortening test for contour plate cutters.
                    var beamDirection = selectedBeam.GetCenterLine(false)
                                                    .Cast<Point>()
                                                    .ToVector3List()
                                                    .ToSegment()
                                                    .Direction;

                    var booleans = selectedBeam.GetBooleans();
                    // Two solids are read. The HIGH_ACCURACY faces are what the cutter probes are
                    // intersected with. The PLANECUTTED faces are only compared with cutter faces
                    // to find those lying on the beam's surface.
                    var beamFaces = selectedBeam
                                    .GetSolid(Solid.SolidCreationTypeEnum.HIGH_ACCURACY)
                                    .GetSolidFaces()
                                    .ToList();
                    var beamRawFaces = selectedBeam
                                       .GetSolid(Solid.SolidCreationTypeEnum.PLANECUTTED)
                                       .GetSolidFaces()
                                       .ToList();
                    var beamSegments = beamFaces
                                       .SelectMany(s => s.GetEdgeSegments())
                                       .ToList();
                    beamSegments = beamSegments
                                   .Distinct(new Segment3Comparer())
                                   .ToList();
                    while (booleans.MoveNext())
                    {
                        if (booleans.Current is BooleanPart booleanPart)
                        {
                            var operativePart = booleanPart.OperativePart;
                            // Cutters not named in the filter are skipped. A null operative part
                            // passes this test, but it matches neither type check below, so it
                            // adds nothing.
                            if (operativePart != null && !_namesForChecking.Contains(operativePart.Name))
                                continue;

                            // A beam cutter is accepted at once if one of its faces lies on the
                            // beam's surface. Otherwise it fails only when none of its face probes
                            // meets a beam face.
                            if (booleanPart.OperativePart is Beam beam)
                            {
                                var isCollinear = false;
                                var pointOfInterstection = new List<Vector3>();
                                var beamSolid = beam.GetSolid(Solid.SolidCreationTypeEnum.FITTED);
                                var beamSolidFaces = beamSolid
                                                     .GetSolidFaces()
                                                     .ToList();
                                List<Segment3> points = new List<Segment3>();

                                foreach (var operativeFace in beamSolidFaces)
                                {
                                    // Aggregate keeps whichever raw face is nearer to the cutter
                                    // face's centroid, and the second face on a tie. It throws on
                                    // an empty list, which ends CheckBeams through the outer
                                    // catch.
                                    var closestFace = beamRawFaces.Aggregate((s1, s2) =>
                                        s1.DistanceTo(operativeFace.Points.GetCentroid()) <
                                        s2.DistanceTo(operativeFace.Points.GetCentroid())
                                            ? s1
                                            : s2);

                                    var distance =
                                        closestFace.DistanceTo(operativeFace.Points.GetCentroid());

                                    // Example: a cutter face whose centroid is 0.4 from the
                                    // nearest raw beam face counts as lying on it; at 1.0 or more
                                    // it does not. One such face is enough, since the flag is
                                    // never reset inside the loop.
                                    if (distance < 1)
                                    {
                                        isCollinear = true;
                                    }
                                }

                                // A cutter skipped here never adds a fault.
                                if (isCollinear)
                                    continue;

                                // Builds a short probe from every corner of every cutter face,
                                // using that face's normal and a length of 1.
                                foreach (var beamSolidFace in beamSolidFaces)
                                {
                                    foreach (var point in beamSolidFace.Points)
                                    {
                                        Segment3 projectedSegment = new Segment3(point,
                                            beamSolidFace.Normal,
                                            1);
                                        points.Add(projectedSegment);
                                    }
                                }

                                // For each beam face, the break stops at the first probe that hits
                                // it, so at most one point is recorded per face. Only whether any
                                // point exists decides the result.
                                foreach (var face in beamFaces)
                                {
                                    foreach (var projectedSegment in points)
                                    {
                                        var intersectionPoint =
                                            face.IntersectionWith(projectedSegment, false, GeometryTolerance.Graphics);

                                        if (intersectionPoint != null)
                                        {
                                            pointOfInterstection.Add(intersectionPoint.Value);
                                            break;
                                        }
                                    }
                                }

                                if (pointOfInterstection.Any())
                                {
                                    continue;
                                }
                                else
                                {
                                    // No probe touched any beam face, so the cutter beam is
                                    // reported by its own GUID.
                                    log.FaultOperations.Add(new BvxOperationLog()
                                    {
                                        Type = OperationType.BooleanBeam,
                                        Guid = beam.Identifier.GUID
                                    });
                                }
                            }

                            // A contour plate cutter is tested in two stages. First comes the test
                            // for a cut that shortens the beam, and a match is reported as a
                            // fault. Then the test checks whether probes from the enlarged outline
                            // reach the beam at all.
                            if (booleanPart.OperativePart is ContourPlate contourPlateCutting)
                            {
                                var projectedPoints = contourPlateCutting.Contour.ContourPoints
                                                                         .Cast<Point>().ToVector3List();

                                // The Face3 built from the contour points supplies the normal
                                // along which the probes run.
                                var projectedPlane = new Tekla.BIM.Geometry.Face3(projectedPoints);
                                // OffsetCreator is given the contour points, an empty list and 1.
                                // Its output, not the raw contour points, seeds the probes.
                                List<Vector3> projectedPointsEnlarge =
                                    new OffsetCreator(projectedPoints, new List<double>(), 1)
                                        .GetPoints();
                                List<Vector3> pointOfInterstection = new List<Vector3>();

                                var polygonRes =
                                    CheckPolygonCutThatShortensBeam(
                                        selectedBeam,
                                        contourPlateCutting, beamDirection);

                                // A non-null result means the shortening test matched, which is
                                // treated as a fault here. The probe test is then skipped for this
                                // cutter.
                                if (polygonRes != null)
                                {
                                    log.FaultOperations.Add(new BvxOperationLog()
                                    {
                                        Type = OperationType.BooleanContour,
                                        Guid = contourPlateCutting.Identifier.GUID
                                    });
                                    continue;
                                }

                                foreach (var projectedPoint in projectedPointsEnlarge)
                                {
                                    // Each probe starts at an outline point and runs 100000 along
                                    // the contour plane's normal.
                                    Segment3 projectedSegment =
                                        new Segment3(projectedPoint, projectedPlane.Normal,
                                            100000);


                                    // The break keeps at most one hit per outline point. One hit
                                    // from any point is enough to accept the cut.
                                    foreach (var face in beamFaces)
                                    {
                                        var intersectionPoint =
                                            face.IntersectionWith(projectedSegment, false, GeometryTolerance.Graphics);

                                        if (intersectionPoint != null)
                                        {
                                            pointOfInterstection.Add(intersectionPoint.Value);
                                            break;
                                        }
                                    }
                                }

                                if (pointOfInterstection.Any())
                                {
                                    continue;
                                }
                                else
                                {
                                    // No probe from the enlarged outline reached a beam face, so
                                    // the cutter is reported by its GUID.
                                    log.FaultOperations.Add(new BvxOperationLog()
                                    {
                                        Type = OperationType.BooleanContour,
                                        Guid = contourPlateCutting.Identifier.GUID
                                    });
                                }
                            }
                        }
                    }

                    // Beams with no faulty cuts produce no log.
                    if (log.FaultOperations.Any())
                    {
                        logs.Add(log);
                    }
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in CheckBeams in BvxChecker", exception);
            }

            return logs;
        }


        /// <summary>
        /// Returns the contour plate when exactly one face of the beam lies flat against it and
        /// that contact face is square to the beam axis; otherwise it returns null. Exceptions are
        /// logged and also give null.
        /// </summary>
        private Part CheckPolygonCutThatShortensBeam(Beam selectedBeam,
                                                     ContourPlate contourPlate,
                                                     UnitVector3 beamDirection)
        {
            try
            {
                var contourFaces = contourPlate.GetSolid(Solid.SolidCreationTypeEnum.NORMAL)
                                               .GetSolidFaces()
                                               .ToList();
                var beamList = selectedBeam
                               .GetSolid(Solid.SolidCreationTypeEnum.PLANECUTTED)
                               .GetSolidFaces()
                               .ToList();

                // Collects faces of the selected beam, not of the cutter: those whose centroid
                // lies within 1 of the nearest face of the cutter's solid.
                List<Tekla.BIM.Geometry.Face3> checkedContourSurfaces = new List<Face3>();
                foreach (var face in beamList)
                {
                    // The same nearest-face Aggregate as in CheckBeams, here over the cutter's
                    // NORMAL solid faces; an empty face list throws and ends in the catch below
                    // with null.
                    var closestFace = contourFaces.Aggregate((s1, s2) =>
                        s1.DistanceTo(face.Points.GetCentroid()) <
                        s2.DistanceTo(face.Points.GetCentroid())
                            ? s1
                            : s2);
                    var distance = closestFace.DistanceTo(face.Points.GetCentroid());

                    if (distance < 1)
                    {
                        checkedContourSurfaces.Add(face);
                    }
                }

                // Exactly one touching beam face is required. None, or two or more, falls through
                // to null.
                if (checkedContourSurfaces.Count == 1)
                {
                    foreach (var face in checkedContourSurfaces)
                    {
                        var closestFace = contourFaces.Aggregate((s1, s2) =>
                            s1.DistanceTo(face.Points.GetCentroid()) <
                            s2.DistanceTo(face.Points.GetCentroid())
                                ? s1
                                : s2);
                        // Qualifies only a contour face whose normal is parallel to the beam
                        // direction within graphics tolerance, that is a face square to the beam
                        // axis.
                        var isAngleValid = closestFace
                            .Normal
                            .ParallelTo(beamDirection,
                                GeometryTolerance.Graphics);

                        if (isAngleValid)
                        {
                            var distance = closestFace.DistanceTo(face.Points.GetCentroid());
                            if (distance < 1)
                            {
                                var distanceOfEveryPoint = face.Points
                                                               .Select(s =>
                                                                   closestFace.DistanceTo(s))
                                                               .ToList();
                                // Every corner, not only the centroid, must also lie within 1 of
                                // the contour face. For example, a tilted beam face whose centroid
                                // touches but whose corners are 3 away is rejected.
                                if (distanceOfEveryPoint.All(s => s < 1))
                                {
                                    return contourPlate;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CheckPolygonCutThatShortensBeam in BvxChecker", e);
            }

            return null;
        }

        private bool AddLogBasedOnPlane(Plane3 plane, List<Segment3> beamSegments)
        {
            try
            {
                List<Vector3> pointsOfIntersection = new List<Vector3>();
                foreach (var beamSegment in beamSegments)
                {
                    var intersection = beamSegment.IntersectionWith(plane);
                    if (intersection != null)
                    {
                        pointsOfIntersection.Add(intersection.Value);
                    }
                }

                if (pointsOfIntersection.Any())
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in AddLogBasedOnPlane in BvxChecker", e);
            }

            return false;
        }

        /// <summary>
        /// Tests the boolean cuts of each selected plate against the outline in the plate's centre
        /// plane and returns one log per plate that has faults. As in CheckBeams, an exception
        /// stops the remaining plates but keeps the logs already gathered.
        /// </summary>
        private List<BvxLog> CheckPlates(List<ContourPlate> selectedPlates, int totalFrames)
        {
            List<BvxLog> logs = new List<BvxLog>();
            try
            {
                for (int frameIndex = 0; frameIndex < selectedPlates.Count; frameIndex++)
                {
                    var progress = (double)(frameIndex + 1) / totalFrames * 100;
                    _progressReporter.Report(progress);

                    var selectedPlate = selectedPlates[frameIndex];
                    // Same log shape as for beams: the plate's GUID, name and PART_POS, kept only
                    // if a fault is added.
                    BvxLog log = new BvxLog()
                    {
                        FatherPartGuid = selectedPlate.Identifier.GUID,
                        Name = selectedPlate.Name,
                        PartPos = selectedPlate.GetAttributeProperty<string>("PART_POS")
                    };

                    // The plate's centre line points form its outline. Linked into segments, they
                    // are the edges that every cutter outline must cross.
                    var points = selectedPlate.GetCenterLine(true).Cast<Point>().ToVector3List();
                    var segments =
                        points.ToLinkedSegmentList(true, true);

                    var plane = new Tekla.BIM.Geometry.Face3(points);
                    // Cutter geometry is projected onto this plane, which passes through the
                    // centroid of the outline, so every intersection test below is between shapes
                    // in one plane.
                    Plane3 centerPlane = new Plane3(plane.Normal, points.GetCentroid());

                    var booleans = selectedPlate.GetBooleans();
                    while (booleans.MoveNext())
                    {
                        if (booleans.Current is BooleanPart booleanPart)
                        {
                            var operativePart = booleanPart.OperativePart;
                            if (operativePart != null && !_namesForChecking.Contains(operativePart.Name))
                                continue;

                            if (booleanPart.OperativePart is Beam beam)
                            {
                                // A beam cutter's footprint is built from the corners of its
                                // FITTED solid. The corners are deduplicated and projected onto
                                // the centre plane. They are deduplicated again, because corners
                                // that differ only along the plane normal project to the same
                                // point. Then they are wrapped into a convex polygon and offset
                                // once by OffsetCreator with 1.
                                var beamFaces = beam
                                                .GetSolid(Solid.SolidCreationTypeEnum.FITTED)
                                                .GetSolidFaces()
                                                .ToList();
                                var beamPoints = beamFaces
                                                 .SelectMany(s => s.Points)
                                                 .ToList();
                                beamPoints.RemoveDuplicates(GeometryTolerance.Graphics);
                                var projectedBeamPointsPoints = beamPoints
                                                                .Select(s =>
                                                                    centerPlane.ClosestPointTo(s))
                                                                .ToList();
                                projectedBeamPointsPoints.RemoveDuplicates(GeometryTolerance.Graphics);
                                projectedBeamPointsPoints = projectedBeamPointsPoints
                                                            .ToConvexPolygon(centerPlane)
                                                            .ToList();
                                projectedBeamPointsPoints =
                                    new OffsetCreator(projectedBeamPointsPoints,
                                            new List<double>(),
                                            1)
                                        .GetPoints();
                                projectedBeamPointsPoints.RemoveDuplicates();

                                // IsValidCut offsets this polygon a second time before testing it.
                                var existIntersection =
                                    IsValidCut(projectedBeamPointsPoints, segments);
                                // A footprint whose edges never cross the plate outline is
                                // reported, whether it lies wholly inside the outline or wholly
                                // outside it.
                                if (!existIntersection)
                                {
                                    log.FaultOperations.Add(new BvxOperationLog()
                                    {
                                        Type = OperationType.BooleanBeam,
                                        Guid = booleanPart.OperativePart.Identifier.GUID
                                    });
                                }
                            }

                            if (booleanPart.OperativePart is ContourPlate contourPlateCutting)
                            {
                                // Contour plate cutters use their contour points projected
                                // directly, with no convex hull or prior offset, so the order of
                                // those points decides the polygon's edges.
                                var projectedPoints = contourPlateCutting.Contour.ContourPoints
                                                                         .Cast<Point>().ToVector3List();
                                var projectedPointsPoints = projectedPoints
                                                            .Select(s =>
                                                                centerPlane.ClosestPointTo(s))
                                                            .ToList();
                                var existIntersection =
                                    IsValidCut(projectedPointsPoints, segments);
                                if (!existIntersection)
                                {
                                    log.FaultOperations.Add(new BvxOperationLog()
                                    {
                                        Type = OperationType.BooleanContour,
                                        Guid = booleanPart.OperativePart.Identifier.GUID
                                    });
                                }
                            }
                        }
                    }

                    // Plates with no faulty cuts produce no log.
                    if (log.FaultOperations.Any())
                    {
                        logs.Add(log);
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in selectedPlates in BvxChecker", e);
            }

            return logs;
        }

        /// <summary>
        /// Returns true when the offset outline of the projected points crosses at least one of the
        /// given contour segments within graphics tolerance. An exception is logged and gives
        /// false, which callers report as a faulty cut.
        /// </summary>
        private bool IsValidCut(List<Vector3> projectedPoints, List<Segment3> contourSegments)
        {
            try
            {
                // The points pass through OffsetCreator with 1 before being linked into edges, so
                // the tested polygon is not the one the caller built.
                projectedPoints = new OffsetCreator(projectedPoints, new List<double>(), 1).GetPoints();
                var projectedSegments = projectedPoints.ToLinkedSegmentList(true, true);

                List<Vector3> intersections = new List<Vector3>();
                foreach (var projectedSegment in projectedSegments)
                {
                    // Each outline edge is tested against every contour segment, and all crossing
                    // points from every edge are gathered.
                    var intersectionsPoints = projectedSegment
                                              .IntersectionPointsWith(contourSegments, false, GeometryTolerance.Graphics)
                                              .ToList();
                    if (intersectionsPoints.Any())
                    {
                        intersections.AddRange(intersectionsPoints);
                    }
                }

                intersections.RemoveDuplicates(GeometryTolerance.Graphics);

                if (intersections.Any())
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in IsValidCut in BvxChecker", e);
            }

            return false;
        }
    }
}
