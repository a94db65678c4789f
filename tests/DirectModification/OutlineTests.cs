using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Manipulators.FrameManipulators;
using TimberFrame.PluginCode.DirectModification.Pickers;
using Xunit;

namespace TimberFrame.Tests.DirectModification
{
    /// <summary>
    /// The wall's outline: the handles of FrameManipulator and the two-point cut line. Their caller
    /// is the general control's view model (the side panel), so they run from their constructors.
    /// </summary>
    public class OutlineTests
    {
        private static List<string> Outline(SelectedWall wall) =>
            wall.Wall.Component.GetInput()[1].GetPolygon().Select(p => p.ToString()).ToList();

        private static double Top(SelectedWall wall) =>
            wall.Objects().OfType<Tekla.Structures.Model.Beam>().Max(b => System.Math.Max(b.StartPoint.Z, b.EndPoint.Z));

        [Fact]
        public void DraggingACornerChangesTheOutlineAndRunsThePluginAgain()
        {
            var wall = new SelectedWall();
            wall.Attach(new FrameManipulator(wall.Setup));

            var corner = wall.Handles<PointHandle>().Single(h => h.Location == new Vector3(6000, 0, 2700));
            corner.Drag(new Vector3(0, 0, 300));

            Assert.Equal(new[] { "(0, 0, 0)", "(6000, 0, 0)", "(6000, 0, 3000)", "(0, 0, 2700)" }, Outline(wall));
            Assert.Equal(3000, Top(wall), 0);
        }

        [Fact]
        public void AnOutlineOfThreeCornersSetsTheFrameHeightToTheThirdCorner()
        {
            var wall = new SelectedWall(height: 2500);
            wall.Attach(new FrameManipulator(wall.Setup));

            Assert.True(wall.Handles<PointHandle>().Single(h => h.Location == new Vector3(6000, 0, 2500)).Delete());

            Assert.Equal(3, Outline(wall).Count);
            Assert.Equal(2500, wall.Stored.General.Frame.Height);
        }

        [Fact]
        public void TwoPicksGiveTheCutLineSnappedToTheNearestFaceCorners()
        {
            var wall = new SelectedWall();
            var picker = new TwoPointPicker(wall.Args, wall.Setup);
            List<Vector3> line = null;
            picker.OnPickPointsCompletedEvent += points => line = points;
            picker.SetSnapPoints(new List<List<Vector3>> { wall.Setup.GlobalPolygonPoints });

            picker.StartPicking("Start picking");
            wall.Connection.Picker.Hover(new Vector3(20, 0, 2690));
            wall.Connection.Picker.Pick(new Vector3(20, 0, 2690));
            wall.Connection.Picker.Pick(new Vector3(5990, 0, 10));

            Assert.Equal(new[] { new Vector3(0, 0, 2700), new Vector3(6000, 0, 0) }, line);
            Assert.Null(wall.Connection.Picker.Current);
        }
    }
}
