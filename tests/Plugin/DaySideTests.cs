/*
 * Builds a 6000 by 2700 wall with one window whose reveals are contour plates and whose top reveal
 * is widened to 30. It then checks where the upright reveal plates begin and end.
 */
using System;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Xunit;

namespace TimberFrame.Tests.Plugin
{
    public class DaySideTests
    {
        [Fact]
        public void ContourRevealSidesStopAtTheTopAndBottomReveals()
        {
            // A top reveal 30 wide, the bottom one 10 (the default).
            var wall = new Wall(Wall.Rectangle(6000, 2700, "{\"General\": {\"Openings\": [{\"CenterPoint\": {\"X\": 3000, \"Y\": 0, \"Z\": 1400}, " +
                "\"Width\": 1210, \"Height\": 1210, \"TopLevel\": 2100, \"WindowFrame\": {\"DaySide\": {\"CreateAsContour\": true, \"TopQ\": {\"Width\": 30, \"IsManuallyChanged\": true}}}}]}}"));

            var reveals = wall.Objects.OfType<ContourPlate>().Where(p => p.Name == "DAGKANT")
                .Select(p => p.Contour.ContourPoints.Cast<Point>().ToList()).ToList();
            Assert.Equal(4, reveals.Count);
            // Reveals less than 1 wide in X are the upright left and right ones. The top and
            // bottom reveals are the other two.
            var sides = reveals.Where(r => r.Max(p => p.X) - r.Min(p => p.X) < 1).ToList();
            Assert.Equal(2, sides.Count);
            // The window's reveal outline runs from 883 to 2107.
            Assert.All(sides, s => Assert.Equal((893.0, 2077.0), (Math.Round(s.Min(p => p.Z), 1), Math.Round(s.Max(p => p.Z), 1))));
        }
    }
}
