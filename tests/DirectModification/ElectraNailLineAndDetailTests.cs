using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.DirectModification.Manipulators.ElectraManipulators;
using TimberFrame.PluginCode.DirectModification.Manipulators.ElectraTubeManipulators;
using TimberFrame.PluginCode.DirectModification.Pickers.ElectraPickers;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models;
using Xunit;

namespace TimberFrame.Tests.DirectModification
{
    /// <summary>
    /// Electra: the manipulators and the picker run from their constructors (their callers, the
    /// panel's view models, run in tests/Panel, as do nail-line selection and the detail handle).
    /// </summary>
    public class ElectraNailLineAndDetailTests
    {
        private static ElectraMainGroup AddElectraGroup(SelectedWall wall)
        {
            var group = ElectraMainGroup.GetDefault();
            group.Location = new Vector3(1000, 0, 0);
            wall.Setup.ViewModel.General.ElectraGroups.Add(group);
            return group;
        }

        [Fact]
        public void DraggingAnElectraGroupSlidesItAlongTheWall()
        {
            var wall = new SelectedWall();
            var group = AddElectraGroup(wall);
            wall.Attach(new ElectraManipulator(wall.Setup, group));
            var before = wall.Objects();

            wall.Handles<PointHandle>().Single().Drag(new Vector3(1000, 80, 0));

            Assert.Equal(new Vector3(2000, 0, 0), wall.Stored.General.ElectraGroups.Single().Location);
            Assert.True(wall.RanAgain(before));
        }

        [Fact]
        public void DraggingAPointOfATubeStoresItsPointsAsChangedByHand()
        {
            var wall = new SelectedWall("{\"General\": {\"ElectraGroups\": [{\"Location\": {\"X\": 1000, \"Y\": 0, \"Z\": 0}}]}}");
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
        public void TheElectraPartPickerHighlightsTheBeamUnderTheCursorAndHandsOverThePickedOne()
        {
            var wall = new SelectedWall();
            var stud = wall.Beams("STIJL").First();
            var picker = new ElectraPartPicker(wall.Args, wall.Setup);
            SinglePickCompletedEventArgs picked = null;
            picker.OnPickPointCompletedEvent += args => picked = args;

            picker.StartPicking();
            var highlighted = wall.HoverAndPick(new Vector3(19, 70, 1000), stud);

            Assert.Equal(6, highlighted);
            Assert.Same(stud, picked.Object.Object);
        }
    }
}
