/*
 * Checks how the plug-in asks for its input and how it lays out the plates, studs and joining
 * pieces of a wall. The first test queues two picks on the picker and checks `DefineInput` returns
 * them in order. The others build walls from an outline and settings JSON. They then check member
 * positions read through `Beams`, `StudPositions` and the fittings, including the splitting of
 * members longer than `MaxLength`.
 */
using System;
using System.Collections;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model.UI;
using Xunit;
using static TimberFrame.Tests.Plugin.Wall;

namespace TimberFrame.Tests.Plugin
{
    public class FrameTests
    {
        [Fact]
        public void ThePlugInAsksForTheTwoBasePointsThenTheOutline()
        {
            // Both lists are queued before `DefineInput` runs, and are consumed in this order.
            var basePoints = new ArrayList { new Point(0, 0, 0), new Point(6000, 0, 0) };
            var outline = new ArrayList { new Point(0, 0, 0), new Point(6000, 0, 0), new Point(6000, 0, 2700), new Point(0, 0, 2700) };
            Picker.Picks.Enqueue(basePoints);
            Picker.Picks.Enqueue(outline);

            var input = new TimberFrame.PluginCode.Plugin.TimberFramePlugin().DefineInput();

            Assert.Equal(new object[] { basePoints, outline }, input.Select(i => i.GetInput()));
        }

        [Fact]
        public void RectangularWallGetsPlatesEndStudsAndStudsAtTheDistance()
        {
            var wall = new Wall(Wall.Rectangle(6000, 2700));

            var plates = wall.Beams("REGEL");
            Assert.Equal(2, plates.Count);
            // Each plate spans the full 6000 length of the wall.
            Assert.All(plates, p => Assert.Equal(6000, Math.Abs(p.EndPoint.X - p.StartPoint.X), 3));
            Assert.Contains(plates, p => p.StartPoint.Z < 38);
            Assert.Contains(plates, p => p.StartPoint.Z > 2662);
            var studs = wall.StudPositions(2700);
            // The wall starts with two end studs 38 apart, centred at 19 and 57.
            Assert.Equal(new[] { 19.0, 57.0 }, studs.Take(2));
            Assert.Equal(new[] { 5943.0, 5981.0 }, studs.Skip(studs.Count - 2));
            var middle = studs.Skip(2).Take(studs.Count - 4).ToList();
            Assert.Equal(9, middle.Count);
            // The nine middle studs stand between 599 and 602 apart.
            Assert.All(middle.Zip(middle.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 599, 602));
        }

        [Fact]
        public void SlopedOutlineGetsSkewedTopMembers()
        {
            var wall = new Wall("{\"basePoints\": [[0,0,0],[6000,0,0]], \"outline\": [[0,0,0],[6000,0,0],[6000,0,3500],[0,0,2700]]}");

            var top = Assert.Single(wall.Beams("REGEL"), b => Math.Abs(b.EndPoint.Z - b.StartPoint.Z) > 100);
            // The top plate rises 800, from 2700 at one end to 3500 at the other.
            Assert.Equal(800, Math.Abs(top.EndPoint.Z - top.StartPoint.Z), 0);
            Assert.True(wall.Objects.OfType<Tekla.Structures.Model.Fitting>().Any());
        }

        [Fact]
        public void SlopedCornersOfSplitMembersAreFittedOnThePieceThatReachesThem()
        {
            var wall = new Wall("{\"basePoints\": [[0,0,0],[17600,0,0]], \"outline\": [[0,0,0],[17000,0,0],[17600,0,1000],[17600,0,2000],[17000,0,2700],[8000,0,2700]], " +
                "\"settings\": {\"General\": {\"Frame\": {\"MaxLength\": 7700}}}}");

            // The bottom, the top and the start slope are each split at MaxLength.
            foreach (var (x, z) in new[] { (17000.0, 0.0), (17000, 2700), (0, 38) })
            {
                // Exactly one fitting lies at each corner's point, within 0.1.
                var fitting = Assert.Single(wall.Objects.OfType<Tekla.Structures.Model.Fitting>(), f => Math.Abs(f.Plane.Origin.X - x) < 0.1 && Math.Abs(f.Plane.Origin.Z - z) < 0.1);
                var piece = Line(wall.Beams("REGEL").Single(b => b.Identifier.ID == fitting.Father.Identifier.ID));
                // The fitted piece reaches the corner (within 10), so the fitting is not on a
                // piece that stops short of it.
                Assert.InRange(x, piece.Min(p => p.X) - 10, piece.Max(p => p.X) + 10);
            }
        }

        [Fact]
        public void PlatesLongerThanMaxLengthAreSplitThere()
        {
            var wall = new Wall(Wall.Rectangle(9000, 2700, "{\"General\": {\"Frame\": {\"MaxLength\": 7700}}}"));

            var bottom = wall.Beams("REGEL").Where(b => b.StartPoint.Z < 38 && b.EndPoint.Z < 38).OrderBy(b => Math.Min(b.StartPoint.X, b.EndPoint.X)).ToList();
            Assert.Equal(2, bottom.Count);
            // The first bottom piece ends at the 7700 length mark, and the second one carries on
            // to the wall's end at 9000.
            Assert.Equal(7700, Math.Max(bottom[0].StartPoint.X, bottom[0].EndPoint.X), 3);
            Assert.Equal(9000, Math.Max(bottom[1].StartPoint.X, bottom[1].EndPoint.X), 3);
            // Joining pieces across the length mark, above the bottom plate and below the top plate.
            var pieces = wall.Beams("REGEL").Where(b => Line(b).Min(p => p.X) < 7700 && Line(b).Max(p => p.X) > 7700).ToList();
            Assert.Equal(2, pieces.Count);
            // The joining pieces lie at 57 and 2643: 19 above the bottom plate's 38 top and 19
            // below the top plate's 2662 underside.
            Assert.Contains(pieces, b => Line(b)[0].Z == 57);
            Assert.Contains(pieces, b => Line(b)[0].Z == 2643);
        }

        [Fact]
        public void WithAStudOnOneSideOfTheLengthMarkOnlyBothPlatesGetAShortJoiningPiece()
        {
            var wall = new Wall(Wall.Rectangle(8500, 2700,
                "{\"General\": {\"Frame\": {\"MaxLength\": 7700, \"StanchionDivideOption\": 2, \"MiddleStanchionDistances\": [8000]}}}"));

            var pieces = wall.Beams("REGEL").Where(b => Line(b).Min(p => p.X) < 7700 && Line(b).Max(p => p.X) > 7700).ToList();
            // Even with a stud at 8000 beyond the 7700 mark, both plates still get their joining
            // piece.
            Assert.Equal(new[] { 57.0, 2643 }, pieces.Select(b => Line(b)[0].Z).OrderBy(z => z));
            // Each joining piece is 250 long.
            Assert.All(pieces, b => Assert.Equal(250, Math.Abs(Line(b)[1].X - Line(b)[0].X), 1));
        }

        [Fact]
        public void StudsFollowThePlateJoints()
        {
            var wall = new Wall(Wall.Rectangle(6000, 2700, "{\"General\": {\"Frame\": {\"StanchionDivideOption\": 1, " +
                "\"OutsidePlates\": [{\"PlateWidth\": 1000}], \"InsidePlates\": [{\"PlateWidth\": 1000}]}}}"));

            var studs = wall.StudPositions(2700);
            // The joints lie 1001 apart, a 1000 plate width plus 1. The first is at 1000.5.
            foreach (var joint in new[] { 1000.5, 2001.5, 3002.5, 4003.5, 5004.5 })
            {
                Assert.Contains(studs, x => Math.Abs(x - joint) < 1);
            }
        }

        [Fact]
        public void ManualDistancesPlaceStudsAtTheirRunningSum()
        {
            var wall = new Wall(Wall.Rectangle(6000, 2700,
                "{\"General\": {\"Frame\": {\"StanchionDivideOption\": 2, \"MiddleStanchionDistances\": [1000, 1500, 2000]}}}"));

            // The middle distances 1000, 1500 and 2000 add up to studs at 1000, 2500 and 4500
            // between the end studs.
            Assert.Equal(new[] { 19.0, 57.0, 1000, 2500, 4500, 5943, 5981 }, wall.StudPositions(2700));

            var ends = new Wall(Wall.Rectangle(6000, 2700,
                "{\"General\": {\"Frame\": {\"StanchionDivideOption\": 2, \"EndStanchionDistances\": [1000, 1500]}}}"));
            // End distances 1000 and 1500 give studs at 1000 and 2500 only.
            Assert.Equal(new[] { 19.0, 57.0, 1000, 2500, 5943, 5981 }, ends.StudPositions(2700));
        }
    }
}
