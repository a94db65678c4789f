/*
 * Helpers over lists of segments: one picks the edge nearest a point by measuring each segment's
 * distance and passing those distances to ExtendList.GetClosestItemFromList, the other gathers
 * segment end points into one list.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;

namespace TimberFrame.Framework.BaseExtensions;

public static class ExtendSegment3List
{
    public static Segment3 GetClosestEdge(this List<Segment3> egdes, Vector3 reference)
    {
        var results = egdes.Select(s => DistanceSegment3.DistanceTo(s, reference)).ToList();
        return ExtendList.GetClosestItemFromList(egdes, results);
    }
    
    public static List<Vector3> GetPoints(this List<Segment3> segments)
    {
        List<Vector3> startPoints = segments.Select(s => s.NegativeEnd).ToList();
        List<Vector3> endPoints = segments.Select(s => s.PositiveEnd).ToList();
        // The start ends of all segments come first, then all end ends, before duplicates are
        // removed.
        startPoints.AddRange(endPoints);
        startPoints.RemoveDuplicates();
        return startPoints;
    }
}
