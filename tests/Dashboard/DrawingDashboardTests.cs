/*
 * Places the wall, adds a grid, and makes a general-arrangement drawing showing both, active. It
 * then runs a drawing-dashboard action and closes the drawing with saving before reading its sheet
 * back. Dimension sets are compared as rounded point tuples. Detail drawings are found by counting
 * the drawing list before the action and taking those listed after. Dimension settings are checked
 * by serialising the dashboard's DimensionSubSetting to JSON and handing it to a second
 * dashboard's load handler.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Tekla.Structures.Drawing;
using Tekla.Structures.Geometry3d;
using TimberFrame.DashboardCode.DrawingControls.Models;
using TimberFrame.DashboardCode.DrawingControls.SubSettings;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using Xunit;
using static TimberFrame.Tests.Dashboard.Dashboards;
using Beam = Tekla.Structures.Model.Beam;
using ModelGrid = Tekla.Structures.Model.Grid;
using ModelPart = Tekla.Structures.Model.Part;

namespace TimberFrame.Tests.Dashboard
{
    /// <summary>The drawing dashboard on the open drawing, and the detail drawings of the selected beams.</summary>
    public class DrawingDashboardTests
    {
        /// <summary>A plan drawing of the wall and a grid (1 2 3 at x -400, 3000, 6800; A B at y 0, 4000), opened.</summary>
        private static GADrawing OpenPlan(Dashboards dashboards)
        {
            // Three numbered lines (at x -400, 3000 and 6800) and two lettered ones (at y 0 and
            // 4000) give the frame and grid dimensions below their crossings.
            var grid = new ModelGrid { CoordinateX = "-400 3000 6800", LabelX = "1 2 3", CoordinateY = "0 4000", LabelY = "A B" };
            grid.Insert();
            var drawing = new GADrawing("standard") { Name = "Plan" };
            drawing.Insert();
            // The collection initializer appends the grid after the wall's parts, so the view
            // shows both.
            var shown = new ArrayList(dashboards.Wall.Objects.OfType<ModelPart>().ToList()) { grid };
            new View(drawing.GetSheet(), new CoordinateSystem(), new CoordinateSystem(), shown, "standard").Insert();
            // The dashboard's dimension actions work on the active drawing, so the plan is made
            // active before they run.
            new DrawingHandler().SetActiveDrawing(drawing, false);
            return drawing;
        }

        private static List<StraightDimensionSet> DimensionSets(Drawing drawing) => Objects(drawing).OfType<StraightDimensionSet>().ToList();

        /// <summary>
        /// Points are rounded to whole millimetres, so tiny offsets in placed points do not break
        /// equality; value tuples compare element by element.
        /// </summary>
        private static (double, double, double)[] Points(StraightDimensionSet set) =>
            set.Points.Select(p => (System.Math.Round(p.X), System.Math.Round(p.Y), System.Math.Round(p.Z))).ToArray();

        [Fact]
        public void FrameDimensionsRunAlongTheBottomTrackWithTheGridCrossingsInside()
        {
            var dashboards = new Dashboards();
            var drawing = OpenPlan(dashboards);
            // The bottom track is the only REGEL beam whose TQ_MAIN_TRACK attribute reads
            // "TRUE_0"; Single fails on none or several.
            var track = dashboards.Wall.Beams("REGEL").Single(b => b.GetUserAttributeProperty<string>("TQ_MAIN_TRACK") == "TRUE_0");

            dashboards.DrawingDashboard().CreateGeneralDrawingDimension();
            // Closing with save true stores the inserted dimension sets before Objects reads the
            // sheet.
            new DrawingHandler().CloseActiveDrawing(true);

            var set = Assert.Single(DimensionSets(drawing));
            // Every expected point lies on the track's line, so only x varies: for example (0, y,
            // z) and (6000, y, z) are the track's ends.
            var (y, z) = (System.Math.Round(track.StartPoint.Y), System.Math.Round(track.StartPoint.Z));
            // The ends of the track, then the grid lines it crosses or ends within 500 of: 1 and 2, not 3.
            Assert.Equal(new[] { (0.0, y, z), (6000, y, z), (-400, y, z), (3000, y, z) }, Points(set));
            // The set stands 300 off the track and uses the "standard" attribute file.
            Assert.Equal((300.0, "standard"), (set.Distance, set.Attributes.Name));
        }

        [Fact]
        public void GridDimensionsGoAlongTheNumberedAndTheLetteredLines()
        {
            var dashboards = new Dashboards();
            var drawing = OpenPlan(dashboards);

            dashboards.DrawingDashboard().CreateGridDimension();
            new DrawingHandler().CloseActiveDrawing(true);

            var sets = DimensionSets(drawing);
            // One set for the numbered lines and one for the lettered lines.
            Assert.Equal(2, sets.Count);
            // The numbered lines at their start (y 0), the lettered ones at their end (x 6800).
            Assert.Equal(new[] { (-400.0, 0.0, 0.0), (3000, 0, 0), (3000, 0, 0), (6800, 0, 0) }, Points(sets[0]));
            Assert.Equal(new[] { (6800.0, 0.0, 0.0), (6800, 4000, 0) }, Points(sets[1]));
            // The numbered-line set points up along y and stands 600 off its points.
            Assert.Equal((0.0, 1.0, 600.0), (sets[0].UpVector.X, sets[0].UpVector.Y, sets[0].Distance));
        }

        [Fact]
        public void DimensionSettingsAreSavedAndLoaded()
        {
            var dashboards = new Dashboards();
            var drawingDashboard = dashboards.DrawingDashboard();
            // Frame, grid and assembly settings are changed here and must all come back through
            // one loaded setting.
            drawingDashboard.FrameDimension.Distance = 450;
            drawingDashboard.GridDimension.Setting = "grid";
            drawingDashboard.AssemblyDimensionSetting.StanchionSide = StanchionSide.Top;

            drawingDashboard.DimensionPreviewSave();
            drawingDashboard.SaveAssemblyDimensionSetting();

            // The save/load panel writes the setting as JSON and hands it back when it is loaded.
            var saved = JsonConvert.SerializeObject(drawingDashboard.DimensionSubSetting);
            var next = dashboards.DrawingDashboard();
            // The deserialised object goes through the same event arguments the save/load panel
            // raises on load.
            next.DimensionSettingChanged(new SubSaveLoadPanelControlEventArgs { Object = JsonConvert.DeserializeObject<DimensionSubSetting>(saved) });
            Assert.Equal((450.0, "grid"), (next.FrameDimension.Distance, next.GridDimension.Setting));
            Assert.Equal(StanchionSide.Top, next.AssemblyDimensionSetting.StanchionSide);
        }

        [Fact]
        public void OneDetailDrawingIsMadePerDetailNumberOfTheSelectedBeams()
        {
            // One detail line with details A, B and A; the repeated A must still yield only one
            // drawing.
            var dashboards = new Dashboards("{\"General\": {\"DetailLines\": [{\"DetailLineLocation\": 0, \"Distances\": [1000, 1000], " +
                "\"Details\": [{\"DetailNumber\": \"A\"}, {\"DetailNumber\": \"B\"}, {\"DetailNumber\": \"A\"}]}]}}");
            var labels = dashboards.Wall.Beams("DETAILLABEL");
            // STIJL beams are selected along with the labels, yet only the two detail numbers
            // produce drawings.
            Select(labels.Concat(dashboards.Wall.Beams("STIJL")).ToArray());
            // Drawings listed after the earlier count are taken as the new ones.
            var before = Drawings().Count;

            dashboards.DetailDrawings().CreateDrawing();

            var made = Drawings().Skip(before).ToList();
            Assert.Equal(new[] { "Detail [A]", "Detail [B]" }, made.Select(d => d.Name));
            // Two labels carry A; the drawing's single part must be the first of them.
            var first = labels.First(l => l.GetUserAttributeProperty<string>("DET_NUMBER") == "A");
            var view = (View)Assert.Single(Objects(made[0]), o => o is View);
            // The view is named after the detail number and drawn at scale 2.
            Assert.Equal(("Detail-A", 2.0), (view.Name, view.Attributes.Scale));
            Assert.Equal(first.Identifier.ID, Assert.Single(Objects(made[0]).OfType<Part>()).ModelIdentifier.ID);
            // Creating the detail drawings leaves no drawing active.
            Assert.Null(new DrawingHandler().GetActiveDrawing());
        }

        /// <summary>
        /// Copies the enumerator into a list so it can be counted and skipped into.
        /// </summary>
        private static List<Drawing> Drawings()
        {
            var drawings = new List<Drawing>();
            var enumerator = new DrawingHandler().GetDrawings();
            while (enumerator.MoveNext())
            {
                drawings.Add(enumerator.Current);
            }

            return drawings;
        }

        /// <summary>
        /// Every object on the sheet, views and parts alike, collected so callers can filter it
        /// more than once.
        /// </summary>
        private static List<DrawingObject> Objects(Drawing drawing)
        {
            var objects = new List<DrawingObject>();
            var enumerator = drawing.GetSheet().GetAllObjects();
            while (enumerator.MoveNext())
            {
                objects.Add(enumerator.Current);
            }

            return objects;
        }
    }
}
