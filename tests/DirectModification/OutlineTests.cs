/*
 * Drives FrameManipulator's corner handles on a rectangular wall, then checks the outline stored
 * in the component's input and the beams from the plug-in's rerun.
 */
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.DirectModification.Manipulators.FrameManipulators;
using Xunit;

namespace TimberFrame.Tests.DirectModification
{
    /// <summary>
    /// The wall's outline: the handles of FrameManipulator, run from its constructor (its caller, the
    /// general control's view model, runs in tests/Panel with the cut line and a typed segment).
    /// </summary>
    public class OutlineTests
    {
        /// <summary>
        /// Highest beam end Z from the wall's last run; it changes only once the plug-in has run on
        /// the new outline.
        /// </summary>
        private static double Top(SelectedWall wall) =>
            wall.Objects().OfType<Tekla.Structures.Model.Beam>().Max(b => System.Math.Max(b.StartPoint.Z, b.EndPoint.Z));

        [Fact]
        public void DraggingACornerChangesTheOutlineAndRunsThePluginAgain()
        {
            var wall = new SelectedWall();
            wall.Attach(new FrameManipulator(wall.Setup));

            var corner = wall.Handles<PointHandle>().Single(h => h.Location == new Vector3(6000, 0, 2700));
            // Raising the 6000 by 2700 wall's top right corner by 300 moves it to Z 3000; the
            // other corners stay.
            corner.Drag(new Vector3(0, 0, 300));

            Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(6000, 0, 0), new Vector3(6000, 0, 3000), new Vector3(0, 0, 2700) }, wall.Outline());
            Assert.Equal(3000, Top(wall), 0);
        }

        [Fact]
        public void AnOutlineOfThreeCornersSetsTheFrameHeightToTheThirdCorner()
        {
            var wall = new SelectedWall(height: 2500);
            wall.Attach(new FrameManipulator(wall.Setup));

            // After this delete the top left corner, at Z 2500, is the only top corner, and
            // Frame.Height follows it.
            Assert.True(wall.Handles<PointHandle>().Single(h => h.Location == new Vector3(6000, 0, 2500)).Delete());

            Assert.Equal(3, wall.Outline().Count);
            Assert.Equal(2500, wall.Stored.General.Frame.Height);
        }
    }
}
