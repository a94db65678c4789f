/*
 * Opens a panel from JSON settings and drives its copy, part-properties and UDA dialogs. Each test
 * first registers an OnDialog handler that fills in the dialog and presses its buttons, then calls
 * the section command that shows that dialog. Afterwards it checks both the stored settings and
 * the objects built in the model. The random-part tests share the one-beam settings, and
 * RandomWithTheBeam selects that beam in the random section before the command runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PanelCode.SubControls.RandomControls;
using TimberFrame.PanelCode.SubWindows.UdaWindows.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using Xunit;

namespace TimberFrame.Tests.Panel
{
    /// <summary>The copy, part properties and UDA windows, opened from the random part and electra sections.</summary>
    public class WindowTests
    {
        /// <summary>
        /// One random part running along X from 1000 to 2000 at height 1200, so the copy positions
        /// can be traced from X 1000.
        /// </summary>
        private const string Beam =
            "{\"General\": {\"RandomParts\": [{\"NegativeEnd\": {\"X\": 1000, \"Y\": 0, \"Z\": 1200}, \"PositiveEnd\": {\"X\": 2000, \"Y\": 0, \"Z\": 1200}}]}}";

        /// <summary>The random section with the wall's beam selected in its grid.</summary>
        private static RandomControlViewModel RandomWithTheBeam(OpenPanel panel)
        {
            var random = panel.Random();
            // Single() throws unless the settings hold exactly one random part. Selecting it gives
            // the section's copy, properties and UDA commands a part to work on.
            random.SelectedRandomPart = panel.Wall.Setup.ViewModel.General.RandomParts.Single();
            return random;
        }

        [Fact]
        public void CopiesOfARandomBeamGoAlongTheChosenAxisAtTheAddedUpDistances()
        {
            var panel = new OpenPanel(Beam);
            var random = RandomWithTheBeam(panel);
            panel.OnDialog(window =>
            {
                window.Set("CopyDirection", CopyDirection.PositiveX);
                // The distances add up from the original: 1000 + 1500 gives 2500, and 2500 + 1500
                // gives 4000.
                window.Set("Distances", new List<double> { 1500, 1500 });
                window.Command("OK");
            });

            random.CopyRandomPart();

            // The original keeps X 1000 and two copies follow it along positive X.
            Assert.Equal(new[] { 1000.0, 2500, 4000 }, panel.Wall.Stored.General.RandomParts.Select(p => p.NegativeEnd.X));
            // Three RANDOM beams in the model show the copies were built as well as stored.
            Assert.Equal(3, panel.Wall.Beams("RANDOM").Count);
        }

        [Fact]
        public void ACopyOfAFreeTubeIsRaisedByTheDistance()
        {
            // A free tube standing upright at X 500, from Z 300 to Z 1000.
            var panel = new OpenPanel("{\"General\": {\"ElectraRandomTubes\": [{\"Points\": [{\"X\": 500, \"Y\": 70, \"Z\": 300}, {\"X\": 500, \"Y\": 70, \"Z\": 1000}]}]}}");
            var electra = panel.Electra();
            electra.SelectedRandomTube = panel.Wall.Setup.ViewModel.General.ElectraRandomTubes.Single();
            panel.OnDialog(window =>
            {
                window.Set("CopyDirection", CopyDirection.PositiveZ);
                // A single distance of 1000 along positive Z raises both points, 300 to 1300 and
                // 1000 to 2000.
                window.Set("Distances", new List<double> { 1000 });
                window.Command("OK");
            });

            electra.CopyRandomTube();

            var copy = panel.Wall.Stored.General.ElectraRandomTubes.Last();
            // Rounding Z to three decimals keeps small floating-point error in the copied points
            // from failing the comparison.
            Assert.Equal(new[] { 1300.0, 2000 }, copy.Points.Select(p => System.Math.Round(p.Z, 3)));
            // Two E-buis poly beams in the model: the original tube and its copy.
            Assert.Equal(2, panel.Wall.Objects().OfType<PolyBeam>().Count(p => p.Name == "E-buis"));
        }

        [Fact]
        public void ThePartPropertiesWindowRenamesTheRandomBeam()
        {
            var panel = new OpenPanel(Beam);
            var random = RandomWithTheBeam(panel);
            panel.OnDialog(window =>
            {
                // The name is set directly on the dialog's SelectedPart object, and then Modify
                // and OK are sent in that order.
                window.Value<RandomBeamQ>("SelectedPart").Name = "LOS";
                window.Command("Modify");
                window.Command("OK");
            });

            random.OpenPartProperties();

            Assert.Equal("LOS", panel.Wall.Stored.General.RandomParts.Single().Name);
            Assert.Single(panel.Wall.Beams("LOS"));
            // No beam keeps the old RANDOM name, so the part was renamed rather than duplicated.
            Assert.Empty(panel.Wall.Beams("RANDOM"));
        }

        [Fact]
        public void AnAttributeAddedInTheUdaWindowIsKeptWithTheRandomBeam()
        {
            var panel = new OpenPanel(Beam);
            var random = RandomWithTheBeam(panel);
            panel.OnDialog(window =>
            {
                window.Value<ObservableCollection<UserDefinedAttribute>>("Attributes").Add(new UserDefinedAttribute { Name = "PANEL_NOTE", Value = "los" });
                window.Command("OK");
            });

            random.OpenUdaProperties();

            // The new attribute is found in the stored random part's own attribute list.
            Assert.Contains(panel.Wall.Stored.General.RandomParts.Single().UserDefinedAttributes, a => a.Name == "PANEL_NOTE" && a.Value == "los");
        }

        [Fact]
        public void AnAttributeAddedInTheUdaWindowOfAnOpeningGoesOnItsDummyWhenTheWallIsUpdated()
        {
            var panel = new OpenPanel(PanelTests.Window);
            var openings = panel.Openings();
            panel.OnDialog(window =>
            {
                window.Value<ObservableCollection<UserDefinedAttribute>>("Attributes").Add(new UserDefinedAttribute { Name = "PANEL_NOTE", Value = "raam" });
                window.Command("OK");
            });

            // The UDA dialog is shown here, and the wall is updated only after it closes, so the
            // check below sees the objects produced by that update.
            openings.OpenUdaProperties();
            panel.Wall.Setup.UpdatePlugin();

            // Exactly one contour plate carries the attribute, which is the opening's dummy.
            Assert.Single(panel.Wall.Objects().OfType<ContourPlate>(), p => p.GetUserAttributeProperty<string>("PANEL_NOTE") == "raam");
        }
    }
}
