using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.DirectModification.Manipulators.ElectraManipulators;
using TimberFrame.PluginCode.DirectModification.Manipulators.ElectraTubeManipulators;
using Xunit;

namespace TimberFrame.Tests.DirectModification
{
    /// <summary>
    /// Electra: the manipulators run from their constructors, on the group the wall was placed with
    /// (their callers, the panel's view models, run in tests/Panel, as do the part picker, nail-line
    /// selection and the detail handle).
    /// </summary>
    public class ElectraNailLineAndDetailTests
    {
        private const string ElectraGroup = "{\"General\": {\"ElectraGroups\": [{\"Location\": {\"X\": 1000, \"Y\": 0, \"Z\": 0}}]}}";

        [Fact]
        public void DraggingAnElectraGroupSlidesItAlongTheWall()
        {
            var wall = new SelectedWall(ElectraGroup);
            wall.Attach(new ElectraManipulator(wall.Setup, wall.Setup.ViewModel.General.ElectraGroups.Single()));
            wall.Handles<PointHandle>().Single().Drag(new Vector3(1000, 80, 0));

            Assert.Equal(new Vector3(2000, 0, 0), wall.Stored.General.ElectraGroups.Single().Location);
            Assert.All(wall.Beams("E-doos"), b => Assert.Equal(2000, b.StartPoint.X, 0));
        }

        [Fact]
        public void DraggingAPointOfATubeStoresItsPointsAsChangedByHand()
        {
            var wall = new SelectedWall(ElectraGroup);
            var box = wall.Setup.ViewModel.General.ElectraGroups.Single().SingleGroups[0].CenterBox;
            // The box keeps the points of its tubes as they are dragged.
            box.OverwriteTubePoints = true;
            var tube = box.TubeTopMiddle;
            var top = tube.Points.Last();
            wall.Attach(new SingleTubeManipulator(wall.Setup, tube));

            wall.Handles<PointHandle>().Single(h => h.Location == top).Drag(new Vector3(200, 0, 0));

            var stored = wall.Stored.General.ElectraGroups.Single().SingleGroups[0].CenterBox.TubeTopMiddle;
            Assert.Equal(tube.Points.Take(tube.Points.Count - 1).Append(top + new Vector3(200, 0, 0)), stored.Points);
            Assert.True(stored.IsManualChanged);
        }

        [Fact]
        public void ALengthTypedForATubeSegmentPointedAtTwiceMovesItsEnd()
        {
            var wall = new SelectedWall(ElectraGroup);
            var box = wall.Setup.ViewModel.General.ElectraGroups.Single().SingleGroups[0].CenterBox;
            box.OverwriteTubePoints = true;
            var top = box.TubeTopMiddle.Points.Last();
            wall.Attach(new SingleTubeManipulator(wall.Setup, box.TubeTopMiddle));
            var last = wall.Handles<SegmentHandle>().Last();

            // Pointed at and left: one dimension stays to type in.
            last.Highlight();
            last.Highlight();
            wall.Manipulators<LinearDimensionManipulator>().Single().ChangeMeasure(top.Z - last.StartPoint.Z + 100);

            Assert.Equal(top + new Vector3(0, 0, 100), wall.Stored.General.ElectraGroups.Single().SingleGroups[0].CenterBox.TubeTopMiddle.Points.Last());
        }
    }
}
