/*
 * Each test follows the same pattern. A Dashboards helper builds a wall from an optional JSON
 * settings fragment, and the test may add objects or set the selection in the stub model. It then
 * calls one command on the view model from Dashboard(). The asserts read the stored settings
 * (Stored), the current model (Now) or the dashboard's own outputs such as BvxLogs and Progress.
 * The macro test drives the stub Operation through the XS_MACRO_DIRECTORY environment variable,
 * which the stub settings read.
 */
using System;
using System.IO;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.Operations;
using TimberFrame.DashboardCode.Controls.Creators.PhaseEqualizers.Models;
using TimberFrame.DashboardCode.MacroBuilders;
using TimberFrame.DashboardCode.TokenCreators.Models;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Models;
using Xunit;
using static TimberFrame.Tests.Dashboard.Dashboards;
using DrawingHandler = Tekla.Structures.Drawing.DrawingHandler;
using GADrawing = Tekla.Structures.Drawing.GADrawing;

namespace TimberFrame.Tests.Dashboard
{
    /// <summary>The dashboard's checks and bulk changes, run from its view model.</summary>
    public class DashboardTests
    {
        /// <summary>
        /// One random part runs 6000 mm along X at height 1000 with a cut profile. The test expects
        /// every cut it makes in the studs to pass the check, so only the stray cut below is
        /// reported.
        /// </summary>
        private const string CuttingBeam =
            "{\"General\": {\"RandomParts\": [{\"Name\": \"CUTTER\", \"NegativeEnd\": {\"X\": 0, \"Y\": 0, \"Z\": 1000}, \"PositiveEnd\": {\"X\": 6000, \"Y\": 0, \"Z\": 1000}, \"Profile\": \"20*20\", \"CutProfile\": \"20*20\", \"ObjectType\": 1}]}}";

        [Fact]
        public void TheCutCheckListsOnlyTheStudWhoseCutMissesIt()
        {
            var dashboards = new Dashboards(CuttingBeam);
            var studs = dashboards.Wall.Beams("STIJL");
            // A cut the user made for the first stud, a metre beside it.
            var stray = new Beam(new Point(1000, 0, 500), new Point(1500, 0, 500)) { Name = "CUTPART", Profile = { ProfileString = "20*20" }, Class = "BlOpCl" };
            stray.Insert();
            new BooleanPart { Father = studs[0], OperativePart = stray }.Insert();
            // Deleting the cutting part leaves the BooleanPart on the stud. The check must still
            // report the cut under the deleted part's GUID, as asserted below.
            stray.Delete();
            // All studs are selected, so the single log below shows that the check skips every
            // stud whose cuts are in order.
            Select(studs.ToArray());
            var dashboard = dashboards.Dashboard();

            dashboard.CheckCuts();

            // Exactly one log with exactly one fault operation means the cuts from the CUTTER part
            // raise nothing.
            var log = Assert.Single(dashboard.BvxLogs);
            Assert.Equal(studs[0].Identifier.GUID, log.FatherPartGuid);
            Assert.Equal(stray.Identifier.GUID, Assert.Single(log.FaultOperations).Guid);
            // A progress of 100 shows that the command ran over the whole selection.
            Assert.Equal(100, dashboard.Progress);
        }

        [Fact]
        public void ThePhaseEqualizerGivesEveryPartItsAssemblysPhaseAndTheMainPartItsStartNumber()
        {
            // Phase 2 is inserted before the dashboard is built so that the SelectedPhase in the
            // settings names a phase that exists in the model.
            new Phase(2, "Phase 2", "", 0).Insert();
            var dashboards = new Dashboards("{\"General\": {\"SelectedPhase\": {\"Name\": \"Phase 2\", \"Phase\": {\"PhaseNumber\": 2, \"PhaseName\": \"Phase 2\"}}}}");
            var assembly = dashboards.Wall.Beams("REGEL")[0].GetAssembly();
            var main = (Part)assembly.GetMainPart();
            var stud = dashboards.Wall.Beams("STIJL").First(s => s.Identifier.ID != main.Identifier.ID);
            // This stud is moved to phase 1, so the assert on PHASE below only passes if the
            // equalizer changes it back.
            stud.SetPhase(new Phase(1));
            var dashboard = dashboards.Dashboard();
            dashboard.PhaseEqualizerData = new PhaseEqualizerData { StartNumber = 1000 };

            dashboard.EqualizePhases();

            // Select reloads the part from the model, so the assert reads what the equalizer wrote
            // and not the copy taken before the command.
            main.Select();
            // With StartNumber 1000 and phase 2 the main part gets 2000. The stud's unchanged 1
            // below shows that only the main part is renumbered.
            Assert.Equal(2000, main.PartNumber.StartNumber);
            // Every part in the model, including the stud set to phase 1 above, must carry phase 2
            // in its PHASE user attribute.
            Assert.All(dashboards.Now.Objects.OfType<Part>(), part => Assert.Equal(2, part.GetUserAttributeProperty<int>("PHASE")));
            // The other parts keep their start numbers unless asked.
            stud.Select();
            Assert.Equal(1, stud.PartNumber.StartNumber);
        }

        [Fact]
        public void RemovingConstructionObjectsLeavesTheWall()
        {
            var dashboards = new Dashboards();
            var point = new ControlPoint(new Point(0, 0, 3000));
            var line = new ControlLine(new LineSegment(new Point(0, 0, 3000), new Point(6000, 0, 3000)), false);
            point.Insert();
            line.Insert();

            dashboards.Dashboard().RemoveConstructionObjects();

            // Select returns false for an object that is no longer in the model.
            Assert.False(point.Select());
            Assert.False(line.Select());
            // Now holds as many objects as the wall, so only the two construction objects were
            // removed and nothing of the wall.
            Assert.Equal(dashboards.Wall.Objects.Count, dashboards.Now.Objects.Count);
        }

        [Fact]
        public void TokensEditTheSettingsOfTheSelectedWallsAndRunThemAgain()
        {
            var dashboards = new Dashboards();
            Select(dashboards.Wall.Component);
            var dashboard = dashboards.Dashboard();
            dashboard.TokenSetting.Tokens.Add(new FrameToken { Attribute = "General.Frame.Material", Value = "C24" });
            // The token value is parsed as a count times a distance: "2*600.5 1200" gives 600.5,
            // 600.5 and 1200, as asserted below.
            dashboard.TokenSetting.Tokens.Add(new FrameToken { Attribute = "General.Frame.MiddleStanchionDistances", Value = "2*600.5 1200" });

            dashboard.UpdateTokens();

            Assert.Equal("C24", dashboards.Stored.General.Frame.Material);
            Assert.Equal(new[] { 600.5, 600.5, 1200 }, dashboards.Stored.General.Frame.MiddleStanchionDistances);
            // Every STIJL beam in the current model has C24, so the wall was run again with the
            // edited settings and not only stored.
            Assert.Equal(new[] { "C24" }, Materials(dashboards.Now, "STIJL"));
        }

        [Fact]
        public void TheFrameUpdaterGivesEveryFrameMemberTheChosenProfileHeight()
        {
            var dashboards = new Dashboards();
            Select(dashboards.Wall.Component);
            var dashboard = dashboards.Dashboard();
            dashboard.FrameData.DefaultProfileHeight = 170;

            dashboard.UpdateFrames();

            Assert.Equal(170, dashboards.Stored.General.Frame.BottomQ.Height);
            // Every REGEL beam is rebuilt with the new height in its profile string.
            Assert.All(dashboards.Now.Beams("REGEL"), b => Assert.Equal("38*170", b.Profile.ProfileString));
            Assert.Equal(100, dashboard.Progress);
        }

        [Fact]
        public void TheOpeningUpdaterStoresTheChosenAdjustmentFrameAndDaySideOfEveryOpening()
        {
            // One opening is given so that the updater has an opening to store the adjustment
            // frame and day side into.
            var dashboards = new Dashboards("{\"General\": {\"Openings\": [{\"CenterPoint\": {\"X\": 3000, \"Y\": 0, \"Z\": 1400}, \"Width\": 1210, \"Height\": 1210, \"TopLevel\": 2100}]}}");
            Select(dashboards.Wall.Component);
            var dashboard = dashboards.Dashboard();
            dashboard.OpeningData.AdjustmentBeamQ.Material = "MERANTI";
            dashboard.OpeningData.DaySideQ.Material = "MDF";

            dashboard.UpdateOpenings();

            var opening = dashboards.Stored.General.Openings.Single();
            // One tuple compares both materials, one from the adjustment frame and one from the
            // day side.
            Assert.Equal(("MERANTI", "MDF"), (opening.AdjustmentFrame.LeftQ.Material, opening.DaySide.TopQ.Material));
        }

        [Fact]
        public void ThePlateUpdaterChangesOnlyTheChosenLayers()
        {
            var dashboards = new Dashboards();
            Select(dashboards.Wall.Component);
            var dashboard = dashboards.Dashboard();
            // Only the first outside layer is chosen. The inside material is set as well, so that
            // the assert below can show that an unchosen layer stays unchanged.
            dashboard.PlateData.FirstOutsideLayer = true;
            dashboard.PlateData.OutsidePlate.PlateQ.Material = "OSB3";
            dashboard.PlateData.InsidePlate.PlateQ.Material = "GIPS";

            dashboard.UpdatePlates();

            Assert.Equal("OSB3", dashboards.Stored.General.Frame.OutsidePlates[0].PlateQ.Material);
            Assert.DoesNotContain(dashboards.Stored.General.Frame.InsidePlates, p => p.PlateQ.Material == "GIPS");
            // The current model must hold a rebuilt PLAAT plate with the new material.
            Assert.Contains(dashboards.Now.Objects.OfType<ContourPlate>(), p => p.Name == "PLAAT" && p.Material.MaterialString == "OSB3");
        }

        [Fact]
        public void TheAnchorLineUpdaterAddsTheLinesAndGivesEveryAnchorTheChosenProfile()
        {
            var dashboards = new Dashboards();
            Select(dashboards.Wall.Component);
            var dashboard = dashboards.Dashboard();
            var line = AnchorLine.GetDefault();
            line.NegativeEnd = new Tekla.Common.Geometry.Vector3(0, 0, 0);
            // The line runs along the 6000 mm foot of the wall at height 0.
            line.PositiveEnd = new Tekla.Common.Geometry.Vector3(6000, 0, 0);
            dashboard.AnchorData.AnchorLines.Add(line);
            dashboard.AnchorData.AnchorBeamQ.Profile = "D12";

            dashboard.UpdateAnchorLines();

            Assert.Equal("D12", dashboards.Stored.General.AnchorLines.Single().DefaultAnchorQ.Profile);
            // The anchors are found as Brep objects named ANKER in the rebuilt model.
            Assert.Contains(dashboards.Now.Objects.OfType<Brep>(), b => b.Name == "ANKER" && b.Profile.ProfileString == "D12");
        }

        /// <summary>
        /// The dashboard's macro commands end in MacroBuilder.Run, which writes the file and names a
        /// WPF message box (for a failed write), so it does not run under Mono. Its parts run here:
        /// the step's lines, written as Run writes them into the macro folder, and the run of that
        /// file under the name Run gives it, with and without an open drawing.
        /// </summary>
        [Fact]
        public void AMacroStepIsRunFromTheMacroFolderWithOrWithoutAnOpenDrawing()
        {
            // A fresh folder per run keeps the macro file from any earlier run out of this test.
            var folder = Path.Combine(Path.GetTempPath(), "TimberFrameTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The stub RunMacro takes the first folder of this variable as the macro folder.
            Environment.SetEnvironmentVariable("XS_MACRO_DIRECTORY", folder);
            var step = new MacroBuilder().NumberModel();
            File.WriteAllText(Path.Combine(folder, "macro_07.cs"), step.ToString());
            var drawing = new GADrawing("standard");
            drawing.Insert();
            // Operation.Macros is static and kept across tests, so only the entries added after
            // this count are compared.
            var before = Operation.Macros.Count;

            // The stub looks for the name inside the "modeling" folder, and the ".." leads back
            // out of it. Path.GetFullPath resolves the name to the file written above, so the run
            // succeeds.
            step.RunMacro("..\\macro_07.cs");
            // With the drawing active, the second run starts from "drawings" instead. The ".."
            // gives the same file, as the two equal paths in the assert show.
            new DrawingHandler().SetActiveDrawing(drawing, false);
            step.RunMacro("..\\macro_07.cs");
            // Closing the drawing again keeps later runs from starting in the "drawings" folder.
            new DrawingHandler().CloseActiveDrawing(true);

            Assert.Equal(new[] { Path.Combine(folder, "macro_07.cs"), Path.Combine(folder, "macro_07.cs") }, Operation.Macros.Skip(before));
            // The numbering step writes the akit callback for numbering the full model as its
            // first line.
            Assert.StartsWith("akit.Callback(\"acmd_partnumbers_all\", \"full\", \"main_frame\");", step.ToString());
        }
    }
}
