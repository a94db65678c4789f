using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Xunit;

namespace TimberFrame.Tests.Plugin
{
    /// <summary>Outside plates and horizontal boards on walls 7200 long: flat, monopitch and gable.</summary>
    public class OutsideSheathingTests
    {
        private const string Flat = "[[0,0,0],[7200,0,0],[7200,0,2600],[0,0,2600]]";
        private const string Monopitch = "[[0,0,0],[7200,0,0],[7200,0,3400],[0,0,2600]]";
        private const string Gable = "[[0,0,0],[7200,0,0],[7200,0,2600],[3600,0,3800],[0,0,2600]]";

        private const string Windows = "\"Openings\": [" +
                                       "{\"CenterPoint\": {\"X\": 1800, \"Y\": 0, \"Z\": 1500}, \"Width\": 900, \"Height\": 1200, \"TopLevel\": 2100}, " +
                                       "{\"CenterPoint\": {\"X\": 4800, \"Y\": 0, \"Z\": 1400}, \"Width\": 1800, \"Height\": 1400, \"TopLevel\": 2100}]";

        /// <summary>The windows' boxes (x, z) as they are set above.</summary>
        private static readonly (double x0, double z0, double x1, double z1)[] WindowBoxes = { (1350, 900, 2250, 2100), (3900, 700, 5700, 2100) };

        private const string Battens = "{\"ObjectPlateType\": 1, \"OutsideProfile\": {\"DistanceOption\": 1}}";
        private const string Boards = "{\"ObjectPlateType\": 3, \"OutsideBoard\": {\"DistanceOption\": 1}}";

        private static Wall Place(string outline, string general) =>
            new Wall($"{{\"basePoints\": [[0,0,0],[7200,0,0]], \"outline\": {outline}, \"settings\": {{\"General\": {{{general}}}}}}}");

        private static string Layers(params string[] layers) => $"\"Frame\": {{\"OutsidePlates\": [{string.Join(", ", layers)}]}}";

        private static List<Point> Contour(Part part) =>
            ((ContourPlate)part).Contour.ContourPoints.Cast<Point>().Select(p => new Point(Math.Round(p.X, 1), 0, Math.Round(p.Z, 1))).ToList();

        private static List<List<Point>> Plates(Wall wall, string material) =>
            wall.Objects.OfType<ContourPlate>().Where(p => p.Material.MaterialString == material).Select(p => Contour(p)).ToList();

        /// <summary>A board's box (x, z): its row line and the board above it.</summary>
        private static (double x0, double z0, double x1, double z1) Box(Beam board) =>
            (Math.Min(board.StartPoint.X, board.EndPoint.X), board.StartPoint.Z, Math.Max(board.StartPoint.X, board.EndPoint.X), board.StartPoint.Z + 191);

        private static bool Overlap((double x0, double z0, double x1, double z1) a, (double x0, double z0, double x1, double z1) b) =>
            a.x0 < b.x1 - 1 && b.x0 < a.x1 - 1 && a.z0 < b.z1 - 1 && b.z0 < a.z1 - 1;

        [Fact]
        public void BoardsInRowsAreCutRoundTheWindowsAndJointedOnBattensAndNoPlateCoversAWindow()
        {
            var wall = Place(Flat, $"{Windows}, {Layers("{}", Battens, Boards)}");

            var plates = Plates(wall, "RWH");
            Assert.NotEmpty(plates);
            Assert.DoesNotContain(plates, p => WindowBoxes.Any(w => Overlap((p.Min(q => q.X), p.Min(q => q.Z), p.Max(q => q.X), p.Max(q => q.Z)), w)));
            // The boards lie in rows at their distance.
            var boards = wall.Beams("PLANK");
            Assert.All(boards, b => Assert.Equal(b.StartPoint.Z, b.EndPoint.Z, 3));
            var levels = boards.Select(b => Math.Round(b.StartPoint.Z, 1)).Distinct().OrderBy(z => z).ToList();
            Assert.Equal(new[] { 600.0, 600, 600 }, levels.Zip(levels.Skip(1), (a, b) => b - a));
            // A board that reaches into a window is cut round it.
            var cuts = wall.Objects.OfType<BooleanPart>().ToList();
            Assert.All(boards.Where(b => WindowBoxes.Any(w => Overlap(Box(b), w))), b =>
                Assert.Contains(cuts, c => c.Father.Identifier.ID == b.Identifier.ID && WindowBoxes.Any(w =>
                    Contour(c.OperativePart).Min(q => q.X) <= w.x0 && Contour(c.OperativePart).Max(q => q.X) >= w.x1 && Overlap(Box(b), w))));
            // Joints fall on backing battens behind the board, where it is not cut round a window.
            var battens = wall.Beams("PANLAT");
            var joints = boards.SelectMany(a => boards.Where(b => Box(b).z0 == Box(a).z0 && Math.Abs(Box(b).x0 - Box(a).x1) < 0.5)
                .Select(b => (x: Box(b).x0, z0: Box(b).z0, z1: Box(b).z1))).ToList();
            Assert.NotEmpty(joints);
            Assert.All(joints, j => Assert.Contains(battens, t => Math.Abs(t.StartPoint.X - j.x) < 22.5 && Math.Abs(t.EndPoint.X - j.x) < 22.5 &&
                                                                   Math.Max(Math.Min(t.StartPoint.Z, t.EndPoint.Z), j.z0) < Math.Min(Math.Max(t.StartPoint.Z, t.EndPoint.Z), j.z1)));
        }

        [Fact]
        public void OutsidePlatesSplitWhereTheInsideOnesDo()
        {
            const string halfPlatesAndALine = "{\"StartWithHalfPlate\": true, \"ManualHorizontalSplitLines\": true, \"HorizontalSplitLines\": " +
                                              "[{\"NegativeEnd\": {\"X\": 0, \"Y\": 0, \"Z\": 1200}, \"PositiveEnd\": {\"X\": 7200, \"Y\": 0, \"Z\": 1200}}]}";
            var monopitch = Place(Monopitch, Windows);
            var byHand = Place(Flat, $"{Windows}, \"Frame\": {{\"OutsidePlates\": [{halfPlatesAndALine}], \"InsidePlates\": [{halfPlatesAndALine}]}}");

            foreach (var wall in new[] { monopitch, byHand })
            {
                string Key(List<Point> contour) => string.Join(" ", contour.OrderBy(q => q.X).ThenBy(q => q.Z).Select(q => $"{q.X},{q.Z}"));
                Assert.Equal(Plates(wall, "DURELIS_P5").Select(Key).OrderBy(k => k), Plates(wall, "RWH").Select(Key).OrderBy(k => k));
            }

            // At the plate height (3200) the monopitch's sheathing is split.
            Assert.Contains(Plates(monopitch, "RWH"), p => p.Max(q => q.Z) == 3200);
        }

        [Fact]
        public void SplitPlatesOfBothSidesLeaveOutADoorWithoutSill()
        {
            // With its sill removed the door's opening runs from below the bottom plate.
            var wall = Place(Monopitch, "\"Openings\": [" +
                                        "{\"CenterPoint\": {\"X\": 1800, \"Y\": 0, \"Z\": 1500}, \"Width\": 900, \"Height\": 1200, \"TopLevel\": 2100}, " +
                                        "{\"CenterPoint\": {\"X\": 4800, \"Y\": 0, \"Z\": 1100}, \"Width\": 1000, \"Height\": 2200, \"TopLevel\": 2200, \"WindowType\": 1, \"SillType\": 1}]");
            var (window, door) = (WindowBoxes[0], (x0: 4300.0, z0: 0.0, x1: 5300.0, z1: 2200.0));
            (double x0, double z0, double x1, double z1) Bounds(List<Point> p) => (p.Min(q => q.X), p.Min(q => q.Z), p.Max(q => q.X), p.Max(q => q.Z));

            foreach (var material in new[] { "RWH", "DURELIS_P5" })
            {
                var plates = Plates(wall, material);
                Assert.DoesNotContain(plates, p => Overlap(Bounds(p), door) || Overlap(Bounds(p), window));
                // Every piece lies on its layer's face.
                Assert.Single(wall.Objects.OfType<ContourPlate>().Where(p => p.Material.MaterialString == material)
                    .SelectMany(p => p.Contour.ContourPoints.Cast<Point>()).Select(q => Math.Round(q.Y, 1)).Distinct());
                // The window has its pieces below and above it.
                Assert.Contains(plates, p => Bounds(p).z1 <= window.z0 && Bounds(p).x0 < window.x1 && Bounds(p).x1 > window.x0);
                Assert.Contains(plates, p => Bounds(p).z0 >= window.z1 && Bounds(p).x0 < window.x1 && Bounds(p).x1 > window.x0);
            }
        }

        [Fact]
        public void TheGablesApexPlateIsThere()
        {
            // Split at the studs' end lines, the plate holding the apex has an edge of 2 there.
            var wall = Place(Gable, "");

            Assert.Contains(Plates(wall, "RWH"), p => p.Contains(new Point(3600, 0, 3800)));
        }

        [Fact]
        public void HorizontalBoardsStayWithinTheOutlineAndEndAtTheSlope()
        {
            const string boards = "{\"ObjectPlateType\": 3, \"OutsideBoard\": {\"DistanceOption\": 1, \"StartOffset\": 120, \"EndOffset\": 0}}";
            // The row at 2900 meets the slope at 2700 and its top at 4419, past the joint at 4000.
            const string jointed = "{\"ObjectPlateType\": 3, \"MaxProfileLength\": 3200, \"OutsideBoard\": {\"DistanceOption\": 1, \"StartOffset\": 500, \"EndOffset\": 0}}";
            var walls = new[] { (Place(Flat, Layers(boards)), (Func<double, double>)(x => 2600)), (Place(Monopitch, Layers(boards)), x => 2600 + x / 9),
                (Place(Monopitch, Layers(jointed)), x => 2600 + x / 9) };

            foreach (var (wall, height) in walls)
            {
                var planes = wall.Objects.OfType<PlaneBoolean>().ToList();
                foreach (var board in wall.Beams("PLANK"))
                {
                    var (x0, z0, x1, z1) = Box(board);
                    Assert.True(x0 > -0.5 && x1 < 7200.5);
                    // Where the board's top stands above the outline, it is fitted to the slope if its row
                    // line ends on it (a fitting moves the end there), else cut along it.
                    if (new[] { x0, x1 }.Any(x => z1 > height(x) + 0.5))
                    {
                        var along = planes.Where(f => f.Father.Identifier.ID == board.Identifier.ID &&
                                                      Math.Abs(f.Plane.Origin.Z - height(f.Plane.Origin.X)) < 1 &&
                                                      Math.Abs(f.Plane.AxisX.Z / f.Plane.AxisX.X - 1.0 / 9) < 0.001).ToList();
                        Assert.IsType(new[] { x0, x1 }.Any(x => Math.Abs(z0 - height(x)) < 1) ? typeof(Fitting) : typeof(CutPlane), Assert.Single(along));
                    }
                }
                // On the slope the row at 2520 (its row line below it) and, past its joint, the one at 2900 are cut.
                Assert.Equal(wall == walls[0].Item1 ? 0 : 1, planes.OfType<CutPlane>().Count());
            }
        }
    }
}
