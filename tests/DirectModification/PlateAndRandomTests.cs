/*
 * Places walls whose settings carry a plate with split lines or a random part, and attaches the
 * matching manipulator. The tests drag, delete or type into its handles, then check the stored
 * settings and the contour plates, beams or plane cuts of the rerun. WallWithPlate and RandomPart
 * build the settings JSON. As the dragged results show, the random part lies level at Z 1000 from
 * X 1000 to 2000.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using TimberFrame.PluginCode.DirectModification.Manipulators.PlateManipulators;
using TimberFrame.PluginCode.DirectModification.Manipulators.RandomManipulators;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;
using TimberFrame.Tests.Plugin;
using Xunit;

namespace TimberFrame.Tests.DirectModification
{
    /// <summary>
    /// Plate split lines and random parts: the manipulators run from their constructors, on the plate
    /// or part the wall was placed with (their callers, the panel's view models, run in tests/Panel).
    /// </summary>
    public class PlateAndRandomTests
    {
        /// <summary>A wall whose first plate layer of the side is set as given, placed and selected.</summary>
        private static SelectedWall WallWithPlate(string layers, object plate) =>
            new SelectedWall(new JObject { ["General"] = new JObject { ["Frame"] = new JObject { [layers] = new JArray(JObject.FromObject(plate)) } } }.ToString());

        /// <summary>Settings with a random beam from (1000, 1000) to (2000, 1000), with more of its settings.</summary>
        private static string RandomPart(string more = "") =>
            $"{{\"General\": {{\"RandomParts\": [{{\"NegativeEnd\": {Wall.Vector(1000, 1000)}, \"PositiveEnd\": {Wall.Vector(2000, 1000)}{more}}}]}}}}";

        [Fact]
        public void DraggingAPlatesSplitLineMovesItAndTheSplitBetweenThePlates()
        {
            var wall = WallWithPlate("OutsidePlates", new
            {
                ManualSplitLines = true,
                PlateSplitOption = PlateSplitOption.SplitPlate,
                SplitLines = new[] { new StanchionSegment(new Segment3(new Vector3(2500, 0, 0), new Vector3(2500, 0, 2700))) { StanchionPosition = StanchionPosition.EndLine } }
            });
            var plate = wall.Setup.ViewModel.General.Frame.OutsidePlates[0];
            wall.Attach(new PlateManipulator(wall.Setup, plate));

            // The only handle is the split line at X 2500. Moving it 500 puts both ends at X 3000,
            // and the plate contours are expected to have an edge within 20 of 3000 and none near
            // 2500.
            wall.Handles<SegmentHandle>().Single().Drag(new Vector3(500, 0, 0));

            var line = wall.Stored.General.Frame.OutsidePlates[0].SplitLines.Single();
            Assert.Equal((new Vector3(3000, 0, 0), new Vector3(3000, 0, 2700)), (line.NegativeEnd, line.PositiveEnd));
            var plateEdges = wall.Objects().OfType<ContourPlate>().SelectMany(p => p.Contour.ContourPoints.Cast<ContourPoint>()).Select(p => Math.Round(p.X)).ToList();
            Assert.Contains(plateEdges, x => Math.Abs(x - 3000) < 20);
            Assert.DoesNotContain(plateEdges, x => Math.Abs(x - 2500) < 20);

            // An automatic split line, which the run computes again, stays where it was dragged.
            wall = new SelectedWall();
            wall.Attach(new PlateManipulator(wall.Setup, wall.Setup.ViewModel.General.Frame.OutsidePlates[0]));
            var handle = wall.Handles<SegmentHandle>()[0];
            // This is computed before dragging, so the expected X does not depend on where the
            // handle lies afterwards. The stored lines must then hold one starting at exactly that
            // X, even though the wall's split is automatic.
            var dragged = handle.StartPoint.X + 300;
            handle.Drag(new Vector3(300, 0, 0));
            Assert.Contains(wall.Stored.General.Frame.OutsidePlates[0].SplitLines, l => l.NegativeEnd.X == dragged);
        }

        [Fact]
        public void DeletingAHorizontalSplitLineRemovesIt()
        {
            var wall = WallWithPlate("InsidePlates", new { ManualHorizontalSplitLines = true, HorizontalSplitLines = new[] { new StanchionSegment(new Segment3(new Vector3(0, 0, 1200), new Vector3(6000, 0, 1200))) } });
            var plate = wall.Setup.ViewModel.General.Frame.InsidePlates[0];
            wall.Attach(new HorizontalPlateManipulator(wall.Setup, plate));

            // Delete is expected to return false here, yet the stored horizontal lines end empty
            // and no contour point is left at Z 1200.
            Assert.False(wall.Handles<SegmentHandle>().Single().Delete());

            Assert.Empty(wall.Stored.General.Frame.InsidePlates[0].HorizontalSplitLines);
            Assert.DoesNotContain(wall.Objects().OfType<ContourPlate>().SelectMany(p => p.Contour.ContourPoints.Cast<ContourPoint>()), p => Math.Abs(p.Z - 1200) < 1);
        }

        [Fact]
        public void DraggingARandomPartMovesItInTheModel()
        {
            var wall = new SelectedWall(RandomPart());
            wall.Attach(new RandomPartManipulator(wall.Setup, wall.Setup.ViewModel.General.RandomParts.Single()));

            // Dragging up 500 moves both ends from Z 1000 to 1500, and a RANDOM beam with both
            // ends at the same height above 1400 is expected.
            wall.Handles<SegmentHandle>().Single().Drag(new Vector3(0, 0, 500));

            var stored = wall.Stored.General.RandomParts.Single();
            Assert.Equal((new Vector3(1000, 0, 1500), new Vector3(2000, 0, 1500)), (stored.NegativeEnd, stored.PositiveEnd));
            Assert.Contains(wall.Beams("RANDOM"), b => Math.Abs(b.StartPoint.Z - b.EndPoint.Z) < 1 && b.StartPoint.Z > 1400);
        }

        [Fact]
        public void ALengthTypedAfterARandomPartWasDraggedResizesItWhereItLiesNow()
        {
            var wall = new SelectedWall(RandomPart());
            wall.Attach(new RandomPartManipulator(wall.Setup, wall.Setup.ViewModel.General.RandomParts.Single()));
            var segment = wall.Handles<SegmentHandle>().Single();

            segment.Highlight();
            segment.Drag(new Vector3(0, 0, 500));
            segment.Highlight();
            // The length 1500 is measured from the negative end at X 1000, so the positive end
            // goes to 2500. It does so at the dragged Z 1500, not at the original 1000.
            wall.Manipulators<LinearDimensionManipulator>().Single().ChangeMeasure(1500);

            var stored = wall.Stored.General.RandomParts.Single();
            Assert.Equal((new Vector3(1000, 0, 1500), new Vector3(2500, 0, 1500)), (stored.NegativeEnd, stored.PositiveEnd));
        }

        [Fact]
        public void DraggingACutsEndMovesTheCutOfItsPart()
        {
            // The cut runs upright at X 1800, from Z 900 to 1100 across the part, and its third
            // point lies 100 off the wall in Y.
            var wall = new SelectedWall(RandomPart($", \"CutOperations\": [{{\"StartPoint\": {Wall.Vector(1800, 900)}, \"EndPoint\": {Wall.Vector(1800, 1100)}, " +
                                                   "\"ThirdPoint\": {\"X\": 1800, \"Y\": 100, \"Z\": 900}}]"));
            var part = wall.Setup.ViewModel.General.RandomParts.Single();
            wall.Attach(new CutOperationManipulator(wall.Setup, part, part.CutOperations.Single()));

            // Handle 1 is the cut's end point, as the stored EndPoint shows; moving it -100 in X
            // gives (1700, 0, 1100).
            wall.Handles<PointHandle>()[1].Drag(new Vector3(-100, 0, 0));

            Assert.Equal(new Vector3(1700, 0, 1100), wall.Stored.General.RandomParts.Single().CutOperations.Single().EndPoint);
            // From (1800, 900) to (1700, 1100) the direction is (-100, 200), whose length is
            // sqrt(50000) ≈ 223.6. So the plane's AxisX.X is -100 / 223.6 ≈ -0.447, while its
            // origin stays at X 1800.
            var plane = wall.Objects().OfType<PlaneBoolean>().Single().Plane;
            // The part's cut runs from (1800, 900) to the dragged end.
            Assert.Equal((1800.0, Math.Round(-100 / Math.Sqrt(50000), 6)), (plane.Origin.X, Math.Round(plane.AxisX.X, 6)));
        }
    }
}
