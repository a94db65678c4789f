using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using Xunit;
using static TimberFrame.Tests.Plugin.Wall;

namespace TimberFrame.Tests.Plugin
{
    public class AnchorAndDetailTests
    {
        private static Point Start(ModelObject part) => ((Part)part).GetCenterLine(false).Cast<Point>().First();

        private static Point Middle(Part part)
        {
            var line = part.GetCenterLine(false).Cast<Point>().ToList();
            return new Point((line[0].X + line[1].X) / 2, (line[0].Y + line[1].Y) / 2, (line[0].Z + line[1].Z) / 2);
        }

        [Fact]
        public void AnchorsAreSpacedByNumberTargetOrExactDistances()
        {
            var wall = General("{\"AnchorLines\": [" +
                $"{{\"NegativeEnd\": {Vector(0, 0)}, \"PositiveEnd\": {Vector(6000, 0)}, \"StartOffset\": 300, \"EndOffset\": 300, \"Number\": 5}}, " +
                $"{{\"NegativeEnd\": {Vector(0, 2700)}, \"PositiveEnd\": {Vector(6000, 2700)}, \"AnchorSpacingType\": 2, \"TargetSpacing\": 1000, \"UdaComment\": \"top\"}}, " +
                $"{{\"NegativeEnd\": {Vector(500, 1000)}, \"PositiveEnd\": {Vector(2500, 1000)}, \"AnchorPlacing\": 4, \"AnchorSpacingType\": 1, \"ExactDistances\": [500, 700]}}, " +
                $"{{\"NegativeEnd\": {Vector(500, 1500)}, \"PositiveEnd\": {Vector(1501, 1500)}, \"AnchorPlacing\": 4, \"Number\": 4}}, " +
                $"{{\"NegativeEnd\": {Vector(500, 2000)}, \"PositiveEnd\": {Vector(1500, 2000)}, \"AnchorPlacing\": 4, \"AnchorSpacingType\": 2, \"TargetSpacing\": 0}}]}}");

            var anchors = wall.Objects.OfType<Brep>().Where(b => b.Name == "ANKER").ToList();
            List<double> Row(double z) => anchors.Select(Start).Where(p => Math.Abs(p.Z - z) < 1).Select(p => Math.Round(p.X)).OrderBy(x => x).ToList();
            // Bottom: snapped to the outline's corners, 300 in from each end, five anchors.
            Assert.Equal(new[] { 300.0, 1650, 3000, 4350, 5700 }, Row(0));
            Assert.Equal(new[] { 0.0, 1000, 2000, 3000, 4000, 5000, 6000 }, Row(2700));
            Assert.All(anchors.Where(a => Math.Abs(Start(a).Z - 2700) < 1), a => Assert.Equal("top", a.GetUserAttributeProperty<string>("comment")));
            // Free: where it was drawn, at the exact distances.
            Assert.Equal(new[] { 500.0, 1000, 1700 }, Row(1000));
            // By number where a rounded step would overshoot the end: all four, the last on the end.
            Assert.Equal(new[] { 500.0, 834, 1167, 1501 }, Row(1500));
            // A zero target spacing places the end anchor only, instead of looping without end.
            Assert.Equal(new[] { 1500.0 }, Row(2000));
        }

        [Fact]
        public void DetailsMarkTheirOpeningSidesAndFrameLinesWithTheirNumbers()
        {
            const string opening = "11111111-2222-3333-4444-555555555555";
            var wall = General("{\"Openings\": [{\"Guid\": \"" + opening + "\", \"CenterPoint\": {\"X\": 3000, \"Y\": 0, \"Z\": 1400}, \"Width\": 1210, \"Height\": 1210, \"TopLevel\": 2100}], " +
                "\"Details\": [{\"OpeningGuid\": \"" + opening + "\", \"DetailLocation\": 0, \"DetailNumber\": \"D1\", \"OffsetOnLine\": 100}, " +
                "{\"OpeningGuid\": \"" + opening + "\", \"DetailLocation\": 3, \"DetailNumber\": \"D2\"}, {\"DetailLocation\": 2, \"DetailNumber\": \"D3\"}], " +
                "\"DetailLines\": [{\"DetailLineLocation\": 0, \"Distances\": [1000, 2000], \"Details\": [{\"DetailNumber\": \"L1\"}, {\"DetailNumber\": \"L2\"}]}, " +
                "{\"DetailLineLocation\": 3, \"Distances\": [1000]}]}");

            var labels = wall.Beams("DETAILLABEL");
            Point Label(string number) => Middle(labels.Single(l => l.GetUserAttributeProperty<string>("DET_NUMBER") == number));
            // On the opening's bottom member, 100 from its middle, and on its left member.
            Assert.Equal(3100, Label("D1").X, 2.0);
            Assert.Equal(1350, Label("D2").Z, 2.0);
            Assert.Equal(2347, Label("D2").X, 2.0);
            // A detail tied to no opening is dropped.
            Assert.DoesNotContain(labels, l => l.GetUserAttributeProperty<string>("DET_NUMBER") == "D3");
            // The bottom line: 1000 and 3000 from its middle.
            Assert.Equal(4000, Label("L1").X, 2.0);
            Assert.Equal(6000, Label("L2").X, 2.0);
            // The start line: its middle, then 1000 up and down, unnumbered.
            var start = labels.Where(l => l.GetUserAttributeProperty<string>("DET_NUMBER") == "").Select(l => Middle(l).Z).OrderBy(z => z).ToList();
            Assert.Equal(3, start.Count);
            Assert.All(start.Zip(new[] { 350.0, 1350, 2350 }, (z, expected) => (z, expected)), p => Assert.Equal(p.expected, p.z, 2.0));
            Assert.Equal(7, labels.Count);
        }
    }
}
