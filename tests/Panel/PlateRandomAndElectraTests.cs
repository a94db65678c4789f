/*
 * Exercises the plate, random part and electra sections: plates removed, added and loaded, random
 * beams added by two picks or by loading, and electra groups and free tubes added by picking.
 * Results are read from the stored settings, the model objects, the manipulators and the handles.
 * Loaded items are expected to get new GUIDs. Several cases run the wall again and activate the
 * section with SelectedAgain, then check that the selection still matches the model by GUID. The
 * last case drags a tube handle and checks both the stored point and the redrawn polybeam.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using TimberFrame.PanelCode.SubControls.PlateControls.SubSetting;
using TimberFrame.PanelCode.SubControls.RandomControls.SubSetting;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.DirectModification.Manipulators.ElectraManipulators;
using TimberFrame.PluginCode.DirectModification.Manipulators.ElectraTubeManipulators;
using TimberFrame.PluginCode.DirectModification.Manipulators.PlateManipulators;
using TimberFrame.PluginCode.DirectModification.Manipulators.RandomManipulators;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using Xunit;

namespace TimberFrame.Tests.Panel
{
    /// <summary>The plate, random part and electra sections.</summary>
    public class PlateRandomAndElectraTests
    {
        /// <summary>
        /// Sheets are picked out by material string; in the first case the outside sheets are the
        /// ones made of "RWH".
        /// </summary>
        private static List<ContourPlate> Sheets(OpenPanel panel, string material) =>
            panel.Wall.Objects().OfType<ContourPlate>().Where(p => p.Material.MaterialString == material).ToList();

        [Fact]
        public void RemovingTheOutsidePlateTakesItsSheetsAwayAndAddingOneBringsThemBack()
        {
            var panel = new OpenPanel();
            var plates = panel.Plates();
            // The section selects the first plate of each side, with its split line handles.
            Assert.Same(panel.Wall.Setup.ViewModel.General.Frame.OutsidePlates[0], plates.SelectedOutsidePlate);
            Assert.Same(panel.Wall.Setup.ViewModel.General.Frame.InsidePlates[0], plates.SelectedInsidePlate);
            // Exactly one plate manipulator and one horizontal plate manipulator are expected.
            Assert.Single(panel.Wall.Manipulators<PlateManipulator>());
            Assert.Single(panel.Wall.Manipulators<HorizontalPlateManipulator>());
            Assert.NotEmpty(Sheets(panel, "RWH"));

            // The only outside plate is removed, and its sheets go with it.
            plates.RemoveOutsidePlate();
            Assert.Empty(panel.Wall.Stored.General.Frame.OutsidePlates);
            Assert.Empty(Sheets(panel, "RWH"));

            plates.AddOutsidePlate();
            Assert.Single(panel.Wall.Stored.General.Frame.OutsidePlates);
            Assert.NotEmpty(Sheets(panel, "RWH"));
            // Activating the section again must select the stored plate, matched by GUID.
            plates.Activate_BritemexTimberFrame_PlateControl(panel.SelectedAgain());
            Assert.Equal(panel.Wall.Stored.General.Frame.OutsidePlates[0].Guid, plates.SelectedOutsidePlate.Guid);
        }

        [Fact]
        public void LoadedInsidePlatesAreAddedWithNewGuids()
        {
            var panel = new OpenPanel();
            var plates = panel.Plates();
            var loaded = Plate.GetDefaultInside();
            // The GUID is captured before the load, because the stored copy is expected to differ
            // from it.
            var guid = loaded.Guid;

            plates.SourceChangedInsideCommand(new SubSaveLoadPanelControlEventArgs { Object = new PlateInsideSetting { Plates = new List<Plate> { loaded } } });

            var stored = panel.Wall.Stored.General.Frame.InsidePlates;
            // Loading inside plates appends: the wall's own plate comes first, then the loaded
            // one.
            Assert.Equal(2, stored.Count);
            Assert.NotEqual(guid, stored[1].Guid);
            // The selection is the loaded object itself.
            Assert.Same(loaded, plates.SelectedInsidePlate);
        }

        [Fact]
        public void TwoPicksAddARandomBeamThatIsSelected()
        {
            var panel = new OpenPanel();
            var random = panel.Random();

            // Adding a random part takes two picks: the negative end first, then the positive end.
            random.AddRandomPart();
            panel.Wall.Connection.Picker.Pick(new Vector3(1000, 0, 1200));
            panel.Wall.Connection.Picker.Pick(new Vector3(3000, 0, 1200));

            var stored = panel.Wall.Stored.General.RandomParts.Single();
            Assert.Equal((new Vector3(1000, 0, 1200), new Vector3(3000, 0, 1200)), (stored.NegativeEnd, stored.PositiveEnd));
            // One RANDOM beam is built for the stored part.
            Assert.Single(panel.Wall.Beams("RANDOM"));
            Assert.Same(panel.Wall.Setup.ViewModel.General.RandomParts.Single(), random.SelectedRandomPart);
            // The part keeps its GUID when the wall runs again, so the section opens again on it.
            panel.Wall.Setup.UpdatePlugin();
            random.Activate_BritemexTimberFrame_RandomControl(panel.SelectedAgain());
            // The selection matches the model beam's GUID after the run.
            Assert.Equal(panel.Wall.Beams("RANDOM").Single().Identifier.GUID.ToString(), random.SelectedRandomPart.Guid);
        }

        [Fact]
        public void LoadedRandomPartsAreAddedWithNewGuids()
        {
            var panel = new OpenPanel();
            var random = panel.Random();
            var loaded = RandomBeamQ.GetDefault();
            loaded.NegativeEnd = new Vector3(1000, 0, 500);
            loaded.PositiveEnd = new Vector3(2000, 0, 500);
            var setting = new RandomSubSetting();
            setting.RandomBeamQs.Add(loaded);
            // The GUID is captured before the load so the stored copy can be compared against it.
            var guid = loaded.Guid;

            random.SourceChangedCommand(new SubSaveLoadPanelControlEventArgs { Object = setting });

            // The stored part gets a new GUID, and one RANDOM beam is built from it.
            Assert.NotEqual(guid, panel.Wall.Stored.General.RandomParts.Single().Guid);
            Assert.Single(panel.Wall.Beams("RANDOM"));
        }

        [Fact]
        public void APointPickedOnTheBaseLineAddsAnElectraGroupWithItsHandles()
        {
            var panel = new OpenPanel();
            var electra = panel.Electra();

            // Adding a main group takes a single pick on the base line.
            electra.AddMainGroup();
            panel.Wall.Connection.Picker.Pick(new Vector3(2000, 0, 0));

            var group = panel.Wall.Stored.General.ElectraGroups.Single();
            // The group's X is expected to be 2000, to one decimal.
            Assert.Equal(2000, group.Location.X, 1);
            Assert.NotEmpty(panel.Wall.Beams("E-doos"));

            electra.Activate_BritemexTimberFrame_ElectraControl(panel.SelectedAgain());
            Assert.Equal(group.Guid, electra.SelectedMainGroup.Guid);
            // There is one manipulator for the group and at least one for its boxes.
            Assert.Single(panel.Wall.Manipulators<ElectraManipulator>());
            Assert.NotEmpty(panel.Wall.Manipulators<ElectraBoxManipulator>());
            // The handles of the group the run stored: boxes where it placed them, with their tubes.
            Assert.DoesNotContain(panel.Wall.Handles<IPointHandle>(), h => h.Location == new Vector3(0, 0, 0));
            // The boxes' tubes get their own manipulators.
            Assert.NotEmpty(panel.Wall.Manipulators<SingleTubeManipulator>());

            // Removing the group also removes its E-doos beams from the model.
            electra.RemoveMainGroup();
            Assert.Empty(panel.Wall.Stored.General.ElectraGroups);
            Assert.Empty(panel.Wall.Beams("E-doos"));
        }

        [Fact]
        public void APickedStudGivesAFreeTubeAlongItAtHalfItsWidth()
        {
            var panel = new OpenPanel();
            var electra = panel.Electra();
            // The first stud found is the one the tube is laid along.
            var stud = panel.Wall.Beams("STIJL").First();

            electra.AddRandomTubeFromModel();
            // The beam under the cursor is highlighted (its six faces), then picked.
            Assert.Equal(6, panel.Wall.HoverAndPick(new Vector3(19, 70, 1000), stud));

            var tube = panel.Wall.Stored.General.ElectraRandomTubes.Single();
            // The tube is stored as three points.
            Assert.Equal(3, tube.Points.Count);
            // Up the stud, beside its axis by half its width.
            Assert.All(tube.Points, p => Assert.Equal(stud.Width / 2, Math.Sqrt(Math.Pow(p.X - stud.StartPoint.X, 2) + Math.Pow(p.Y - stud.StartPoint.Y, 2)), 1));
            // The distance in Z from the first point to the last equals the stud's length.
            Assert.Equal(stud.Length, Math.Abs(tube.Points[2].Z - tube.Points[0].Z), 1);
            // The model holds one polybeam named after the tube.
            Assert.Single(panel.Wall.Objects().OfType<PolyBeam>(), p => p.Name == tube.Name);
            // Selected again after the wall runs again.
            panel.Wall.Setup.UpdatePlugin();
            electra.Activate_BritemexTimberFrame_ElectraControl(panel.SelectedAgain());
            // After the run, the section selects the stored tube again by GUID.
            Assert.Equal(panel.Wall.Stored.General.ElectraRandomTubes.Single().Guid, electra.SelectedRandomTube.Guid);
            // Its top point dragged down after the refresh is what the next run draws.
            var top = tube.Points[2].Transform(panel.Wall.Setup.MatrixToGlobal);
            // The handle is found by exact match with the global top point and dragged 300 down.
            panel.Wall.Handles<PointHandle>().First(h => h.Location == top).Drag(new Vector3(0, 0, -300));
            // The stored top point moves down by 300 in the tube's own Z.
            Assert.Equal(tube.Points[2].Z - 300, panel.Wall.Stored.General.ElectraRandomTubes.Single().Points[2].Z, 1);
            var drawn = panel.Wall.Objects().OfType<PolyBeam>().Single(p => p.Name == tube.Name).Contour.ContourPoints.Cast<ContourPoint>();
            // The redrawn polybeam has a contour point within 1 of the dragged height in global Z.
            Assert.Contains(drawn, p => Math.Abs(p.Z - (top.Z - 300)) < 1);
        }
    }
}
