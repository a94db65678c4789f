/*
 * Builds walls with an electra group or a free tube and checks the heights and positions of the
 * boxes and tubes, and which studs the tubes cut. Heights reads a part's centre-line heights.
 */
using System;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Xunit;
using static TimberFrame.Tests.Plugin.Wall;

namespace TimberFrame.Tests.Plugin
{
    public class ElectraTests
    {
        /// <summary>
        /// Rounding to 0.1 lets the heights match the literal values exactly.
        /// </summary>
        private static double[] Heights(Part part) => part.GetCenterLine(false).Cast<Point>().Select(p => Math.Round(p.Z, 1)).ToArray();

        [Fact]
        public void BoxGetsTubesUpAndDownToBoxesAtThePanelEdges()
        {
            // The top box is higher than the bottom one, so each tube must stop below its own box.
            var wall = General("{\"ElectraGroups\": [{\"Location\": {\"X\": 1500, \"Y\": 0, \"Z\": 0}, \"SingleGroups\": [{\"Height\": 1000, " +
                "\"CenterBox\": {\"TopPointType\": 1, \"BottomPointType\": 1, \"BottomTube\": 3, \"TopBoxQ\": {\"Height\": 80}}}]}]}");

            var boxes = wall.Beams("E-doos").Select(b => Heights(b)[0]).OrderBy(z => z).ToList();
            // The bottom box, the centre box at its 1000 height, and the top box.
            Assert.Equal(new[] { 30.0, 1000, 2660 }, boxes);
            var tubes = wall.Objects.OfType<PolyBeam>().Where(p => p.Name == "E-buis").Select(Heights).ToList();
            Assert.Equal(2, tubes.Count);
            // Up from the box's top (1030) to below the 80 high top box; down to above the 60 high bottom box.
            Assert.Contains(tubes, t => t.First() == 1030 && t.Last() == 2620);
            // The down tube starts at 970 and stops at 60.
            Assert.Contains(tubes, t => t.First() == 970 && t.Last() == 60);
        }

        [Fact]
        public void RandomTubeAndItsCopyCutTheStudsTheyCross()
        {
            // One vertical distance of 2000 places the copy's first point at X 2500.
            var wall = General("{\"ElectraRandomTubes\": [{\"Points\": [{\"X\": 500, \"Y\": 70, \"Z\": 300}, {\"X\": 500, \"Y\": 70, \"Z\": 1000}, {\"X\": 1500, \"Y\": 70, \"Z\": 1000}], " +
                "\"ObjectType\": 2, \"CutProfile\": \"D25\", \"VerticalCopyDirection\": 1, \"VerticalDistances\": [2000]}]}");

            Assert.Equal(new[] { 500.0, 2500 }, wall.Objects.OfType<PolyBeam>().Where(p => p.Name == "E-buis")
                .Select(p => p.GetCenterLine(false).Cast<Point>().First().X).OrderBy(x => x));
            // Each cut is identified by the rounded first centre-line X of the stud it cuts.
            var cut = wall.Objects.OfType<BooleanPart>().Select(c => Math.Round(((Part)c.Father).GetCenterLine(false).Cast<Point>().First().X, 1)).OrderBy(x => x);
            Assert.Equal(new[] { 600.0, 1200.5, 3002 }, cut);
        }
    }
}
