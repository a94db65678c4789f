/*
 * Saves an assembly dimension setting through the drawing dashboard, then runs
 * Program.DimensionFrontView on the wall's component and checks the returned model: one plane, one
 * group along y, one set named after the setting. The set's points run over the studs at the top
 * plate's height. The second test passes a stud's ID with a projection rule to Program.Dimension
 * and expects null and the same work plane afterwards.
 */
using System;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using Tekla.Structures.ObjectDimensioningModel;
using TimberFrame.DashboardCode.DrawingControls.Models;
using TimberFrame.Example;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Tests.Dashboard;
using TimberFrame.Tests.Plugin;
using Xunit;

namespace TimberFrame.Tests.Dimensioning
{
    /// <summary>The dimensioning plug-in, found through MEF by the example host, on a wall the wall plug-in made.</summary>
    public class FrontViewDimensionTests
    {
        [Fact]
        public void StudsAreDimensionedAlongTheTopPlateWhenTheDashboardSettingsSayTop()
        {
            var dashboards = new Dashboards();
            var wall = dashboards.Wall;
            // The drawing dashboard saves the setting the plug-in reads.
            var drawingDashboard = dashboards.DrawingDashboard();
            drawingDashboard.AssemblyDimensionSetting.StanchionDimLineName = "studs";
            drawingDashboard.AssemblyDimensionSetting.StanchionSide = StanchionSide.Top;
            // Saved before DimensionFrontView, since the plug-in reads the stored setting, not the
            // dashboard's fields.
            drawingDashboard.SaveAssemblyDimensionSetting();

            var model = Program.DimensionFrontView(wall.Component);

            var group = Assert.Single(Assert.Single(model.DimensionedPlanes).DimensionsInPlane);
            Assert.Equal(1, group.Direction.Y);
            var set = Assert.Single(group.DimensionSets);
            Assert.Equal("studs", set.PresentationAttributes);
            // Each dimension's start plus the last one's end: n dimensions give n + 1 points.
            var points = set.Dimensions.Select(d => d.Start.Point).Concat(new[] { set.Dimensions.Last().End.Point }).ToList();
            // From the wall's start over the left face of each stud between the end studs to its end.
            var studs = wall.StudPositions(2700);
            // Dropping the first two and last two positions leaves the studs between the end
            // studs; taking 19 off each gives its left face.
            var faces = studs.Skip(2).Take(studs.Count - 4).Select(x => x - 19);
            // For this 6000 wall the expected x values run 0, each face in order, then 6000,
            // compared at one decimal.
            Assert.Equal(new[] { 0.0 }.Concat(faces).Concat(new[] { 6000.0 }), points.Select(p => Math.Round(p.X, 1)));
            var topPlate = wall.Objects.OfType<Beam>().Single(b => b.GetUserAttributeProperty<string>("TQ_DIM_NAME") == "TOP_TRACK");
            var bottomPlate = (Beam)wall.Objects.OfType<Beam>().First().GetAssembly().GetMainPart();
            // Each point's y is the top plate's height above the bottom plate, the assembly's main
            // part, to three decimals.
            Assert.All(points, p => Assert.Equal(topPlate.StartPoint.Z - bottomPlate.StartPoint.Z, p.Y, 3));
        }

        [Fact]
        public void AnIdThatIsNoAssemblyGivesNullAndKeepsTheWorkPlane()
        {
            var wall = new Wall(Wall.Rectangle(3000, 2700));
            var workPlane = new Model().GetWorkPlaneHandler().GetCurrentTransformationPlane();
            var rule = new ObjectProjectionRule();
            // A plane with axes x, z and −y, placed 100 along y.
            rule.Planes.Add(new ObjectProjectionPlane(new AffineTransform3(UnitVector3.UnitX, UnitVector3.UnitZ, -UnitVector3.UnitY, new Vector3(0, 0, 100))));

            // A stud's ID is not an assembly, so nothing is dimensioned.
            Assert.Null(Program.Dimension(wall.Beams("STIJL")[0].Identifier.ID, rule));
            // Same checks that the handler still holds the exact plane object it held before the
            // call.
            Assert.Same(workPlane, new Model().GetWorkPlaneHandler().GetCurrentTransformationPlane());
        }
    }
}
