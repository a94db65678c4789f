/*
 * Helpers for a single point: choose the nearer of two planes, round, transform by a Tekla matrix
 * through ExtendVector3List, and find a circle through three points where two perpendicular
 * bisectors cross.
 */
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Solid;

namespace TimberFrame.Framework.BaseExtensions;

public static class ExtendVector3
{
    public static Plane3 GetClosestPlaneToPoint(this Vector3 vector, Plane3 negativePlane, Plane3 positivePlane)
    {
        var negativeDistance = DistancePlane3.DistanceTo(negativePlane, vector);
        var positiveDistance = DistancePlane3.DistanceTo(positivePlane, vector);
        
        // When both distances are equal, the positive plane is returned.
        return negativeDistance < positiveDistance ? negativePlane : positivePlane;
    }
    
    public static Vector3 GetCenterPoint(this Vector3 firstVector, Vector3 secondVector)
    {
        // Returns the segment's Origin, which GetCircleCenterPoint also treats as the point its
        // bisectors pass through.
        var centerSegment = new Segment3(firstVector, secondVector);
        return centerSegment.Origin;
    }
    
    public static Vector3 Round(this Vector3 v3, int decimals = 0)
    {
        return new Vector3(ExtendDouble.Round(v3.X,decimals),ExtendDouble.Round(v3.Y,decimals),ExtendDouble.Round(v3.Z,decimals));
    }

    /// <summary>
    /// The point moved by the matrix, e.g. from a wall's local coordinates to global ones.
    /// </summary>
    public static Vector3 Transform(this Vector3 input, Matrix matrix)
    {
        return ExtendVector3List.Transform(matrix, input);
    }

    public static Vector3? GetCircleCenterPoint(this Vector3 a, Vector3 b, Vector3 c, UnitVector3 upNormal)
    {
        Segment3 segmentAB = new Segment3(a, b);
        // Crossing an edge direction with the up normal gives the perpendicular that lies in the
        // plane, and the int.MaxValue extent makes each bisector act as a long line. Example with
        // up along Z: a(0,0,0), b(2,0,0) and c(2,2,0) give the bisectors x=1 and y=1, which meet
        // at (1,1,0), a distance of sqrt 2 from all three points.
        UnitVector3 directionAB = segmentAB.Direction.UnitCross(upNormal);
        Segment3 segmentBC = new Segment3(b, c);
        UnitVector3 directionBC = segmentBC.Direction.UnitCross(upNormal);
        var lineAB = new Segment3(segmentAB.Origin, directionAB,int.MaxValue);
        var lineBC = new Segment3(segmentBC.Origin, directionBC,int.MaxValue);
        var center = Segment3Extensions.IntersectionWith(lineAB, lineBC, false);
        return center;
    }
}
