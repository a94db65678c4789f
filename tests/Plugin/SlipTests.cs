/*
 * Checks how the frame is split and trimmed. A bottom edge longer than MaxLength is split, and
 * each piece gets a slot. A stud beside an opening is hidden by number. Studs are recessed into a
 * window's header and sill.
 */
using System;
using System.Linq;
using Tekla.Structures.Model;
using Xunit;
using static TimberFrame.Tests.Plugin.Wall;

namespace TimberFrame.Tests.Plugin
{
    /// <summary>Split bottom edges, and hidden and recessed studs beside openings.</summary>
    public class SlipTests
    {
        [Fact]
        public void BothPiecesOfASplitBottomEdgeLieInTheFrameAndGetTheirSlot()
        {
            // The 9000 wall is longer than MaxLength 7700, which forces the bottom edge member to
            // be split.
            var wall = new Wall(Rectangle(9000, 2700, "{\"General\": {\"Slot\": {\"Create\": true}, " +
                "\"Frame\": {\"MaxLength\": 7700, \"BottomEdgeQ\": {\"Create\": true}}}}"));

            // The bottom edge pieces are the REGEL beams with profile 38*110.
            var pieces = wall.Beams("REGEL").Where(b => b.Profile.ProfileString == "38*110").ToList();
            // The two lengths add up to the wall: 7700 + 1300 = 9000.
            Assert.Equal(new[] { 1300.0, 7700 }, pieces.Select(p => Math.Abs(Line(p)[1].X - Line(p)[0].X)).OrderBy(l => l));
            // Both pieces lie at the same Y, 85, so neither is moved out of the frame by the
            // split.
            Assert.All(pieces, p => Assert.Equal(85, Line(p)[0].Y));
            // Each piece carries exactly one BooleanPart, its slot.
            Assert.All(pieces, p => Assert.Single(wall.Objects.OfType<BooleanPart>(), c => c.Father.Identifier.ID == p.Identifier.ID));
        }

        [Fact]
        public void HidingStudOneBesideAnOpeningHidesTheFirstStud()
        {
            // Stud number 1 beside the opening at X 4500 is hidden, using flag-based plate
            // splitting.
            var wall = General("{\"Frame\": {\"PlateSplitType\": 0, \"HideStanchionsByNumber\": [1]}, " +
                $"\"Openings\": [{{\"CenterPoint\": {Vector(4500, 1400)}, \"Width\": 1210, \"Height\": 1210, \"TopLevel\": 2100}}]}}");

            // StudPositions keeps only studs of length 2700 - 76 = 2624, within 1, giving their X.
            var studs = wall.StudPositions(2700);
            // The stud at 600 is gone, while the studs further on at 1200.5 and 1801 stay.
            Assert.DoesNotContain(600.0, studs);
            Assert.Contains(1200.5, studs);
            Assert.Contains(1801.0, studs);
        }

        [Fact]
        public void StudsAtTheEndsOfAWindowsHeaderAndSillAreRecessedIntoThem()
        {
            var wall = General("{\"ConnectionModel\": {\"Create\": true, \"CreateTop\": true}, " +
                $"\"Openings\": [{{\"CenterPoint\": {Vector(3000, 1400)}, \"Width\": 1210, \"Height\": 1210, \"TopLevel\": 2100}}]}}");

            var recesses = wall.Objects.OfType<BooleanPart>().ToList();
            // The header is the REGEL beam starting at Z 2186, and the sill is the RAVEELING beam
            // at Z 804.
            var header = wall.Beams("REGEL").Single(b => Line(b)[0].Z == 2186);
            var sill = wall.Beams("RAVEELING").Single(b => Line(b)[0].Z == 804);
            // The stud in the middle and the two at the member's ends.
            Assert.All(new[] { header, sill }, m => Assert.Equal(3, recesses.Count(c => c.Father.Identifier.ID == m.Identifier.ID)));
        }
    }
}
