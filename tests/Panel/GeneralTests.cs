/*
 * Exercises the general section: model phases and the phase written to the parts, Rc values saved
 * and loaded, the assembly's UDA window accepted or cancelled, and the outline cut by two picked
 * points and reset. Dialogs are answered through OnDialog, which must be registered before the
 * command that shows the window. Changes made on the view model reach the model only after
 * Setup.UpdatePlugin runs the wall, so the assertions on parts and assemblies follow that call.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using TimberFrame.PanelCode.SubControls.GeneralControls.SubSettings;
using TimberFrame.PanelCode.SubWindows.UdaWindows.Models;
using TimberFrame.PluginCode.Plugin.Creators.InformationCreators.Models;
using Xunit;

namespace TimberFrame.Tests.Panel
{
    /// <summary>The general section: phases, Rc values, the wall's UDA window, cutting and resetting the outline.</summary>
    public class GeneralTests
    {
        /// <summary>
        /// Outline points are rounded to three decimals so they can be compared with exact vectors.
        /// </summary>
        private static Vector3[] Outline(OpenPanel panel) => panel.Wall.Outline()
            .Select(p => new Vector3(System.Math.Round(p.X, 3), System.Math.Round(p.Y, 3), System.Math.Round(p.Z, 3))).ToArray();

        [Fact]
        public void ThePhasesOfTheModelAreOfferedAfterAnEmptyOneAndTheChosenOneGoesOnTheParts()
        {
            // Phase 7 is inserted into the model before the panel opens, so the phase list can
            // offer it.
            new Phase(7, "Fase 7", "", 0).Insert();
            var panel = new OpenPanel();
            var general = panel.General();

            // The first entry is the empty one with phase number 0.
            Assert.Equal(0, general.Phases[0].Phase.PhaseNumber);
            // The phases must already be in ascending order of number.
            Assert.Equal(general.Phases.Select(p => p.Phase.PhaseNumber).OrderBy(n => n), general.Phases.Select(p => p.Phase.PhaseNumber));
            // By default the wall takes the second entry, the first one after the empty entry.
            Assert.Equal(general.Phases[1].Phase.PhaseNumber, panel.Wall.Setup.ViewModel.General.SelectedPhase.Phase.PhaseNumber);

            panel.Wall.Setup.ViewModel.General.SelectedPhase = general.Phases.Single(p => p.Name == "Fase 7");
            panel.Wall.Setup.UpdatePlugin();

            Assert.Equal(7, panel.Wall.Stored.General.SelectedPhase.Phase.PhaseNumber);
            // Every part of the wall must carry the chosen phase in its PHASE attribute.
            Assert.All(panel.Wall.Objects().OfType<Part>(), part => Assert.Equal(7, part.GetUserAttributeProperty<double>("PHASE")));
        }

        [Fact]
        public void SavedRcValuesAreTheWallsAndLoadedOnesReplaceThem()
        {
            var panel = new OpenPanel();
            var general = panel.General();
            // Saving shares the view model's RcValues collection with the save setting; it does
            // not copy it.
            general.RcValuesSaveCommand();
            Assert.Same(panel.Wall.Setup.ViewModel.General.Information.RcValues, general.InformationSubSetting.RcValues);

            // Both rows have Rc 5, so the assembly's value below is expected to be 5, to two
            // decimals.
            var loaded = new InformationSubSetting { RcValues = new ObservableCollection<RcValue> { new RcValue { Percentage = 10, Rc = 5 }, new RcValue { Percentage = 30, Rc = 5 } } };
            general.SourceChangedCommand(new SubSaveLoadPanelControlEventArgs { Object = loaded });

            // The loaded rows replace the old ones: exactly these two remain, in order.
            Assert.Equal(new[] { (10.0, 5.0), (30.0, 5.0) }, panel.Wall.Stored.General.Information.RcValues.Select(v => (v.Percentage, v.Rc)));
            Assert.Equal(5, panel.Wall.Beams("REGEL").First().GetAssembly().GetUserAttributeProperty<double>("UDA_RC_VALUE"), 2);
        }

        [Fact]
        public void AnAttributeAddedInTheUdaWindowGoesOnTheAssemblyWhenTheWallIsUpdated()
        {
            var panel = new OpenPanel();
            var general = panel.General();
            // The handler runs once, when the UDA window is shown; it adds an attribute and
            // presses OK.
            panel.OnDialog(window =>
            {
                window.Value<ObservableCollection<UserDefinedAttribute>>("Attributes").Add(new UserDefinedAttribute { Name = "PANEL_NOTE", Value = "gips" });
                window.Command("OK");
            });

            general.OpenUdaProperties();
            // The attribute reaches the assembly only after the wall runs again.
            panel.Wall.Setup.UpdatePlugin();

            Assert.Contains(panel.Wall.Stored.General.AssemblyProperty.UserDefinedAttributes, a => a.Name == "PANEL_NOTE" && a.Value == "gips");
            Assert.Equal("gips", panel.Wall.Beams("REGEL").First().GetAssembly().GetUserAttributeProperty<string>("PANEL_NOTE"));
        }

        [Fact]
        public void CancellingTheUdaWindowKeepsTheAttributes()
        {
            var panel = new OpenPanel();
            var general = panel.General();
            // The collection reference is kept so the test can check that Cancel leaves the same
            // instance in place.
            var attributes = panel.Wall.Setup.ViewModel.General.AssemblyProperty.UserDefinedAttributes;
            panel.OnDialog(window =>
            {
                window.Value<ObservableCollection<UserDefinedAttribute>>("Attributes").Add(new UserDefinedAttribute { Name = "PANEL_NOTE", Value = "gips" });
                window.Command("Cancel");
            });

            general.OpenUdaProperties();

            Assert.Same(attributes, panel.Wall.Setup.ViewModel.General.AssemblyProperty.UserDefinedAttributes);
            // The null-coalesce lets the check pass when the wall has no attribute collection.
            Assert.DoesNotContain(attributes ?? new ObservableCollection<UserDefinedAttribute>(), a => a.Name == "PANEL_NOTE");
        }

        [Fact]
        public void ALinePickedAcrossACornerCutsTheOutlineAndResetGivesARectangleOfTheFrameHeight()
        {
            var panel = new OpenPanel();
            var general = panel.General();

            // Two picks define the cutting line.
            general.PickPoints();
            // One point lies on the top edge at X 4000 and the other on the right edge at Z 1500,
            // so the top-right corner is cut off. That corner becomes two points, turning the
            // four-point rectangle into a five-point outline.
            panel.Wall.Connection.Picker.Pick(new Vector3(4000, 0, 2700));
            panel.Wall.Connection.Picker.Pick(new Vector3(6000, 0, 1500));

            // After the second pick the picker has no current pick left.
            Assert.Null(panel.Wall.Connection.Picker.Current);
            var cut = Outline(panel);
            Assert.Equal(5, cut.Length);
            Assert.Contains(new Vector3(4000, 0, 2700), cut);
            Assert.Contains(new Vector3(6000, 0, 1500), cut);

            // Reset brings back the rectangle whose height is the frame height.
            general.ResetPolygon();

            // The frame height the plug-in took from the wall's outline.
            Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(6000, 0, 0), new Vector3(6000, 0, 2700), new Vector3(0, 0, 2700) }, Outline(panel));
        }
    }
}
