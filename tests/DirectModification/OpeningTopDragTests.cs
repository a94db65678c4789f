using System;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.DirectModification.Manipulators.OpeningManipulators;
using Xunit;

namespace TimberFrame.Tests.DirectModification
{
    /// <summary>A window's contour handles: its top edge dragged up.</summary>
    public class OpeningTopDragTests
    {
        /// <summary>The lowest and highest Z of the window's frame, rounded to 0.001.</summary>
        private static (double Bottom, double Top) Frame(SelectedWall wall)
        {
            var frame = wall.Beams("STELKOZIJN");
            return (Math.Round(frame.Min(b => Math.Min(b.StartPoint.Z, b.EndPoint.Z)), 3), Math.Round(frame.Max(b => Math.Max(b.StartPoint.Z, b.EndPoint.Z)), 3));
        }

        [Fact]
        public void DraggingTheTopEdgeUpRaisesTheTopAndKeepsTheBottom()
        {
            var wall = new SelectedWall("{\"General\": {\"Openings\": [{\"CenterPoint\": {\"X\": 3000, \"Y\": 0, \"Z\": 1400}, \"Width\": 1210, \"Height\": 1210, \"TopLevel\": 2005}]}}");
            wall.Attach(new OpeningContourManipulator(wall.Setup, wall.Setup.ViewModel.General.Openings[0]));
            var before = Frame(wall);

            wall.Handles<SegmentHandle>().Single(h => Math.Abs(h.Location.Z - 2005) < 1).Drag(new Vector3(0, 0, 100));

            var opening = wall.Stored.General.Openings.Single();
            Assert.Equal((1310.0, 2105.0), (opening.Height, opening.TopLevel));
            Assert.Equal((before.Bottom, before.Top + 100), Frame(wall));
        }
    }
}
