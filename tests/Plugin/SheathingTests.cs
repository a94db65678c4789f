/*
 * Checks the outside and inside sheathing layers of a 2700-high wall, mostly 6000 long. The layers
 * are vertical or horizontal battens (PANLAT), board columns (PLANK), insulation strips
 * (ISOLATIE), and plates found by material. OutsideLayer writes one OutsidePlates layer into the
 * Frame settings and can append more General members such as the shared Window. Round and Contour
 * round contour points to 0.1, so coordinates can be compared with exact equality.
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
    public class SheathingTests
    {
        /// <summary>
        /// A 1210 by 1210 opening centred at X 3000, Z 1400, shared by the tests that need a
        /// window.
        /// </summary>
        private const string Window = "\"Openings\": [{\"CenterPoint\": {\"X\": 3000, \"Y\": 0, \"Z\": 1400}, \"Width\": 1210, \"Height\": 1210, \"TopLevel\": 2100}]";

        /// <summary>
        /// The general text is appended straight after the Frame member inside General, so a
        /// non-empty value must begin with a comma, as in "," + Window.
        /// </summary>
        private static Wall OutsideLayer(string layer, string general = "") =>
            new Wall(Wall.Rectangle(6000, 2700, $"{{\"General\": {{\"Frame\": {{\"OutsidePlates\": [{layer}]}}{general}}}}}"));

        private static Point Round(Point p) => new Point(Math.Round(p.X, 1), Math.Round(p.Y, 1), Math.Round(p.Z, 1));

        private static List<Point> Contour(ContourPlate plate) => plate.Contour.ContourPoints.Cast<Point>().Select(Round).ToList();

        [Fact]
        public void VerticalBattensStandAtTheStudsAndBesideTheWindow()
        {
            // ObjectPlateType 1 lays vertical battens.
            var wall = OutsideLayer("{\"ObjectPlateType\": 1}", "," + Window);

            var battens = wall.Beams("PANLAT");
            // Equal start and end X, to three decimals, is what makes a batten vertical.
            Assert.All(battens, b => Assert.Equal(Line(b)[0].X, Line(b)[1].X, 3));
            Assert.All(battens, b => Assert.True(Line(b).Max(p => p.Z) <= 2700));
            // A batten stands on the stud line at X 600.
            Assert.Contains(battens, b => Math.Abs(Line(b)[0].X - 600) < 1);
            // Beside the window and cut short above and below it.
            Assert.Contains(battens, b => Math.Abs(Line(b)[0].X - 2350.5) < 1);
            // Two battens share X 2967.5: one piece above the window and one below it, rather than
            // a single batten running through the opening.
            Assert.Equal(2, battens.Count(b => Math.Abs(Line(b)[0].X - 2967.5) < 1));
        }

        [Fact]
        public void VerticalBattensWithRestOrToATargetLeaveNoWiderGapOnAShortWall()
        {
            // Two spacing modes on a 3000-long wall: DistanceOption 2, and DistanceOption 3 with
            // StartOffset 600.
            foreach (var profile in new[] { "{\"DistanceOption\": 2}", "{\"DistanceOption\": 3, \"StartOffset\": 600}" })
            {
                // The JSON is built directly because OutsideLayer always makes a 6000-long wall.
                var wall = new Wall(Wall.Rectangle(3000, 2700, $"{{\"General\": {{\"Frame\": {{\"OutsidePlates\": [{{\"ObjectPlateType\": 1, \"OutsideProfile\": {profile}}}]}}}}}}"));

                var xs = wall.Beams("PANLAT").Select(b => Line(b)[0].X).OrderBy(x => x).ToList();
                // Zipping xs with xs.Skip(1) yields each gap between neighbouring battens. For
                // example, xs 0, 600, 1150 gives gaps 600 and 550, and each gap must be at most
                // 600.
                Assert.All(xs.Zip(xs.Skip(1), (a, b) => b - a), gap => Assert.True(gap <= 600));
            }
        }

        [Fact]
        public void HorizontalBattensAtTheirDistancesWithInsulationBetween()
        {
            // ObjectPlateType 2 lays horizontal battens at DistanceOption 1, with insulation
            // created between the rows.
            var wall = OutsideLayer("{\"ObjectPlateType\": 2, \"OutsideProfile\": {\"DistanceOption\": 1, \"Insulation\": {\"Create\": true}}}");

            var battens = wall.Beams("PANLAT");
            // Rows start at Z 200 and repeat every 600 up to 2600, five rows in all.
            Assert.Equal(new[] { 200.0, 800, 1400, 2000, 2600 }, battens.Select(b => Line(b)[0].Z).Distinct().OrderBy(z => z));
            // Longer than MaxProfileLength (5100): each row in two.
            Assert.Equal(10, battens.Count);
            // Each insulation strip is reduced to its lowest and highest Z and sorted from the
            // bottom up.
            var strips = wall.Objects.OfType<ContourPlate>().Where(p => p.Name == "ISOLATIE")
                .Select(p => (Contour(p).Min(q => q.Z), Contour(p).Max(q => q.Z))).OrderBy(s => s.Item1).ToList();
            // Every row takes a 45-high band around its Z (177.5 to 222.5 around 200), so six
            // strips fill the gaps from 0 to 2700.
            Assert.Equal(new[] { (0.0, 177.5), (222.5, 777.5), (822.5, 1377.5), (1422.5, 1977.5), (2022.5, 2577.5), (2622.5, 2700.0) }, strips);
        }

        [Fact]
        public void HorizontalBattensToATargetLeaveNoWiderGap()
        {
            // Horizontal battens spaced towards a target, with StartOffset 600.
            var wall = OutsideLayer("{\"ObjectPlateType\": 2, \"OutsideProfile\": {\"DistanceOption\": 3, \"StartOffset\": 600}}");

            // Distinct merges the pieces of a row that is split in two, so each Z counts once when
            // the gaps are measured.
            var zs = wall.Beams("PANLAT").Select(b => Line(b)[0].Z).Distinct().OrderBy(z => z).ToList();
            Assert.All(zs.Zip(zs.Skip(1), (a, b) => b - a), gap => Assert.True(gap <= 600));
        }

        [Fact]
        public void VerticalBoardsAreLaidInColumnsStoppedAtTheWindow()
        {
            // Horizontal boards: OutsideSheathingTests.
            var vertical = OutsideLayer("{\"ObjectPlateType\": 4, \"OutsideBoard\": {\"DistanceOption\": 1}}", "," + Window);

            // ObjectPlateType 4 lays boards in vertical columns.
            var columns = vertical.Beams("PLANK");
            Assert.All(columns, b => Assert.Equal(Line(b)[0].X, Line(b)[1].X, 3));
            // The column at X 2695.5 lies under the window and ends below Z 862 instead of running
            // to the top.
            Assert.Contains(columns, b => Math.Abs(Line(b)[0].X - 2695.5) < 1 && Line(b).Max(p => p.Z) < 862);
        }

        [Fact]
        public void OutsidePlatesCoverTheEdgeMembersInFrontAtTheBottomAndTop()
        {
            // Bottom and top edge members are both created with EdgeQLocation 0.
            var wall = General("{\"Frame\": {\"BottomEdgeQ\": {\"Create\": true, \"EdgeQLocation\": 0}, \"TopEdgeQ\": {\"Create\": true, \"EdgeQLocation\": 0}}}");

            var plates = wall.Objects.OfType<ContourPlate>().Where(p => p.Material.MaterialString == "RWH").Select(Contour).ToList();
            Assert.NotEmpty(plates);
            // Each RWH plate runs from Z -38 to Z 2738, 38 beyond the wall's bottom and top, so it
            // covers the edge members in front.
            Assert.All(plates, p => Assert.Equal((-38.0, 2738.0), (p.Min(q => q.Z), p.Max(q => q.Z))));
        }

        [Fact]
        public void InsideSheathingIsSplitAtStudLinesAndAroundTheWindow()
        {
            // The same wall and window are placed twice: once with default settings and once with
            // PlateSplitType 0.
            var byOpening = new Wall(Wall.Rectangle(6000, 2700, $"{{\"General\": {{{Window}}}}}"));
            var byFlag = new Wall(Wall.Rectangle(6000, 2700, $"{{\"General\": {{\"Frame\": {{\"PlateSplitType\": 0}}, {Window}}}}}"));

            // Inside sheathing is picked out by its DURELIS_P5 material.
            List<List<Point>> Inside(Wall wall) => wall.Objects.OfType<ContourPlate>().Where(p => p.Material.MaterialString == "DURELIS_P5").Select(Contour).ToList();
            var pieces = Inside(byOpening);
            // With the default split, the inside sheathing comes out as eight pieces, each with at
            // least four corners.
            Assert.Equal(8, pieces.Count);
            Assert.All(pieces, p => Assert.True(p.Count >= 4));
            // Left of the window: one full-height piece up to the window's side.
            Assert.Contains(pieces, p => p.Min(q => q.X) == 1201 && p.Max(q => q.X) == 2366 && p.Max(q => q.Z) == 2700);
            // Flag based: the pieces run round the window, which is cut out of them.
            var flags = Inside(byFlag);
            // With PlateSplitType 0 there are only four pieces. The eight-point outline is a plate
            // whose edge steps round the window.
            Assert.Equal(4, flags.Count);
            Assert.Contains(flags, p => p.Count == 8);
        }

        [Fact]
        public void AWindowDownToTheFloorHasAPlateAboveItAndTheOthersBesideIt()
        {
            // A 1000 by 2000 opening centred at Z 1000 reaches down to Z 0, with TopLevel 2029.
            var wall = new Wall(Wall.Rectangle(6000, 2700, "{\"General\": {\"Openings\": [{\"CenterPoint\": {\"X\": 3000, \"Y\": 0, \"Z\": 1000}, \"Width\": 1000, \"Height\": 2000, \"TopLevel\": 2029}]}}"));

            var pieces = wall.Objects.OfType<ContourPlate>().Where(p => p.Material.MaterialString == "DURELIS_P5").Select(Contour).ToList();
            // Seven inside pieces: the pieces beside the opening plus one plate above it.
            Assert.Equal(7, pieces.Count);
            // The plate above spans X 2472 to 3528, 1056 wide for a 1000-wide opening. It runs
            // from Z 2058 up to the wall's top at 2700.
            Assert.Contains(pieces, p => p.Min(q => q.X) == 2472 && p.Max(q => q.X) == 3528 && p.Min(q => q.Z) == 2058 && p.Max(q => q.Z) == 2700);
        }
    }
}
