using System;
using System.Linq;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using Xunit;
using static TimberFrame.Tests.Plugin.Wall;

namespace TimberFrame.Tests.Plugin
{
    /// <summary>Split bottom edges, hidden studs beside openings, cuts on copies and the UDAs of loose parts.</summary>
    public class SlipTests
    {
        [Fact]
        public void BothPiecesOfASplitBottomEdgeLieInTheFrameAndGetTheirSlot()
        {
            var wall = new Wall(Rectangle(9000, 2700, "{\"General\": {\"Slot\": {\"Create\": true}, " +
                "\"Frame\": {\"MaxLength\": 7700, \"BottomEdgeQ\": {\"Create\": true}}}}"));

            var pieces = wall.Beams("REGEL").Where(b => b.Profile.ProfileString == "38*110").ToList();
            Assert.Equal(new[] { 1300.0, 7700 }, pieces.Select(p => Math.Abs(Line(p)[1].X - Line(p)[0].X)).OrderBy(l => l));
            Assert.All(pieces, p => Assert.Equal(85, Line(p)[0].Y));
            Assert.All(pieces, p => Assert.Single(wall.Objects.OfType<BooleanPart>(), c => c.Father.Identifier.ID == p.Identifier.ID));
        }

        [Fact]
        public void HidingStudOneBesideAnOpeningHidesTheFirstStud()
        {
            var wall = General("{\"Frame\": {\"PlateSplitType\": 0, \"HideStanchionsByNumber\": [1]}, " +
                $"\"Openings\": [{{\"CenterPoint\": {Vector(4500, 1400)}, \"Width\": 1210, \"Height\": 1210, \"TopLevel\": 2100}}]}}");

            var studs = wall.StudPositions(2700);
            Assert.DoesNotContain(600.0, studs);
            Assert.Contains(1200.5, studs);
            Assert.Contains(1801.0, studs);
        }

        [Fact]
        public void ACutCopiedWithItsPartKeepsItsPlane()
        {
            var wall = General("{\"RandomParts\": [{" +
                $"\"NegativeEnd\": {Vector(1000, 500)}, \"PositiveEnd\": {Vector(2000, 500)}, \"VerticalCopyDirection\": 3, \"VerticalDistances\": [800], " +
                $"\"CutOperations\": [{{\"StartPoint\": {Vector(1500, 0)}, \"EndPoint\": {Vector(1500, 2700)}, \"ThirdPoint\": {{\"X\": 1500, \"Y\": 100, \"Z\": 2700}}, \"CutType\": 2}}]}}]}}");

            var cuts = wall.Objects.OfType<CutPlane>().ToList();
            Assert.Equal(new[] { 0.0, 800 }, cuts.Select(c => c.Plane.Origin.Z).OrderBy(z => z));
            Assert.All(cuts, c => Assert.Equal((0.0, 1.0, 0.0), (Math.Round(c.Plane.AxisY.GetNormal().X, 3), Math.Round(c.Plane.AxisY.GetNormal().Y, 3), Math.Round(c.Plane.AxisY.GetNormal().Z, 3))));
        }

        [Fact]
        public void LooseBeamsTheirCopiesContoursAndPolyPartsGetTheirAttributes()
        {
            const string uda = "\"UserDefinedAttributes\": [{\"Name\": \"COMMENT\", \"Type\": 0, \"Value\": \"loose\"}]";
            var wall = General("{" +
                $"\"RandomParts\": [{{\"NegativeEnd\": {Vector(1000, 500)}, \"PositiveEnd\": {Vector(2000, 500)}, \"VerticalCopyDirection\": 3, \"VerticalDistances\": [800], {uda}}}], " +
                $"\"RandomContours\": [{{\"Points\": [{Vector(4000, 500)}, {Vector(4500, 500)}, {Vector(4500, 1000)}], {uda}}}], " +
                $"\"RandomPolyParts\": [{{\"Profile\": \"50*50\", \"Points\": [{Vector(500, 2000)}, {Vector(1500, 2000)}, {Vector(1500, 2400)}], {uda}}}]}}");

            var parts = wall.Objects.OfType<Part>().Where(p => p.Name == "RANDOM").ToList();
            Assert.Equal(4, parts.Count);
            Assert.All(parts, p => Assert.Equal("loose", p.GetUserAttributeProperty<string>("COMMENT")));
        }
    }
}
