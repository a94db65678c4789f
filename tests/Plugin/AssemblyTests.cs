/*
 * Builds walls from General settings and reads back what the plug-in writes on the wall's assembly
 * and parts, and the insulation plates it creates. WallAssembly reaches the assembly through a
 * REGEL beam. Number reads a numeric user property and fails the test, with the property's name as
 * the message, when the property is missing.
 */
using System;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using Xunit;
using static TimberFrame.Tests.Plugin.Wall;

namespace TimberFrame.Tests.Plugin
{
    /// <summary>The wall's assembly and what the plug-in writes on it and on its parts; insulation.</summary>
    public class AssemblyTests
    {
        /// <summary>
        /// First() throws if there is no REGEL beam. Because every part shares the one assembly,
        /// any REGEL beam leads to it.
        /// </summary>
        private static Assembly WallAssembly(Wall wall) => wall.Beams("REGEL").First().GetAssembly();

        private static double Number(ModelObject modelObject, string name)
        {
            // Starting from a double selects the double overload of GetUserProperty.
            var value = 0.0;
            // GetUserProperty returns false when the property is missing, and the failure message
            // then names it.
            Assert.True(modelObject.GetUserProperty(name, ref value), name);
            return value;
        }

        [Fact]
        public void AssemblyCarriesSizesAreasTimberPercentageAndRc()
        {
            var wall = General("{\"Openings\": [{\"CenterPoint\": {\"X\": 3000, \"Y\": 0, \"Z\": 1400}, \"Width\": 1210, \"Height\": 1210, \"TopLevel\": 2100}]}");

            var assembly = WallAssembly(wall);
            Assert.Equal(6000, Number(assembly, "UDA_LENGTH"));
            Assert.Equal(2700, Number(assembly, "UDA_HEIGHT"));
            // 6000 by 2700 mm gives 16.2 square metres, compared to two decimal places.
            Assert.Equal(16.2, Number(assembly, "UDA_GROSS_AREA"), 2);
            // Less the opening with its frame, 1268 square.
            Assert.Equal(16.2 - 1.268 * 1.268, Number(assembly, "UDA_NET_AREA"), 2);
            var percentage = Number(assembly, "UDA_PERCENTAGE");
            // Keeping the percentage between 15 and 16 pins the interpolation below to those two
            // table entries.
            Assert.InRange(percentage, 15, 16);
            // Rc interpolated between the table's entries either side: 3.7 at 15 and 3.9 at 16 percent.
            Assert.Equal(3.7 + 0.2 * (percentage - 15), Number(assembly, "UDA_RC_VALUE"), 2);
        }

        [Fact]
        public void AssemblyTakesItsNameAttributesAndPhase()
        {
            // LEVEL has type 1 and WEIGHT has type 2. The comma-decimal "12,5" is expected back as
            // 12.5.
            var wall = General("{\"SelectedPhase\": {\"Name\": \"Phase 2\", \"Phase\": {\"PhaseNumber\": 2, \"PhaseName\": \"Phase 2\"}}, " +
                "\"AssemblyProperty\": {\"AssemblyName\": \"WAND\", \"AssemblyPrefix\": \"WA\", \"AssemblyNumber\": 3, " +
                "\"UserDefinedAttributes\": [{\"Name\": \"INSIDE_TOP\", \"Value\": \"gips\"}, {\"Name\": \"LEVEL\", \"Type\": 1, \"Value\": \"2\"}, {\"Name\": \"WEIGHT\", \"Type\": 2, \"Value\": \"12,5\"}], " +
                "\"RemovedUserDefinedAttributes\": [{\"Name\": \"OUTSIDE_TOP\"}]}}");

            var assembly = WallAssembly(wall);
            Assert.Equal("WAND", assembly.Name);
            Assert.Equal("WA", assembly.AssemblyNumber.Prefix);
            Assert.Equal("gips", assembly.GetUserAttributeProperty<string>("INSIDE_TOP"));
            Assert.Equal(2, Number(assembly, "LEVEL"));
            Assert.Equal(12.5, Number(assembly, "WEIGHT"));
            // OUTSIDE_TOP is listed as removed, so it reads back as an empty string.
            Assert.Equal("", assembly.GetUserAttributeProperty<string>("OUTSIDE_TOP"));
            // Every part is compared against the wall's assembly by identifier.
            Assert.All(wall.Objects.OfType<Part>(), part => Assert.Equal(assembly.Identifier.ID, part.GetAssembly().Identifier.ID));
            // Every part carries phase number 2, taken from SelectedPhase.
            Assert.All(wall.Objects.OfType<Part>(), part => Assert.Equal(2, Number(part, "PHASE")));
        }

        [Fact]
        public void InsulationFillsEveryBayBetweenTheStudsInTwoLayers()
        {
            var wall = General("{\"Insulation\": {\"Create\": true, \"CreateSecond\": true}}");

            // Grouping the insulation plates by the rounded Y of their first contour point gives
            // one group per layer.
            var layers = wall.Objects.OfType<ContourPlate>().Where(p => p.Name == "ISOLATIE")
                .Select(p => p.Contour.ContourPoints.Cast<Point>().ToList())
                .GroupBy(c => Math.Round(c[0].Y)).OrderBy(g => g.Key).ToList();
            Assert.Equal(new[] { 0.0, 100 }, layers.Select(l => l.Key));
            // Each layer has ten plates, one for each bay between the studs.
            Assert.All(layers, l => Assert.Equal(10, l.Count()));
            // One first-layer plate spans X 76 to 581 and reaches up to Z 2662.
            Assert.Contains(layers[0], c => Math.Round(c.Min(p => p.X), 1) == 76 && Math.Round(c.Max(p => p.X), 1) == 581 && Math.Round(c.Max(p => p.Z)) == 2662);
        }
    }
}
