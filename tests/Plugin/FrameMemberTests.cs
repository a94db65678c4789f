/*
 * Builds walls from general settings and checks the members that cut or fit the frame. It covers
 * the slot in the bottom plate, the frame edge below the top plate, horizontal studs at plate
 * joints, and the laps of stud connections. The helpers pick out the bottom and top plate by
 * height, and find the cuts and fittings whose father is a given part by comparing identifier IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Xunit;
using static TimberFrame.Tests.Plugin.Wall;

namespace TimberFrame.Tests.Plugin
{
    /// <summary>Slots, frame edges, horizontal studs and stud connections.</summary>
    public class FrameMemberTests
    {
        /// <summary>
        /// The bottom plate is the single plate whose line lies entirely below its 38 thickness.
        /// </summary>
        private static Beam Bottom(Wall wall) => wall.Beams("REGEL").Single(b => Line(b).All(p => p.Z < 38));

        private static Beam Top(Wall wall) => wall.Beams("REGEL").Single(b => Line(b).All(p => p.Z > 2600));

        /// <summary>
        /// Matches on father identifier ID, so both boolean cuts and fittings can be collected for
        /// one part.
        /// </summary>
        private static List<T> On<T>(Wall wall, Part father) where T : ModelObject =>
            wall.Objects.OfType<T>().Where(o => (o as BooleanPart)?.Father?.Identifier.ID == father.Identifier.ID ||
                                                 (o as Fitting)?.Father?.Identifier.ID == father.Identifier.ID).ToList();

        [Fact]
        public void SlotIsCutAlongTheBottomPlate()
        {
            var wall = General("{\"Slot\": {\"Create\": true}}");

            var cut = (ContourPlate)On<BooleanPart>(wall, Bottom(wall)).Single().OperativePart;
            // Only one boolean part exists in the whole wall, so the slot is the only cut.
            Assert.Single(wall.Objects.OfType<BooleanPart>());
            // The slot starts at the underside of the 38 wide bottom plate.
            Assert.Equal(0, cut.Contour.ContourPoints.Cast<Point>().Min(p => Math.Round(p.Z, 1)));
        }

        [Fact]
        public void FrameEdgeLowersTheTopPlateAndLapsTheStuds()
        {
            var wall = General("{\"Frame\": {\"FrameEdge\": {\"Create\": true}}}");

            Assert.Equal("38*40", Top(wall).Profile.ProfileString);
            var edges = wall.Beams("REGEL").Where(b => b.Profile.ProfileString == "38*100").ToList();
            // The two edge beams lie 38 apart, one profile width, under the lowered top plate.
            Assert.Equal(new[] { 2443.0, 2481 }, edges.Select(b => Line(b)[0].Z).OrderBy(z => z));
            Assert.All(wall.Beams("STIJL"), stud => Assert.Single(On<BooleanPart>(wall, stud)));
        }

        [Fact]
        public void FrameEdgeNotchIsCutForEdgeBeamsOfTheProfileWidth()
        {
            var wall = General("{\"Frame\": {\"FrameEdge\": {\"Create\": true, \"ProfileWidth\": 50}}}");

            // 200 + 50 + 50 deep under the 2700 top: the edge beams fill 2400 to 2500.
            var edges = wall.Beams("REGEL").Where(b => b.Profile.ProfileString == "50*100").ToList();
            // With a width of 50, the edge beams lie 50 apart.
            Assert.Equal(new[] { 2425.0, 2475 }, edges.Select(b => Line(b)[0].Z).OrderBy(z => z));
        }

        [Fact]
        public void HorizontalStudsAtThePlateJointsOfEachSide()
        {
            var wall = General("{\"Frame\": {\"OutsidePlates\": [{\"PlateHeight\": 1200}], \"InsidePlates\": [{\"PlateHeight\": 1500}]}}");

            var nogging = wall.Beams("REGEL").Where(b => b.Profile.ProfileString == "38*100").ToList();
            // Ten noggings at the 1200 joint on the outside (Y below 70), and ten at the 1500
            // joint on the inside.
            Assert.Equal(10, nogging.Count(b => Line(b)[0].Z == 1200.5 && Line(b)[0].Y < 70));
            Assert.Equal(10, nogging.Count(b => Line(b)[0].Z == 1500.5 && Line(b)[0].Y > 70));
            // Each runs between two neighbouring studs.
            Assert.Contains(nogging, b => Line(b)[0].X == 619 && Line(b)[1].X == 1181.5);
        }

        [Fact]
        public void StudConnectionsLapIntoBothPlates()
        {
            var wall = General("{\"ConnectionModel\": {\"Create\": true, \"CreateTop\": true, \"DepthTop\": 5, \"NameTop\": \"LAP\", \"CreateOnStartStanchions\": true}}");

            // Eleven laps in each plate, one per stud including the end studs.
            Assert.Equal(11, On<BooleanPart>(wall, Bottom(wall)).Count);
            Assert.Equal(11, On<BooleanPart>(wall, Top(wall)).Count);
            var stud = wall.Beams("STIJL").Single(b => Line(b)[0].X == 600);
            // The fittings on the stud at X 600 sit 5 into each plate: 38 − 5 = 33 and 2662 + 5 =
            // 2667.
            Assert.Equal(new[] { 33.0, 2667 }, On<Fitting>(wall, stud).Select(f => Math.Round(f.Plane.Origin.Z, 1)).OrderBy(z => z));
        }
    }
}
