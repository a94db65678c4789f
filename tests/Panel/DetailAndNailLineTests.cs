/*
 * Exercises the detail and nail line sections: details added on each side of an opening, saved
 * details loaded, detail lines added and removed, and nail line handles that follow the
 * OverwriteLogic flags. Results are read from the stored settings, the DETAILLABEL beams, the
 * manipulators and handles on the wall, and the calls recorded on the panel. A ModifyFeature
 * activation followed by a refresh stands in for the wall being selected again, which reopens the
 * section kept in the session.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using TimberFrame.PanelCode.SubControls.DetailControls.SubSetting;
using TimberFrame.PluginCode.DirectModification.Features;
using TimberFrame.PluginCode.DirectModification.Manipulators.DetailManipulators;
using TimberFrame.PluginCode.DirectModification.Manipulators.NailLineManipulators;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Models;
using Xunit;

namespace TimberFrame.Tests.Panel
{
    /// <summary>The detail and nail line sections.</summary>
    public class DetailAndNailLineTests
    {
        [Fact]
        public void EachOpeningGetsADetailOnEverySide()
        {
            // The Window settings give the wall one opening, so exactly one set of opening details
            // is expected.
            var panel = new OpenPanel(PanelTests.Window);
            var details = panel.Details();

            // A single call is expected to add four details, one for each side of the opening.
            details.AddDetailInOpening();

            var stored = panel.Wall.Stored.General.Details;
            // The order is fixed: bottom, right, top and then left.
            Assert.Equal(new[] { DetailLocation.OpeningBottom, DetailLocation.OpeningRight, DetailLocation.OpeningTop, DetailLocation.OpeningLeft }, stored.Select(d => d.DetailLocation).ToArray());
            Assert.All(stored, d => Assert.Equal(panel.Wall.Stored.General.Openings[0].Guid, d.OpeningGuid));
            // Each detail gets one DETAILLABEL beam in the model.
            Assert.Equal(4, panel.Wall.Beams("DETAILLABEL").Count);
        }

        [Fact]
        public void LoadedDetailsAreSelectedAndTheDetailSectionOpensAgainOnThem()
        {
            var panel = new OpenPanel(PanelTests.Window);
            var details = panel.Details();
            var loaded = Detail.GetDefault();
            // The loaded detail is tied to the wall's existing opening through that opening's
            // GUID.
            loaded.OpeningGuid = panel.Wall.Setup.ViewModel.General.Openings[0].Guid;

            details.SourceChangedCommand(new SubSaveLoadPanelControlEventArgs { Object = new DetailSubSetting { Details = new List<Detail> { loaded } } });
            var feature = new ModifyFeature();
            feature.Activate(panel.Wall.Args);
            feature.SuggestRefresh(panel.Wall.Args);

            // The last panel call shows that the detail section, not the general one, was
            // reopened.
            Assert.Equal("Activate_BritemexTimberFrame_DetailControl", panel.Wall.Panel.Calls.Last().Method);
            Assert.Equal(loaded.Guid, details.SelectedDetail.Guid);
            Assert.Single(panel.Wall.Manipulators<DetailManipulator>());
            // The detail's handle where the plug-in placed it.
            var handle = Assert.Single(panel.Wall.Handles<PointHandle>(), h => h.Tag is Detail);
            // The handle sits at the stored location, and its Tag is the selected detail object.
            Assert.Equal((panel.Wall.Stored.General.Details.Single().Location, (object)details.SelectedDetail), (handle.Location, handle.Tag));
            Assert.Single(panel.Wall.Beams("DETAILLABEL"));
        }

        [Fact]
        public void ADetailLineIsAddedAndRemoved()
        {
            var panel = new OpenPanel();
            var details = panel.Details();

            // Each call adds or removes a single stored detail line.
            details.AddDetailLine();
            Assert.Single(panel.Wall.Stored.General.DetailLines);

            details.RemoveDetailLine();
            Assert.Empty(panel.Wall.Stored.General.DetailLines);
        }

        [Fact]
        public void ASkinWhoseNailLinesAreSetByHandGetsHandlesUntilItIsSwitchedOff()
        {
            // Only the outside skin is set by hand at the start, so one nail line manipulator is
            // expected.
            var panel = new OpenPanel("{\"General\": {\"NailLineOutside\": {\"OverwriteLogic\": true}}}");
            var nailLines = panel.NailLines();
            Assert.Single(panel.Wall.Manipulators<NailLineManipulator>());

            panel.Wall.Setup.ViewModel.General.NailLineInside.OverwriteLogic = true;
            // CheckChanged must follow the flag change, because the manipulators are rebuilt only
            // when it runs.
            nailLines.CheckChanged();
            Assert.Equal(2, panel.Wall.Manipulators<NailLineManipulator>().Count);

            // With both flags off, no skin keeps a nail line manipulator.
            panel.Wall.Setup.ViewModel.General.NailLineOutside.OverwriteLogic = false;
            panel.Wall.Setup.ViewModel.General.NailLineInside.OverwriteLogic = false;
            nailLines.CheckChanged();
            Assert.Empty(panel.Wall.Manipulators<NailLineManipulator>());
        }

        [Fact]
        public void ANailLineSentThroughTheHostIsSelected()
        {
            // The outside plate is set to create nail lines, and the outside skin is set by hand,
            // so the plug-in lays lines that get handles.
            var panel = new OpenPanel("{\"General\": {\"Frame\": {\"OutsidePlates\": [{\"CreateNailLines\": true}]}, \"NailLineOutside\": {\"OverwriteLogic\": true}}}");
            var nailLines = panel.NailLines();
            // The lines the plug-in laid, each with its handle.
            var lines = panel.Wall.Setup.ViewModel.General.NailLineOutside.NailLines;
            // Handles pair with lines by index, so the counts must match.
            var handles = panel.Wall.Handles<SegmentHandle>();
            Assert.Equal(lines.Count, handles.Count);
            var line = lines[0];
            var handle = handles[0];
            Assert.Equal((line.NegativeEnd, line.PositiveEnd), (handles[0].StartPoint, handles[0].EndPoint));

            // The first handle is selected by these two calls; afterwards the last host call sends
            // the first line and the section selects that same instance.
            handle.Select();
            handle.Select(false);

            Assert.Equal(("BritemexTimberFrame_NailLineSender", (object)line), panel.Wall.Panel.Calls.Last());
            Assert.Same(line, nailLines.SelectedSingleNailLine);
        }
    }
}
