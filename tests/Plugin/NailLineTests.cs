using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Xunit;

namespace TimberFrame.Tests.Plugin
{
    public class NailLineTests
    {
        [Fact]
        public void NailLinesRunOnTheMarkedPlatesTrimmedByTheirOwnOffsets()
        {
            var wall = new Wall(Wall.Rectangle(6000, 2700, "{\"General\": {\"Frame\": {\"OutsidePlates\": [{\"CreateNailLines\": true}], \"InsidePlates\": [{\"CreateNailLines\": true}]}, " +
                "\"NailLineInside\": {\"HorizontalLineStartOffset\": 10, \"HorizontalLineEndOffset\": 10, \"VerticalLineStartOffset\": 40, \"VerticalLineEndOffset\": 60}}}"));

            var lines = wall.Beams("NAIL_LINE").Select(b => b.GetCenterLine(false).Cast<Point>().ToList()).ToList();
            List<List<Point>> Side(bool inside) => lines.Where(l => l[0].Y > 70 == inside).ToList();
            bool Vertical(List<Point> l) => Math.Abs(l[0].X - l[1].X) < 0.1;
            // Four plates a side, a line along the bottom and top plate on each, and one along each nailed stud.
            Assert.Equal(Side(false).Count, Side(true).Count);
            Assert.Equal(10, Side(true).Count(l => !Vertical(l)));
            // Outside: 25 off both ends of the plate; inside: 40 at the start and 60 at the end.
            Assert.All(Side(false).Where(Vertical), l => Assert.Equal((25.0, 2675.0), (Math.Round(l.Min(p => p.Z), 1), Math.Round(l.Max(p => p.Z), 1))));
            Assert.All(Side(true).Where(Vertical), l => Assert.Equal((50.0, 2630.0), (Math.Round(l.Min(p => p.Z), 1), Math.Round(l.Max(p => p.Z), 1))));
        }
    }
}
