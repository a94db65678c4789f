/*
 * Works the openings section on a wall whose settings hold one opening, 1210 wide with its centre
 * at X 3000, and checks the stored openings and the STELKOZIJN beams the plug-in rebuilds after
 * each action.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using TimberFrame.PanelCode.SubControls.OpeningControls.SubSetting;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using Xunit;

namespace TimberFrame.Tests.Panel
{
    /// <summary>The openings section: add by picking, copy, remove, load through the opening load window.</summary>
    public class OpeningTests
    {
        [Fact]
        public void TwoPickedCornersAddAnOpeningOfTheirSizeThatIsSelectedAndTheWallGetsItsFrame()
        {
            var panel = new OpenPanel(PanelTests.Window);
            var openings = panel.Openings();
            // Frame beams of the one existing opening; a second opening of any size is expected to
            // bring the same number again.
            var frame = panel.Wall.Beams("STELKOZIJN").Count;

            openings.AddWindowWithPicker();
            panel.Wall.Connection.Picker.Pick(new Vector3(1000, 0, 800));
            panel.Wall.Connection.Picker.Pick(new Vector3(2200, 0, 2000));

            var stored = panel.Wall.Stored.General.Openings;
            // The picks (1000, 800) and (2200, 2000) give centre X (1000+2200)/2 = 1600, width and
            // height 1200, and top level 2000, the upper pick's Z; the new opening is stored
            // first, before the one at 3000.
            Assert.Equal(new[] { 1600.0, 3000 }, stored.Select(o => o.CenterPoint.X));
            Assert.Equal((1200.0, 1200.0, 2000.0), (stored[0].Width, stored[0].Height, stored[0].TopLevel));
            Assert.Equal(2 * frame, panel.Wall.Beams("STELKOZIJN").Count);
            // Added left of the other, it is the selected one.
            Assert.Equal((1600.0, stored[0].Guid), (openings.SelectedOpening.CenterPoint.X, openings.SelectedOpening.Guid));
        }

        [Fact]
        public void ACopyKeepsTheSelectedOpeningsSettingsAtThePickedSize()
        {
            var panel = new OpenPanel(PanelTests.Window);
            var openings = panel.Openings();
            // Set on the selected opening before the copy, so the copy can only get it from the
            // selected one.
            openings.SelectedOpening.NumberOfFullLeftProfiles = 2;

            openings.CopyOpening();
            panel.Wall.Connection.Picker.Pick(new Vector3(4000, 0, 500));
            panel.Wall.Connection.Picker.Pick(new Vector3(4600, 0, 1100));

            var copy = panel.Wall.Stored.General.Openings.Last();
            // The picks (4000, 500) and (4600, 1100) give 600 by 600, top level 1100 and centre X
            // 4300, which puts the copy after the opening at 3000.
            Assert.Equal((600.0, 600.0, 1100.0, 4300.0), (copy.Width, copy.Height, copy.TopLevel, copy.CenterPoint.X));
            Assert.Equal(2, copy.NumberOfFullLeftProfiles);
            Assert.NotEqual(panel.Wall.Stored.General.Openings[0].Guid, copy.Guid);
        }

        [Fact]
        public void RemovingTheOpeningTakesItsFrameOutOfTheWall()
        {
            var panel = new OpenPanel(PanelTests.Window);
            var openings = panel.Openings();
            Assert.NotEmpty(panel.Wall.Beams("STELKOZIJN"));

            openings.RemoveOpening();

            Assert.Empty(panel.Wall.Stored.General.Openings);
            Assert.Empty(panel.Wall.Beams("STELKOZIJN"));
            // The only opening is gone, so nothing is left to select.
            Assert.Null(openings.SelectedOpening);
        }

        [Fact]
        public void ALoadedOpeningOverwritesTheSelectedOneButKeepsItsPlaceAndSize()
        {
            var panel = new OpenPanel(PanelTests.Window);
            var openings = panel.Openings();
            var guid = openings.SelectedOpening.Guid;
            var loaded = Opening.GetDefault();
            loaded.NumberOfFullLeftProfiles = 2;
            loaded.Width = 500;
            loaded.CenterPoint = new Vector3(800, 0, 600);
            List<Opening> offered = null;
            // Registered before PreviewLoadCommand, which shows the load window; if no window
            // shows, offered stays null and offered.Single() throws.
            panel.OnDialog(window =>
            {
                offered = window.Value<System.Collections.ObjectModel.ObservableCollection<Opening>>("Openings").ToList();
                window.Command("OverwriteSelectedOpening");
            });

            openings.PreviewLoadCommand(new SubSaveLoadPanelControlEventArgs { Object = new OpeningSubSetting { Openings = new List<Opening> { loaded } } });

            Assert.Same(loaded, offered.Single());
            var stored = panel.Wall.Stored.General.Openings.Single();
            // Of the loaded opening only its settings come through: its width 500 and centre X 800
            // give way to the selected opening's 1210, 3000 and Guid.
            Assert.Equal((2, 1210.0, 3000.0, guid), (stored.NumberOfFullLeftProfiles, stored.Width, stored.CenterPoint.X, stored.Guid));
            // The opening now in the panel is the selected one, so the next edit reaches it.
            Assert.Same(loaded, openings.SelectedOpening);
        }

        [Fact]
        public void CancellingTheOpeningLoadWindowChangesNothing()
        {
            var panel = new OpenPanel(PanelTests.Window);
            var openings = panel.Openings();
            panel.OnDialog(window => window.Command("Cancel"));

            openings.PreviewLoadCommand(new SubSaveLoadPanelControlEventArgs { Object = new OpeningSubSetting { Openings = new List<Opening> { Opening.GetDefault() } } });

            // After Cancel the stored opening is still the single one, 1210 wide.
            Assert.Equal(1210, panel.Wall.Stored.General.Openings.Single().Width);
        }
    }
}
