using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using TimberFrame.PluginCode.DirectModification.Features;
using TimberFrame.PluginCode.DirectModification.Session;
using Xunit;

namespace TimberFrame.Tests.DirectModification
{
    /// <summary>Selecting a wall: ModifyFeature opens the panel's controls and labels the base points.</summary>
    public class SelectionTests
    {
        [Fact]
        public void SelectingAWallOpensItsControlsAndLabelsTheBasePoints()
        {
            var wall = new SelectedWall();
            var feature = new ModifyFeature();

            feature.Activate(wall.Args);
            feature.SuggestRefresh(wall.Args);

            Assert.Equal(new[]
            {
                "Panels_SetIsTabVisible", "Panels_Show", "Activate_BritemexTimberFrame_OverlayControl",
                "Activate_BritemexTimberFrame_MainControl", "Activate_BritemexTimberFrame_GeneralControl"
            }, wall.Panel.Calls.Select(c => c.Method));
            var setup = (PluginCode.DirectModification.Base.ViewModelSetup)wall.Panel.Calls.Last().Argument;
            Assert.Equal(wall.Wall.Component.Identifier.ID, setup.Component.Identifier.ID);
            var labels = wall.Connection.GraphicsDrawer.Graphics.Where(g => g.Kind == "Text").ToList();
            Assert.Equal(new[] { "Start (0, 0, 0)", "End (6000, 0, 0)" }, labels.Select(g => $"{g.Text} {g.Points[0]}"));
        }

        [Fact]
        public void TheControlLastUsedInTheSessionOpensAgainAndLeavingEmptiesThePanel()
        {
            var wall = new SelectedWall();
            SessionHandler.SaveOpening(wall.Setup.Session, ActiveControl.Opening, System.Guid.NewGuid());
            var feature = new ModifyFeature();
            feature.Activate(wall.Args);

            feature.SuggestRefresh(wall.Args);
            Assert.Equal("Activate_BritemexTimberFrame_OpeningControl", wall.Panel.Calls.Last().Method);

            feature.Deactivate();
            Assert.Equal(11, wall.Panel.Calls.Count(c => c.Method.StartsWith("Activate_") && c.Argument == null));
        }
    }
}
