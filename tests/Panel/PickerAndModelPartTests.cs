/*
 * Checks the panel's interactive actions on a wall that starts at (2000, 3000, 0) rather than the
 * origin. Each test opens a panel section, starts one of its actions, and feeds points or model
 * objects through `panel.Wall.Connection.Picker` or a handle and manipulator. Multi-pick actions
 * are closed with `End()`. The test then checks two things: what was written to
 * `panel.Wall.Stored.General`, and the parts the wall regenerates from it. Stored coordinates are
 * local to the wall, so a world pick at X 4500 is stored as 2500.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Profiles.Enums;
using TimberFrame.Tests.DirectModification;
using Xunit;
using Point = Tekla.Structures.Geometry3d.Point;
using Wall = TimberFrame.Tests.Plugin.Wall;

namespace TimberFrame.Tests.Panel
{
    /// <summary>
    /// On a wall placed away from the origin: parts taken from the model, the pickers that the plate,
    /// random part and electra sections start, and a typed segment of the outline.
    /// </summary>
    public class PickerAndModelPartTests
    {
        /// <summary>A 6000 × 2700 wall from (2000, 3000, 0) along X, with the panel open on it.</summary>
        private static OpenPanel Panel(string settings = "{}") => new OpenPanel(wall:
            $"{{\"basePoints\": [[2000,3000,0],[8000,3000,0]], \"outline\": [[2000,3000,0],[8000,3000,0],[8000,3000,2700],[2000,3000,2700]], \"settings\": {settings}}}");

        /// <summary>
        /// Reads a contour plate's or polybeam's points and rounds each coordinate to 0.1, so a
        /// regenerated part can be matched point for point with the one it was copied from; any
        /// other part type fails the cast.
        /// </summary>
        private static List<Vector3> Contour(Part part) => (part is ContourPlate plate ? plate.Contour : ((PolyBeam)part).Contour).ContourPoints
            .Cast<Point>().Select(p => new Vector3(Math.Round(p.X, 1), Math.Round(p.Y, 1), Math.Round(p.Z, 1))).ToList();

        [Fact]
        public void ABeamTakenFromTheModelIsMadeAgainWhereItWasAndRemovingItTakesItAway()
        {
            var panel = Panel();
            var random = panel.Random();
            var studs = panel.Wall.Beams("STIJL");
            var stud = studs[6];
            var line = Wall.Line(stud);

            random.AddPartFromModel();
            // The part under the cursor is highlighted (its six faces), then picked.
            Assert.Equal(6, panel.Wall.HoverAndPick(new Vector3(3200, 3070, 1000), stud));

            // `Single` also proves that one hover and pick stores exactly one random part.
            var stored = panel.Wall.Stored.General.RandomParts.Single();
            // The stored part keeps the picked stud's vertical extent and profile string, so it is
            // regenerated on the same line.
            Assert.Equal((stud.StartPoint.Z, stud.EndPoint.Z, stud.Profile.ProfileString), (stored.NegativeEnd.Z, stored.PositiveEnd.Z, stored.Profile));
            // The copy is made under the stored name alongside the wall's own studs, so that name
            // now covers one beam more than the stud list.
            Assert.Equal(studs.Count + 1, panel.Wall.Beams(stored.Name).Count);
            // The original stud and its copy share the same centre line.
            Assert.Equal(2, panel.Wall.Beams(stored.Name).Count(b => Wall.Line(b).SequenceEqual(line)));

            random.RemoveRandomPart();
            Assert.Empty(panel.Wall.Stored.General.RandomParts);
        }

        [Fact]
        public void ATubeTakenFromTheModelIsMadeAgainWhereItWas()
        {
            var panel = Panel();
            var electra = panel.Electra();
            // A tube the user drew in the model.
            var tube = new PolyBeam { Name = "E-buis", Profile = new Profile { ProfileString = "D19" }, Material = new Material { MaterialString = "PVS" } };
            tube.AddContourPoint(new ContourPoint(new Point(3000, 3000, 1000), null));
            tube.AddContourPoint(new ContourPoint(new Point(7000, 3000, 1000), null));
            tube.Insert();
            // The contour is read before the picker starts, so the comparison below is against the
            // tube as the user drew it.
            var contour = Contour(tube);

            electra.AddRandomTubeFromModel();
            // The pick point is the middle of the drawn tube, in world coordinates.
            panel.Wall.Connection.Picker.Pick(new Vector3(5000, 3000, 1000), tube);

            Assert.Single(panel.Wall.Stored.General.ElectraRandomTubes);
            // Only one polybeam is among the wall's own objects: the remade tube, on the drawn
            // contour.
            Assert.Equal(contour, Contour(panel.Wall.Objects().OfType<PolyBeam>().Single()));
        }

        [Fact]
        public void ASplitLinePickedOnAPlateSplitsItThere()
        {
            var panel = Panel();
            var plates = panel.Plates();

            plates.AddOutsideSplitLine();
            // The pick lies 6 off the wall's base line at Y 3000. Its X 4500 becomes the stored
            // split line's local X 2500 (4500 − 2000).
            panel.Wall.Connection.Picker.Pick(new Vector3(4500, 2994, 1000));

            var line = panel.Wall.Stored.General.Frame.OutsidePlates[0].SplitLines.Last();
            Assert.Equal((2500.0, 2500.0), (line.NegativeEnd.X, line.PositiveEnd.X));
            var sheets = panel.Wall.Objects().OfType<ContourPlate>().Where(p => p.Material.MaterialString == "RWH").Select(Contour).ToList();
            // One sheet now ends at the pick (within 1), and another starts there.
            Assert.Contains(sheets, c => c.Min(p => p.X) < 4500 && Math.Abs(c.Max(p => p.X) - 4500) < 1);
            Assert.Contains(sheets, c => Math.Abs(c.Min(p => p.X) - 4500) < 1 && c.Max(p => p.X) > 4500);
        }

        [Fact]
        public void APointPickedForAStudGivesAStudAcrossTheWallThere()
        {
            var panel = Panel();
            var random = panel.Random();

            random.AddStanchion();
            panel.Wall.Connection.Picker.Pick(new Vector3(4500, 3000, 1000));

            var stored = panel.Wall.Stored.General.RandomParts.Single();
            // The stored stanchion is vertical at local X 2500, the world pick of 4500 less the
            // wall's start of 2000.
            Assert.Equal((PartType.Stanchion, 2500.0, 2500.0), (stored.PartType, stored.NegativeEnd.X, stored.PositiveEnd.X));
            // A beam counts as a stud here only if it stands at the pick and spans more than 2000
            // in height.
            Assert.Single(panel.Wall.Beams("STIJL"), b => Math.Abs(b.StartPoint.X - 4500) < 1 && Math.Abs(b.EndPoint.Z - b.StartPoint.Z) > 2000);
            // Centred on the pick, as the frame's studs are on their lines.
            Assert.Single(panel.Wall.Beams("STIJL"), b => Wall.Line(b)[0].X == 4500 && Wall.Line(b)[0].Y == Wall.Line(panel.Wall.Beams("STIJL")[6])[0].Y);
        }

        [Fact]
        public void PartsPickedTogetherAreMadeAgainWhereTheyWere()
        {
            var panel = Panel();
            var random = panel.Random();
            var stud = panel.Wall.Beams("STIJL")[6];
            var sheet = panel.Wall.Objects().OfType<ContourPlate>().First();
            var (line, contour) = (Wall.Line(stud), Contour(sheet));

            random.AddPartsFromModel();
            panel.Wall.Connection.Picker.Pick(new Vector3(3200, 3070, 1000), stud);
            panel.Wall.Connection.Picker.Pick(new Vector3(2500, 2994, 1000), sheet);
            // The stud is picked a second time on purpose, to show a repeated pick does not store
            // a second copy.
            panel.Wall.Connection.Picker.Pick(new Vector3(3200, 3070, 1000), stud);
            panel.Wall.Connection.Picker.End();

            // Each part once, however often it was picked; the pick ends.
            Assert.Null(panel.Wall.Connection.Picker.Current);
            var stored = panel.Wall.Stored.General;
            // One stored beam and one stored contour: the stud and the sheet.
            Assert.Equal((1, 1), (stored.RandomParts.Count, stored.RandomContours.Count));
            Assert.Equal(2, panel.Wall.Beams(stud.Name).Count(b => Wall.Line(b).SequenceEqual(line)));
            // The sheet's contour now occurs twice, once for the original and once for the stored
            // copy.
            Assert.Equal(2, panel.Wall.Objects().OfType<ContourPlate>().Count(p => Contour(p).SequenceEqual(contour)));
        }

        [Fact]
        public void AFreeTubeDrawnPointByPointIsStoredAndMadeThroughThePoints()
        {
            var panel = Panel();
            var electra = panel.Electra();
            var points = new[] { new Vector3(2500, 3070, 300), new Vector3(2500, 3070, 1000), new Vector3(3500, 3070, 1000) };

            electra.AddRandomTube();
            foreach (var point in points)
            {
                panel.Wall.Connection.Picker.Pick(point);
            }

            panel.Wall.Connection.Picker.End();

            var tube = panel.Wall.Stored.General.ElectraRandomTubes.Single();
            // Stored points are local to the wall: (2500, 3070, 300) is stored as (500, 70, 300).
            Assert.Equal(points.Select(p => p - new Vector3(2000, 3000, 0)), tube.Points);
            // The regenerated tube runs through the world points exactly as they were picked.
            Assert.Equal(points, Contour(panel.Wall.Objects().OfType<PolyBeam>().Single()));
        }

        [Fact]
        public void AFreeTubeOfThreePicksOnTwoPlacesIsNotMade()
        {
            var panel = Panel();
            panel.Electra().AddRandomTube();
            // The first two picks fall on the same point, so only two distinct places are given.
            foreach (var point in new[] { new Vector3(2500, 3070, 300), new Vector3(2500, 3070, 300), new Vector3(2500, 3070, 1000) })
            {
                panel.Wall.Connection.Picker.Pick(point);
            }

            panel.Wall.Connection.Picker.End();

            Assert.Empty(panel.Wall.Stored.General.ElectraRandomTubes);
        }

        [Fact]
        public void TwoCornersPickedForAWindowAddItWhereTheyWere()
        {
            var panel = Panel();

            panel.Openings().AddWindowWithPicker();
            panel.Wall.Connection.Picker.Pick(new Vector3(3000, 3000, 800));
            // The two opposite corners of the window, picked in world coordinates.
            panel.Wall.Connection.Picker.Pick(new Vector3(4200, 3000, 2000));

            var opening = panel.Wall.Stored.General.Openings.Single();
            // Centre X is (3000 + 4200) / 2 − 2000 = 1600. Width is 4200 − 3000 = 1200, height is
            // 2000 − 800 = 1200, and the top level is the upper corner's 2000.
            Assert.Equal((1600.0, 1200.0, 1200.0, 2000.0), (opening.CenterPoint.X, opening.Width, opening.Height, opening.TopLevel));
        }

        [Fact]
        public void AnOutlineSegmentHighlightedAndTypedTakesTheTypedLength()
        {
            var panel = Panel();
            panel.General();
            // The top edge is the only segment with both ends at 2700.
            var top = panel.Wall.Handles<SegmentHandle>().Single(h => h.StartPoint.Z == 2700 && h.EndPoint.Z == 2700);

            // Pointing at another edge first leaves only the dimension of the edge pointed at last.
            panel.Wall.Handles<SegmentHandle>().Single(h => h.StartPoint.Z == 0 && h.EndPoint.Z == 0).Highlight();
            top.Highlight();
            // Typing 5000 for the top edge moves its end from X 8000 to 2000 + 5000 = 7000; the
            // start stays put.
            panel.Wall.Manipulators<LinearDimensionManipulator>().Single().ChangeMeasure(5000);

            Assert.Equal(new[] { new Vector3(2000, 3000, 0), new Vector3(7000, 3000, 0), new Vector3(7000, 3000, 2700), new Vector3(2000, 3000, 2700) },
                panel.Wall.Outline());
            // The frame is regenerated to the shortened outline, so no beam reaches past 7000.
            Assert.Equal(7000, panel.Wall.Objects().OfType<Beam>().Max(b => Math.Max(b.StartPoint.X, b.EndPoint.X)), 0);
        }

        [Fact]
        public void AWindowsWidthAndHeightTypedInTheOpeningSectionResizeItAboutItsCentreBelowItsTop()
        {
            var panel = Panel(PanelTests.Window);
            panel.Openings();
            var before = OpeningEditTests.Frame(panel.Wall);
            // The window's width and height dimensions both read 1210; they are told apart below
            // by the direction of their segment.
            var dimensions = panel.Wall.Manipulators<DimensionManipulator>().Where(d => Math.Abs(d.Dimension - 1210) < 1).ToList();

            dimensions.Single(d => d.Segment.Direction.ParallelTo(UnitVector3.UnitX)).ChangeMeasure(1000);
            dimensions.Single(d => d.Segment.Direction.ParallelTo(UnitVector3.UnitZ)).ChangeMeasure(1100);

            var opening = panel.Wall.Stored.General.Openings.Single();
            Assert.Equal((1000.0, 1100.0, 3000.0), (opening.Width, opening.Height, opening.CenterPoint.X));
            var frame = OpeningEditTests.Frame(panel.Wall);
            // Width 1210 → 1000 moves each side in by 105, so the centre stays at 3000. Height
            // 1210 → 1100 raises only the bottom, by 110, because the top is kept in place.
            Assert.Equal((105, -105, 110, 0), (Math.Round(frame.Left - before.Left), Math.Round(frame.Right - before.Right),
                Math.Round(frame.Bottom - before.Bottom), Math.Round(frame.Top - before.Top)));
        }
    }
}
