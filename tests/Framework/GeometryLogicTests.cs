/*
 * Checks point and segment helpers on a 6000 by 2700 wall outline in the XZ plane, and the
 * splitter that cuts a segment into pieces of target lengths.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.Splitters;
using Xunit;

namespace TimberFrame.Tests.Framework
{
    public class GeometryLogicTests
    {
        private static readonly List<Vector3> Wall = new List<Vector3>
        {
            new Vector3(0, 0, 0), new Vector3(6000, 0, 0), new Vector3(6000, 0, 2700), new Vector3(0, 0, 2700)
        };

        [Fact]
        public void OrderedSegmentStartsAtTheEndNearestTheReference()
        {
            var segment = new Segment3(new Vector3(0, 0, 0), new Vector3(100, 0, 0));

            // The reference (90, 0, 0) is nearer to (100, 0, 0), so that end becomes NegativeEnd.
            var ordered = segment.GetOrderedSegment(new Vector3(90, 0, 0));

            Assert.Equal(new Vector3(100, 0, 0), ordered.NegativeEnd);
            Assert.Equal(new Vector3(0, 0, 0), ordered.PositiveEnd);
        }

        [Fact]
        public void PointListsTranslateAndReorderFromTheNearestCorner()
        {
            var moved = Wall.Translate(new Vector3(0, 50, 0));
            // (5900, 0, 2600) is nearest to corner Wall[2], so the list starts there and keeps its
            // cyclic order.
            var reordered = Wall.GetReorderedPoints(new Vector3(5900, 0, 2600));

            Assert.All(moved, p => Assert.Equal(50, p.Y));
            Assert.Equal(new[] { Wall[2], Wall[3], Wall[0], Wall[1] }, reordered);
        }

        [Fact]
        public void SplitByTargetLengthsEndsTheRestAtTheSegmentEnd()
        {
            var segment = new Segment3(new Vector3(0, 0, 0), new Vector3(1000, 0, 0));

            // With 10 between pieces and targets of 300 and 400, the pieces start at 0, at 300 +
            // 10 = 310 and at 310 + 400 + 10 = 720. The rest runs on to 1000.
            var pieces = new SplitByTargetLength(null, segment, 10, new List<double> { 300, 400 }).GetSegments().ToList();

            Assert.Equal(new[] { 0.0, 310, 720 }, pieces.Select(p => p.NegativeEnd.X));
            Assert.Equal(1000, pieces.Last().PositiveEnd.X, 3);
        }
    }
}
