using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using TimberFrame.PluginCode.DirectModification.Manipulators.PlateManipulators;
using TimberFrame.PluginCode.DirectModification.Manipulators.RandomManipulators;
using TimberFrame.PluginCode.DirectModification.Pickers.RandomPickers;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;
using Xunit;

namespace TimberFrame.Tests.DirectModification
{
    /// <summary>
    /// Plate split lines and random parts: the manipulators and pickers run from their constructors,
    /// with the plate or part set here (their callers, the panel's view models, run in tests/Panel).
    /// </summary>
    public class PlateAndRandomTests
    {
        /// <summary>A wall whose first plate layer of the side is set as given, placed and selected.</summary>
        private static SelectedWall WallWithPlate(string layers, object plate) =>
            new SelectedWall(new JObject { ["General"] = new JObject { ["Frame"] = new JObject { [layers] = new JArray(JObject.FromObject(plate)) } } }.ToString());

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

            wall.Handles<SegmentHandle>().Single().Drag(new Vector3(500, 0, 0));

            var line = wall.Stored.General.Frame.OutsidePlates[0].SplitLines.Single();
            Assert.Equal((new Vector3(3000, 0, 0), new Vector3(3000, 0, 2700)), (line.NegativeEnd, line.PositiveEnd));
            var plateEdges = wall.Objects().OfType<ContourPlate>().SelectMany(p => p.Contour.ContourPoints.Cast<ContourPoint>()).Select(p => Math.Round(p.X)).ToList();
            Assert.Contains(plateEdges, x => Math.Abs(x - 3000) < 20);
            Assert.DoesNotContain(plateEdges, x => Math.Abs(x - 2500) < 20);
        }

        [Fact]
        public void DeletingAHorizontalSplitLineRemovesIt()
        {
            var wall = WallWithPlate("InsidePlates", new { ManualHorizontalSplitLines = true, HorizontalSplitLines = new[] { new StanchionSegment(new Segment3(new Vector3(0, 0, 1200), new Vector3(6000, 0, 1200))) } });
            var plate = wall.Setup.ViewModel.General.Frame.InsidePlates[0];
            wall.Attach(new HorizontalPlateManipulator(wall.Setup, plate));
            var before = wall.Objects();

            Assert.False(wall.Handles<SegmentHandle>().Single().Delete());

            Assert.Empty(wall.Stored.General.Frame.InsidePlates[0].HorizontalSplitLines);
            Assert.True(wall.RanAgain(before));
        }

        [Fact]
        public void DraggingARandomPartMovesItInTheModel()
        {
            var wall = new SelectedWall();
            var part = RandomBeamQ.GetDefault();
            part.NegativeEnd = new Vector3(1000, 0, 1000);
            part.PositiveEnd = new Vector3(2000, 0, 1000);
            wall.Setup.ViewModel.General.RandomParts.Add(part);
            wall.Attach(new RandomPartManipulator(wall.Setup, part));

            wall.Handles<SegmentHandle>().Single().Drag(new Vector3(0, 0, 500));

            var stored = wall.Stored.General.RandomParts.Single();
            Assert.Equal((new Vector3(1000, 0, 1500), new Vector3(2000, 0, 1500)), (stored.NegativeEnd, stored.PositiveEnd));
            Assert.Contains(wall.Beams("RANDOM"), b => Math.Abs(b.StartPoint.Z - b.EndPoint.Z) < 1 && b.StartPoint.Z > 1400);
        }

        [Fact]
        public void DraggingACutsEndMovesTheCutOfItsPart()
        {
            var wall = new SelectedWall();
            var part = RandomBeamQ.GetDefault();
            part.NegativeEnd = new Vector3(1000, 0, 1000);
            part.PositiveEnd = new Vector3(2000, 0, 1000);
            var cut = CutOperation.GetDefault();
            cut.StartPoint = new Vector3(1800, 0, 900);
            cut.EndPoint = new Vector3(1800, 0, 1100);
            cut.ThirdPoint = new Vector3(1800, 100, 900);
            part.CutOperations.Add(cut);
            wall.Setup.ViewModel.General.RandomParts.Add(part);
            wall.Attach(new CutOperationManipulator(wall.Setup, part, cut));
            var before = wall.Objects();

            wall.Handles<PointHandle>()[1].Drag(new Vector3(-100, 0, 0));

            Assert.Equal(new Vector3(1700, 0, 1100), wall.Stored.General.RandomParts.Single().CutOperations.Single().EndPoint);
            Assert.True(wall.RanAgain(before));
        }

        [Fact]
        public void TheRandomPartPickerHighlightsThePartUnderTheCursorAndHandsOverThePickedOne()
        {
            var wall = new SelectedWall();
            var stud = wall.Beams("STIJL").First();
            var picker = new RandomPartPicker(wall.Args, wall.Setup);
            SinglePickCompletedEventArgs picked = null;
            picker.OnPickPointCompletedEvent += args => picked = args;

            picker.StartPicking();
            var highlighted = wall.HoverAndPick(new Vector3(19, 70, 1000), stud);

            Assert.Equal(6, highlighted);
            Assert.Same(stud, picked.Object.Object);
        }

        [Fact]
        public void SeveralPicksGiveEachPartOnceWhenThePickEnds()
        {
            var wall = new SelectedWall();
            var studs = wall.Beams("STIJL").Take(2).ToList();
            var picker = new MultiRandomPartPicker(wall.Args);
            List<Part> picked = null;
            picker.OnPickPointCompletedEvent += parts => picked = parts;

            picker.StartPicking("Pick");
            wall.Connection.Picker.Pick(Vector3.Zero, studs[0]);
            wall.Connection.Picker.Pick(Vector3.Zero, studs[1]);
            wall.Connection.Picker.Pick(Vector3.Zero, studs[0]);
            wall.Connection.Picker.End();

            Assert.Equal(studs, picked);
            Assert.Null(wall.Connection.Picker.Current);
        }
    }
}
