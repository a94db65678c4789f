using System;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Xunit;

namespace TimberFrame.Tests.Plugin
{
    public class InsideSplitLineTests
    {
        private static string SplitLine(double x) =>
            $"{{\"NegativeEnd\": {Wall.Vector(x, 0)}, \"PositiveEnd\": {Wall.Vector(x, 2600)}, \"StanchionPosition\": 1}}";

        [Fact]
        public void ManualSplitLinesWithWideGapsGiveEveryPlateOfTheLayer()
        {
            var wall = new Wall(Wall.Rectangle(7200, 2600,
                $"{{\"General\": {{\"Frame\": {{\"InsidePlates\": [{{\"ManualSplitLines\": true, \"SplitLines\": [{SplitLine(2000)}, {SplitLine(3000)}]}}]}}}}}}"));

            var plates = wall.Objects.OfType<ContourPlate>().Where(p => p.Material.MaterialString == "DURELIS_P5")
                .Select(p => p.Contour.ContourPoints.Cast<Point>().ToList())
                .Select(c => (Math.Round(c.Min(q => q.X), 1), Math.Round(c.Max(q => q.X), 1)))
                .OrderBy(r => r.Item1).ToList();
            // Split SplitLineOffset (1) apart at each line; the gaps wider than a plate are split at
            // the nearest line again, and its 0.5 slivers are no plates.
            Assert.Equal(new[] { (0.0, 1999.5), (2000.5, 2999.5), (3000.5, 7200.0) }, plates);
        }
    }
}
