using System;
using System.Linq;
using Tekla.Structures.Model;
using Xunit;

namespace TimberFrame.Tests.Plugin
{
    public class OpeningTests
    {
        private static bool Horizontal(Beam b) => Math.Abs(b.EndPoint.Z - b.StartPoint.Z) < 1;

        private static double Z(Beam b) => ((Tekla.Structures.Geometry3d.Point)b.GetCenterLine(false)[0]).Z;

        [Fact]
        public void WindowGetsHeaderSillAndFrameAroundIt()
        {
            var wall = new Wall(Wall.Rectangle(6000, 2700,
                "{\"General\": {\"Openings\": [{\"CenterPoint\": {\"X\": 3000, \"Y\": 0, \"Z\": 1400}, \"Width\": 1210, \"Height\": 1210, \"TopLevel\": 2100}]}}"));

            var frame = wall.Beams("STELKOZIJN");
            Assert.Equal(4, frame.Count);
            var top = frame.Where(Horizontal).Max(Z);
            var bottom = frame.Where(Horizontal).Min(Z);
            Assert.Equal(2, wall.Beams("REGEL").Count(b => Horizontal(b) && Z(b) > top && Z(b) < 2600));
            Assert.Equal(2, wall.Beams("RAVEELING").Count(b => Horizontal(b) && Z(b) < bottom));
            Assert.All(wall.Beams("RAVEELING").Where(Horizontal), b => Assert.Equal(1268, Math.Abs(b.EndPoint.X - b.StartPoint.X), 0));
        }

        [Fact]
        public void DoorGetsAHeaderAndAFrameOpenAtTheBottom()
        {
            var wall = new Wall(Wall.Rectangle(6000, 2700,
                "{\"General\": {\"Openings\": [{\"CenterPoint\": {\"X\": 2000, \"Y\": 0, \"Z\": 1100}, \"Width\": 1000, \"Height\": 2200, \"TopLevel\": 2200, \"WindowType\": 1}]}}"));

            var frame = wall.Beams("STELKOZIJN");
            Assert.Equal(3, frame.Count);
            Assert.Single(frame, Horizontal);
            Assert.Equal(2, wall.Beams("REGEL").Count(b => Horizontal(b) && Z(b) > 2200 && Z(b) < 2600));
            Assert.DoesNotContain(wall.Beams("RAVEELING"), Horizontal);
        }
    }
}
