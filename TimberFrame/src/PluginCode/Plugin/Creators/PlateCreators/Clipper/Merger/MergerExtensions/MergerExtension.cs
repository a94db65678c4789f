/*
 * Extension helpers that chain segments end to end and turn a finished chain into its points.
 */
using System.Collections.Generic;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Merger.MergerExtensions
{
    public static class MergerExtension
    {
        public static Segment3? GetClosestMergerSegment(this Segment3 segment, List<Segment3> options)
        {
            foreach (var option in options)
            {
                var distance = segment.PositiveEnd.DistanceTo(option.NegativeEnd);
                var distance2 = segment.PositiveEnd.DistanceTo(option.PositiveEnd);
                // The first option with either end within 0.01 of this segment's positive end
                // wins. It is returned turned to start at that shared end, so the chain keeps one
                // direction. Null means no option touches.
                if (distance < 0.01 || distance2 < 0.01)
                {
                    if (distance < 0.01)
                    {
                        return new Segment3(option.NegativeEnd, option.PositiveEnd);
                    }
                    return new Segment3(option.PositiveEnd, option.NegativeEnd);
                }
            }
            return null;
        }
        
        public static List<Vector3> GetPointsFromMergedSegments(this List<Segment3> arrangedSegments)
        {
            var points = new List<Vector3>();
            foreach (var segment in arrangedSegments)
            {
                points.Add(segment.NegativeEnd);
                points.Add(segment.PositiveEnd);
            }

            // In a chain each joint appears twice, once as one segment's end and once as the next
            // one's start.
            points.RemoveDuplicates();
            
            return points;
        }
    }
}
