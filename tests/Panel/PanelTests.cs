/*
 * Exercises the panel's startup feature on a mode change, and the panel opened for a selected
 * wall. The first case builds a model folder with database files, loads the panel and the feature
 * into a new host and sends a mode change. It then checks which files remain, which lines are left
 * and the backup that was made. The other cases open a wall, show the section views and use
 * ModifyFeature activation and refresh to check which sections get the wall, which manipulators
 * appear and what labels are drawn.
 */
using System;
using System.IO;
using System.Linq;
using Fusion;
using Tekla.Structures.Ui.WpfKit.Features;
using TimberFrame.PanelCode;
using TimberFrame.PanelCode.Controls;
using TimberFrame.PanelCode.SubControls.GeneralControls;
using TimberFrame.PanelCode.SubControls.OpeningControls;
using TimberFrame.PluginCode.DirectModification.Features;
using TimberFrame.PluginCode.DirectModification.Manipulators.FrameManipulators;
using TimberFrame.PluginCode.DirectModification.Manipulators.OpeningManipulators;
using TimberFrame.Tests.DirectModification;
using Xunit;

namespace TimberFrame.Tests.Panel
{
    /// <summary>The panel's feature: a mode change, and the panel opened for a selected wall.</summary>
    public class PanelTests
    {
        /// <summary>
        /// The settings give one opening of 1210 by 1210 centred at X 3000, Z 1400;
        /// DetailAndNailLineTests reuses them.
        /// </summary>
        public const string Window =
            "{\"General\": {\"Openings\": [{\"CenterPoint\": {\"X\": 3000, \"Y\": 0, \"Z\": 1400}, \"Width\": 1210, \"Height\": 1210, \"TopLevel\": 2100}]}}";

        /// <summary>
        /// The delegate's name and signature pick the message that Invoke sends to the loaded
        /// features.
        /// </summary>
        private delegate void Shell_OnModeChanged(TsMode mode);

        [Fact]
        public void AModeChangeOutsideOperativeModeDropsTheStaleFileAndCutsTheOthersToTheirLastThreeLinesAfterABackup()
        {
            // A GUID-named temp folder keeps each run's model files apart.
            var model = Path.Combine(Path.GetTempPath(), "TimberFrameTests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TEKLA_MODEL_PATH", model);
            var folder = Path.Combine(model, "BritemexDatabase", "Britemex_Timber_Frame");
            // This existing backup folder is expected to be gone afterwards, replaced by exactly
            // one new backup folder.
            Directory.CreateDirectory(Path.Combine(folder, "backup_20200101000000"));
            // This .db file is expected to be deleted, leaving wall.db as the only file.
            File.WriteAllLines(Path.Combine(folder, "00000000-0000-0000-0000-000000000000.db"), new[] { "stale" });
            // Five lines: after the run only the last three stay, while the backup keeps all five.
            File.WriteAllLines(Path.Combine(folder, "wall.db"), new[] { "1", "2", "3", "4", "5" });
            // Clearing the features means only the two loaded below receive the message.
            App.Current.Features.Clear();
            var host = new Host();
            var panel = new DirectModification.Panel();
            host.Load(panel);
            host.Load(new StartUpFeature());

            // The mode change is sent as Modeling.
            host.Invoke<Shell_OnModeChanged>(m => m(TsMode.Modeling));

            Assert.Equal(new[] { "wall.db" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            Assert.Equal(new[] { "3", "4", "5" }, File.ReadAllLines(Path.Combine(folder, "wall.db")));
            var backup = Assert.Single(Directory.GetDirectories(folder));
            Assert.NotEqual("backup_20200101000000", Path.GetFileName(backup));
            Assert.Equal(5, File.ReadAllLines(Path.Combine(backup, "wall.db")).Length);
            // The only call made on the panel is the one that sets the tab visible, with the
            // feature's view name.
            Assert.Equal(("Panels_SetIsTabVisible", (object)StartUpFeature.VIEW_NAME), panel.Calls.Single());
            Assert.Null(StartUpFeature.License);
        }

        [Fact]
        public void SelectingAWallOpensThePanelOnTheGeneralSectionWithTheOutlineHandles()
        {
            var panel = new OpenPanel(Window);
            // Showing the views first creates their view models, so activation can reach them.
            var overlay = (EmptyMainControlViewModel)panel.Host.Show(StartUpFeature.VIEW_NAME);
            var general = (GeneralControlViewModel)panel.Host.Show("Britemex.Timber.Frame.GeneralControl");
            var opening = (OpeningControlViewModel)panel.Host.Show("Britemex.Timber.Frame.Opening");
            var feature = new ModifyFeature();

            feature.Activate(panel.Wall.Args);
            feature.SuggestRefresh(panel.Wall.Args);

            // The overlay passes its activation on to the main control, which ModifyFeature activates too.
            Assert.Equal(new[]
            {
                "Panels_SetIsTabVisible", "Panels_Show", "Activate_BritemexTimberFrame_OverlayControl", "Activate_BritemexTimberFrame_MainControl",
                "Activate_BritemexTimberFrame_MainControl", "Activate_BritemexTimberFrame_GeneralControl"
            }, panel.Wall.Panel.Calls.Select(c => c.Method));
            // The overlay's input is the selected wall's component, matched by ID.
            Assert.Equal(panel.Wall.Wall.Component.Identifier.ID, overlay.Input.Component.Identifier.ID);
            // The general section gets the same input object as the overlay.
            Assert.Same(overlay.Input, general.Input);
            // The opening section was not activated, so it has no input.
            Assert.Null(opening.Input);
            Assert.Single(panel.Wall.Manipulators<FrameManipulator>());
            // The base points labelled.
            var labels = panel.Wall.Connection.GraphicsDrawer.Graphics.Where(g => g.Kind == "Text").ToList();
            // The labels sit at the start and end base points of the 6000-long wall.
            Assert.Equal(new[] { "Start (0, 0, 0)", "End (6000, 0, 0)" }, labels.Select(g => $"{g.Text} {g.Points[0]}"));
        }

        [Fact]
        public void TheSectionLastUsedOpensAgainOnItsOpening()
        {
            var panel = new OpenPanel(Window);
            var general = (GeneralControlViewModel)panel.Host.Show("Britemex.Timber.Frame.GeneralControl");
            // The opening section used on the wall: it keeps its section and opening in the wall's session.
            var opening = panel.Openings();
            var feature = new ModifyFeature();
            feature.Activate(panel.Wall.Args);

            // The refresh opens the section kept in the session, which is the opening section
            // here.
            feature.SuggestRefresh(panel.Wall.Args);

            Assert.Equal("Activate_BritemexTimberFrame_OpeningControl", panel.Wall.Panel.Calls.Last().Method);
            // The general section loses its input when another section opens.
            Assert.Null(general.Input);
            Assert.Equal(1210, opening.SelectedOpening.Width);
            // The opening's width manipulator replaces the frame manipulator.
            Assert.Single(panel.Wall.Manipulators<OpeningWidthManipulator>());
            Assert.Empty(panel.Wall.Manipulators<FrameManipulator>());

            // Leaving the wall empties the panel.
            feature.Deactivate();
            // The count covers every activate call without an argument that was recorded during
            // the test, not only those sent by Deactivate.
            Assert.Equal(11, panel.Wall.Panel.Calls.Count(c => c.Method.StartsWith("Activate_") && c.Argument == null));
        }
    }
}
