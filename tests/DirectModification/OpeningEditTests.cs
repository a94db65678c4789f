/*
 * Builds a placed and selected wall through SelectedWall and attaches one opening manipulator, or
 * the level picker, to its connection. Each test then drives a handle, value box or dimension as a
 * user would, and checks both the settings stored on the component and the STELKOZIJN beams the
 * rerun produced. The Window settings give one opening centred at X 3000, Z 1400, 1210 wide and
 * high, so its edges lie at X 2395 and 3605 and at Z 795 and 2005. Each edit test compares Frame
 * extents before and after the edit to show which sides moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Controls;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using TimberFrame.PluginCode.DirectModification.Manipulators.OpeningManipulators;
using TimberFrame.PluginCode.DirectModification.Pickers;
using Xunit;

namespace TimberFrame.Tests.DirectModification
{
    /// <summary>
    /// Openings by the level picker and by handles, run from their constructors (their caller, the
    /// opening control's view model, runs in tests/Panel with the picked window and its typed size).
    /// </summary>
    public class OpeningEditTests
    {
        private const string Window =
            "{\"General\": {\"Openings\": [{\"CenterPoint\": {\"X\": 3000, \"Y\": 0, \"Z\": 1400}, \"Width\": 1210, \"Height\": 1210, \"TopLevel\": 2005}]}}";

        /// <summary>The extents of the opening's frame (STELKOZIJN) in X and Z.</summary>
        internal static (double Left, double Right, double Bottom, double Top) Frame(SelectedWall wall)
        {
            var frame = wall.Beams("STELKOZIJN");
            // Each beam may run either way, so both of its ends go into Min and Max. With no
            // STELKOZIJN beams Min would throw, so call this only while the opening exists.
            return (frame.Min(b => Math.Min(b.StartPoint.X, b.EndPoint.X)), frame.Max(b => Math.Max(b.StartPoint.X, b.EndPoint.X)),
                frame.Min(b => Math.Min(b.StartPoint.Z, b.EndPoint.Z)), frame.Max(b => Math.Max(b.StartPoint.Z, b.EndPoint.Z)));
        }

        [Fact]
        public void PicksOnTheBaseLineWithTheToolbarsLevelsGiveADoorsCorners()
        {
            var wall = new SelectedWall();
            var picker = new OpeningWithLevelPicker(wall.Args, wall.Setup, new Plane3(wall.Setup.AxisY, wall.Setup.GlobalPoints[0]));
            List<Vector3> corners = null;
            // bottom starts at -1 so that the later check for 0 proves the completed event
            // assigned it.
            double top = 0, bottom = -1;
            picker.OnPickPointsCompletedEvent += (points, topLevel, bottomLevel) => (corners, top, bottom) = (points, topLevel, bottomLevel);

            picker.StartPicking("Start picking");
            // These are read after StartPicking. The last control group holds the picker's value
            // boxes, and the asserted 2100 and 0 show the first is the top level and the second
            // the bottom level.
            var levels = wall.Connection.ControlManager.Groups.Last().Controls.Cast<ValueBoxControl>().ToList();
            levels[0].ChangeValue(2100);
            levels[1].ChangeValue(0);
            // The picks lie off the base line. The expected corners put X 1002 at 1000 and X 1998
            // at 2000, with Y and Z dropped to 0, and the top corners take Z 2100 from the typed
            // top level.
            wall.Connection.Picker.Pick(new Vector3(1002, 40, 300));
            wall.Connection.Picker.Pick(new Vector3(1998, 0, 0));

            Assert.Equal(new[] { new Vector3(1000, 0, 0), new Vector3(2000, 0, 0), new Vector3(2000, 0, 2100), new Vector3(1000, 0, 2100) }, corners);
            Assert.Equal((2100, 0), (top, bottom));
        }

        [Fact]
        public void DraggingTheOpeningsHandleMovesItAndRaisesItsTopLevel()
        {
            var wall = new SelectedWall(Window);
            wall.Attach(new OpeningManipulator(wall.Setup, wall.Setup.ViewModel.General.Openings[0]));
            var before = Frame(wall);

            // Dragging by (500, 0, 300) moves the centre from (3000, 1400) to (3500, 1700) and
            // raises the top level by the same 300, from 2005 to 2305, while the frame shifts 500
            // sideways and 300 up.
            wall.Handles<PointHandle>().Single().Drag(new Vector3(500, 0, 300));

            var opening = wall.Stored.General.Openings.Single();
            Assert.Equal((new Vector3(3500, 0, 1700), 2305.0), (opening.CenterPoint, opening.TopLevel));
            var frame = Frame(wall);
            Assert.Equal((500, 500, 300), (Math.Round(frame.Left - before.Left), Math.Round(frame.Right - before.Right), Math.Round(frame.Top - before.Top)));
        }

        [Fact]
        public void DeletingTheOpeningsHandleRemovesIt()
        {
            var wall = new SelectedWall(Window);
            wall.Attach(new OpeningManipulator(wall.Setup, wall.Setup.ViewModel.General.Openings[0]));

            // Delete reports true, and removing the opening from the settings also leaves no
            // STELKOZIJN beams after the rerun.
            Assert.True(wall.Handles<PointHandle>().Single().Delete());

            Assert.Empty(wall.Stored.General.Openings);
            Assert.Empty(wall.Beams("STELKOZIJN"));
        }

        [Fact]
        public void DraggingAnEdgeOfTheContourMovesTheOpeningOnThatSideOnly()
        {
            var wall = new SelectedWall(Window);
            wall.Attach(new OpeningContourManipulator(wall.Setup, wall.Setup.ViewModel.General.Openings[0]));
            var before = Frame(wall);

            // X 3605 is the right edge, 3000 + 1210 / 2. Dragging it 200 to the right makes the
            // width 1410 and moves the centre to 3100, the middle of 2395 and 3805, while the left
            // frame extent stays put.
            wall.Handles<SegmentHandle>().Single(h => Math.Abs(h.Location.X - 3605) < 1).Drag(new Vector3(200, 0, 0));

            var opening = wall.Stored.General.Openings.Single();
            Assert.Equal((1410.0, 1210.0, 3100.0), (opening.Width, opening.Height, opening.CenterPoint.X));
            var frame = Frame(wall);
            Assert.Equal((0, 200), (Math.Round(frame.Left - before.Left), Math.Round(frame.Right - before.Right)));

            // Handles anew, as after each edit: the top edge dragged up raises the top and keeps the bottom.
            wall.Connection.ManipulatorManager.Clear();
            wall.Attach(new OpeningContourManipulator(wall.Setup, wall.Setup.ViewModel.General.Openings[0]));
            // The handle at Z 2005 is the top edge, at the top level. Raising it 100 gives height
            // 1310 and top level 2105, while the frame bottom keeps its place.
            wall.Handles<SegmentHandle>().Single(h => Math.Abs(h.Location.Z - 2005) < 1).Drag(new Vector3(0, 0, 100));

            opening = wall.Stored.General.Openings.Single();
            Assert.Equal((1310.0, 2105.0), (opening.Height, opening.TopLevel));
            Assert.Equal((0, 100), (Math.Round(Frame(wall).Bottom - frame.Bottom, 3), Math.Round(Frame(wall).Top - frame.Top, 3)));
        }

        [Fact]
        public void TypingTheWidthKeepsTheOpeningAtItsHeight()
        {
            var wall = new SelectedWall("{\"General\": {\"Openings\": [{\"CenterPoint\": {\"X\": 3000, \"Y\": 0, \"Z\": 1400}, \"Width\": 1210, \"Height\": 1210, \"TopLevel\": 0}]}}");
            wall.Attach(new OpeningWidthManipulator(wall.Setup, wall.Setup.ViewModel.General.Openings[0]));
            var before = Frame(wall);

            // Typing 1000 keeps the left edge at 2395, so the centre becomes 2395 + 500 = 2895.
            // The right edge moves from 3605 to 3395, a change of -210, and the frame top is
            // expected not to move.
            wall.Manipulators<LinearDimensionManipulator>().Single().ChangeMeasure(1000);

            var opening = wall.Stored.General.Openings.Single();
            Assert.Equal((1000.0, new Vector3(2895, 0, 1400)), (opening.Width, opening.CenterPoint));
            Assert.Equal((0, -210), (Math.Round(Frame(wall).Top - before.Top), Math.Round(Frame(wall).Right - before.Right)));
        }
    }
}
