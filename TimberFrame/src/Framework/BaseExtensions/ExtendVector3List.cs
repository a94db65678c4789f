/*
 * Helpers for point lists that describe outlines and point sets: matrix transforms, conversion to
 * segments, faces and coordinate systems, sorting by distance, bounds, circle centers, removing
 * collinear points, and inserting a contour plate into the model. Many of them wrap the points in
 * a Face3 and let it do the geometry. Outline ordering is built in layers: GetReorderedPoints
 * rotates the list so it starts at a chosen corner and then calls ToCounterClockWiseDirection, and
 * GetReorderedPointsInDirection adds GetReversedPoints on top to make the first edge run a given
 * way.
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
using TimberFrame.Framework.BaseExtensions.Collectors;

namespace TimberFrame.Framework.BaseExtensions;

public static class ExtendVector3List
{
    /// <summary>
    /// Returns a new list with one transformed point per input, in the same order; the input list
    /// is not changed.
    /// </summary>
    public static List<Vector3> Transform(this IList<Vector3> inputPoints, Matrix matrix)
    {
        var output = new List<Vector3>();
        foreach (var point in inputPoints)
        {
            output.Add(matrix.Transform(point));
        }
        
        return output;
    }

    public static Vector3 Transform(this Matrix matrix, Vector3 input)
    {
        // Converts to Tekla's Point and back, because the matrix transform is applied to a Point.
        return VectorConversions.ToVector3(matrix.Transform(VectorConversions.ToPoint(input)));
    }
    
    /// <summary>
    /// Uses only the first two points; with fewer than two, the list indexer throws.
    /// </summary>
    public static Segment3 ToSegment(this List<Vector3> inputPoints)
    {
        return new Segment3(inputPoints[0], inputPoints[1]);
    }

    /// <summary>
    /// The direction runs from the first point toward the second.
    /// </summary>
    public static UnitVector3 ToDirection(this List<Vector3> inputPoints)
    {
        return inputPoints.ToSegment().Direction;
    }

    
    public static List<Vector3> Translate(this List<Vector3> inputPoints, Vector3 moveValue)
    {
        return new Face3(inputPoints).Translate(moveValue).Points.ToList();
    }
    
    public static double Area(this List<Vector3> inputPoints)
    {
        return new Face3(inputPoints).Area();
    }

    public static double DistanceTo(this List<Vector3> inputPoints, Vector3 vector)
    {
        // Fewer than three points cannot form a face, so the distance is measured to the segments
        // that join them.
        if (inputPoints.Count < 3)
        {
            var segments = inputPoints.ToArray().ToLinkedSegmentList(false, true);
            if (segments.Count == 1)
            {
                return DistanceSegment3.DistanceTo(segments[0], vector);
            }

            // Keeps whichever segment is nearer; on a tie the later one is kept, and the distance
            // is the same either way.
            var closestSegment = segments.Aggregate((s1, s2) =>
                DistanceSegment3.DistanceTo(s1, vector) < DistanceSegment3.DistanceTo(s2, vector) ? s1 : s2);
            return DistanceSegment3.DistanceTo(closestSegment, vector);
        }

        return new Face3(inputPoints).DistanceTo(vector);
    }

    public static Vector3 ClosestPointTo(this List<Vector3> inputPoints, Vector3 vector)
    {
        // Projects onto the face's unbounded plane, so the result can lie outside the outline.
        var pl = new Face3(inputPoints).Plane;
        return DistancePlane3.ClosestPointTo(pl, vector);
    }

    public static Segment3 ClosestPointTo(this List<Vector3> inputPoints, Segment3 segment)
    {
        var pl = new Face3(inputPoints).Plane;
        // Each end is projected separately, so a segment perpendicular to the plane collapses to a
        // single point.
        var closestPointToFace1 = DistancePlane3.ClosestPointTo(pl, segment.NegativeEnd);
        var closestPointToFace2 = DistancePlane3.ClosestPointTo(pl, segment.PositiveEnd);
        return new Segment3(closestPointToFace1, closestPointToFace2);
    }
    
    /// <summary>
    /// The X axis runs from the first point to the second and the Y axis from the first point to
    /// the last; neither is normalized or forced perpendicular. A rectangle (0,0),(4,0),(4,2),(0,2)
    /// gives X (4,0,0) and Y (0,2,0) with the origin at (0,0,0).
    /// </summary>
    public static CoordinateSystem ToCoordinateSystem(this List<Vector3> inputPoints)
    {
        List<Point> points = inputPoints.ToPointList();
        Vector vectorX = new(points[1] - points[0]);
        Vector vectorY = new(points[points.Count - 1] - points[0]);
        var origin = points[0];
        return new CoordinateSystem
        {
            Origin = origin,
            AxisX = vectorX,
            AxisY = vectorY
        };
    }
    
    /// <summary>
    /// Index 3 is always used as the end of the Y axis, so at least four points are needed; for a
    /// four-corner outline that is the last corner.
    /// </summary>
    public static CoordinateSystem3 ToCoordinateSystem3(this List<Vector3> boundaryPoints)
    {
        Vector3 origin = boundaryPoints[0];
        Segment3 segmentX = new Segment3(boundaryPoints[0], boundaryPoints[1]);
        Segment3 segmentY = new Segment3(boundaryPoints[0], boundaryPoints[3]);
        CoordinateSystem3 coordinateSystem = new CoordinateSystem3(origin, segmentX.Direction, segmentY.Direction);
        return coordinateSystem;
    }
    
    public static List<Vector3> SortPoints(this List<Vector3> intersectionPoints)
    {
        List<Vector3> sortedPoints = new List<Vector3>(intersectionPoints);
        // Distances are measured from the first point, which sorts to the front at distance zero
        // unless another point coincides with it; an empty list sorts to an empty copy.
        Vector3 startPoint = intersectionPoints.FirstOrDefault();
        sortedPoints.Sort((a, b) => DistanceVector3.DistanceTo(startPoint, a).CompareTo(DistanceVector3.DistanceTo(startPoint, b)));
        return sortedPoints;
    }
    
    public static List<Vector3> SortPoints(this List<Vector3> intersectionPoints, Vector3 referencePoint)
    {
        List<Vector3> sortedPoints = new List<Vector3>(intersectionPoints);
        // Sorts a copy in the same way, but by distance from the given point.
        sortedPoints.Sort((a, b) => DistanceVector3.DistanceTo(referencePoint, a).CompareTo(DistanceVector3.DistanceTo(referencePoint, b)));
        return sortedPoints;
    }

    public static Vector3 GetClosestPointToPoint(this List<Vector3> intersections, Vector3 closestPointToFace)
    {
        // Min throws on an empty list; when distances are equal, IndexOf returns the earliest
        // point.
        List<double> closestPointResults = intersections.Select(s => DistanceVector3.DistanceTo(s, closestPointToFace)).ToList();
        var closestDistance = closestPointResults.Min();
        var closestIndex = closestPointResults.IndexOf(closestDistance);
        var secondClosestPointToSpot = intersections[closestIndex];
        return secondClosestPointToSpot;
    }

    public static List<Vector3> GetReorderedPoints(this IList<Vector3> points, Vector3 newStartPoint)
    {
        // IndexOf finds newStart only if the corner that Face3 returns equals an element of
        // points.
        Vector3 newStart = new Face3(points).ClosestCornerTo(newStartPoint);
        var newStartIndex = points.IndexOf(newStart);
        var reorderedPoints = new List<Vector3> { newStart };

        // Moves the walk to the element after newStart, wrapping to 0 when newStart is the last
        // element.
        if (newStartIndex == points.Count - 1)
        {
            newStartIndex = newStartIndex - (points.Count - 1);
        }
        else
        {
            newStartIndex++;
        }

        // Walks forward and wraps by setting the index to -1, stopping at the first point already
        // taken, normally newStart again. Example: [A,B,C,D] with start C adds D, wraps, adds A
        // and B, then reaches C, giving [C,D,A,B]. A point repeated in the input ends the walk
        // early.
        for (var index1 = newStartIndex; index1 < points.Count; index1++)
        {
            if (reorderedPoints.Contains(points[index1]))
            {
                break;
            }
            
            reorderedPoints.Add(points[index1]);
            if (index1 == points.Count - 1)
            {
                index1 = -1;
            }
        }
        return reorderedPoints.ToCounterClockWiseDirection();
    }

    public static List<Vector3> GetReorderedPointsInDirection(this IList<Vector3> points,Vector3 referencePoint, UnitVector3 direction)
    {
        List<Vector3> directionPoints = points.GetReorderedPoints(referencePoint);
        
        // Only the first edge is compared; if it is not equivalent to direction within
        // GeometryTolerance.Graphics, the order is reversed whether or not the reversed edge then
        // matches.
        Segment3 lineForDirection = new Segment3(directionPoints[0], directionPoints[1]);
        if (!lineForDirection.Direction.Equivalent(direction,GeometryTolerance.Graphics))
        {
            directionPoints = directionPoints.GetReversedPoints();
        }
        return directionPoints;
    }
    
    /// <summary>
    /// Keeps the first point in place and reverses the rest, so [A,B,C,D] becomes [A,D,C,B]: the
    /// outline starts at the same corner but runs the other way.
    /// </summary>
    public static List<Vector3> GetReversedPoints(this IList<Vector3> points)
    {
        try
        {
            var reversedPoints = new List<Vector3> { points.First() };
            for (var i = points.Count - 1; i > 0; i--)
            {
                reversedPoints.Add(points[i]);
            }

            return reversedPoints;
        }
        catch (Exception e)
        {
            // An empty list makes First throw; the error is logged and a copy of the input is
            // returned.
            e.LogError("Error in " + nameof(GetReversedPoints) + " in " + nameof(ExtendVector3List), e);
        }
        
        return points.ToList();
    }

    public static List<Vector3> ToCounterClockWiseDirection(this List<Vector3> points)
    {
        var face = new Face3(points);
        // A normal with Z below zero means the points run clockwise seen from above, and a
        // vertical face with Z equal to zero is left unchanged. Reversal keeps the first point
        // like GetReversedPoints; when no reversal happens, the same list instance is returned.
        if (face.Normal.Z < 0)
        {
            var counterClockPoints = new List<Vector3> { face.Points.First() };
            for (var i = face.Points.Count - 1; i > 0; i--)
            {
                counterClockPoints.Add(face.Points[i]);
            }

            points = counterClockPoints;
        }

        return points;
    }

    public static List<Vector3> GetBoundaryPoints(this List<Vector3> points)
    {
        // BoundaryPointCollector does all of the boundary selection.
        var boundaryPointCollector = new BoundaryPointCollector(points);
            
        var bp = boundaryPointCollector.GetBoundaryPoints();
        return bp;
    }

    public static Face3 GetBoundaryFace(this List<Vector3> points)
    {
        return new Face3(points.GetBoundaryPoints());
    }
    
    public static Vector3? GetCircleCenterPoint(this List<Vector3> points, UnitVector3 upNormal)
    {
        // Only the first three points define the circle; any others are ignored.
        if (points.Count < 3) return null;

        var a = points[0];
        var b = points[1];
        var c = points[2];
        return ExtendVector3.GetCircleCenterPoint(a, b, c, upNormal);
    }
    
    public static Vector3? GetCircleCenterPoint(this List<Vector3> points)
    {
        if (points.Count < 3) return null;
        // The plane normal is taken from a Face3 of all the points instead of an up vector given
        // by the caller.
        var pl = new Face3(points).Normal;
        var a = points[0];
        var b = points[1];
        var c = points[2];
        return ExtendVector3.GetCircleCenterPoint(a, b, c, pl);
    }

    public static Vector3 GetMinPoint(this List<Vector3> points)
    {
        // Each axis is minimized on its own, so the result is the low corner of the bounding box
        // and need not be one of the input points; an empty list throws.
        var minX = points.Min(s => s.X);
        var minY = points.Min(s => s.Y);
        var minZ = points.Min(s => s.Z);
        return new Vector3(minX, minY, minZ);
    }
    
    public static Vector3 GetMaxPoint(this List<Vector3> points)
    {
        // Uses the same per-axis approach for the high corner of the bounding box.
        var maxX = points.Max(s => s.X);
        var maxY = points.Max(s => s.Y);
        var maxZ = points.Max(s => s.Z);
        return new Vector3(maxX, maxY, maxZ);
    }
    
    /// <summary>
    /// Builds a contour plate with one contour point per input in list order, inserts it into the
    /// model and returns it; the thickness goes into the profile string, so 100 gives PL100, and
    /// color is written to Class.
    /// </summary>
    public static ContourPlate InsertPlate(this List<Vector3> points, double thickness = 100, string color ="4")
    {
        var plate = new ContourPlate
        {
            Name = "STEEN",
            Profile =
            {
                ProfileString = $"PL{thickness}"
            },
            Class = color,
            Position =
            {
                Depth = Position.DepthEnum.BEHIND
            }
        };
        var contourPlate =plate;
        foreach (var point in points)
        {
            contourPlate.AddContourPoint(new ContourPoint(point.ToPoint(),null));
        }
        contourPlate.Insert();
        return contourPlate;
    }
    
    /// <summary>
    /// Keeps a run start and a current candidate, and drops the candidate whenever the start, the
    /// candidate and the next point lie on one line, so the first and last points are always kept.
    /// Example: (0,0),(1,0),(2,0),(2,1) drops (1,0) and gives (0,0),(2,0),(2,1). With fewer than
    /// two points the indexer throws inside the try; the error is logged and the original list is
    /// returned.
    /// </summary>
    public static List<Vector3> RemovePointsInLine(this List<Vector3> points)
    {
        try
        {
            var simplifiedPoints = new List<Vector3>();
            int totalCount = points.Count;
            Vector3 currentStart = points[0];
            Vector3 current = points[1];

            simplifiedPoints.Add(currentStart);

            for (int i = 2; i < totalCount; i++)
            {
                var next = points[i];
                if (!ArePointsCollinear(currentStart, current, next))
                {
                    simplifiedPoints.Add(current);
                    currentStart = current;
                    current = next;
                }
                else
                {
                    current = next;
                }
            }

            simplifiedPoints.Add(current);
            return simplifiedPoints;
        }
        catch (Exception e)
        {
           e.LogError($"Error in {nameof(RemovePointsInLine)} in {nameof(ExtendVector3List)}",e);
        }

        return points; 
    }

    private static bool ArePointsCollinear(Vector3 p1, Vector3 p2, Vector3 p3)
    {
        // This is twice the signed area of the triangle in the XY plane; Z is ignored and the test
        // is exact, so points off the line only by rounding noise count as a turn.
        var determinant = p1.X * (p2.Y - p3.Y) + p2.X * (p3.Y - p1.Y) + p3.X * (p1.Y - p2.Y);
        return determinant == 0;
    }
}
