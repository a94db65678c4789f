/*
 * Drives the anchor and profile sections of the side panel against a wall opened through
 * OpenPanel, and checks what they leave in the stored settings, the model and the wall's handles.
 * Each case gets a section view model from the host, calls its commands or feeds points to the
 * wall's picker, then reads panel.Wall.Stored and the wall's objects. Several cases then activate
 * the section again, either with a new setup from SelectedAgain or through a ModifyFeature
 * activation and refresh. This checks that the selection was kept in the wall's session and still
 * matches by GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using TimberFrame.PanelCode.SubControls.AnchorControls.SubSetting;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.DirectModification.Features;
using TimberFrame.PluginCode.DirectModification.Session;
using TimberFrame.PluginCode.DirectModification.Manipulators.AnchorManipulators;
using TimberFrame.PluginCode.DirectModification.Manipulators.ProfileManipulators;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Models;
using Xunit;

namespace TimberFrame.Tests.Panel
{
    /// <summary>The anchor and profile sections.</summary>
    public class AnchorAndProfileTests
    {
        /// <summary>
        /// Anchors are judged only by whether this list of "ANKER" Brep objects is empty, never by
        /// how many there are.
        /// </summary>
        private static List<Brep> AnchorParts(OpenPanel panel) => panel.Wall.Objects().OfType<Brep>().Where(b => b.Name == "ANKER").ToList();

        [Fact]
        public void AStartAnchorLineRunsUpTheWallsStartAndIsSelectedAgainWhenTheSectionOpens()
        {
            // The settings JSON sets the frame height to 2700, and the start line's upper end is
            // expected at that height below.
            var panel = new OpenPanel("{\"General\": {\"Frame\": {\"Height\": 2700}}}");
            var anchors = panel.Anchors();
            // A new wall has no anchor lines, so this empty baseline is what gives the later
            // NotEmpty its meaning.
            Assert.Empty(AnchorParts(panel));

            anchors.AddAnchorLineStart();

            var line = panel.Wall.Stored.General.AnchorLines.Single();
            Assert.Equal("ANKERLIJN START", line.Name);
            // Rounding to three decimals absorbs floating-point error; the expected tuple is a
            // vertical line at X 0 running from Z 0 up to the frame height 2700.
            Assert.Equal((0.0, 0.0, 0.0, 2700.0), (Math.Round(line.NegativeEnd.X, 3), Math.Round(line.NegativeEnd.Z, 3), Math.Round(line.PositiveEnd.X, 3), Math.Round(line.PositiveEnd.Z, 3)));
            Assert.NotEmpty(AnchorParts(panel));

            // A fresh setup rebuilds the section from the wall's session, so the GUID match shows
            // that the added line was stored as the selection.
            anchors.Activate_BritemexTimberFrame_AnchorControl(panel.SelectedAgain());
            Assert.Equal(line.Guid, anchors.SelectedAnchorLine.Guid);
        }

        [Fact]
        public void RemovingTheSelectedAnchorLineTakesItsAnchorsAway()
        {
            var panel = new OpenPanel();
            var anchors = panel.Anchors();
            // The bottom line added here stays selected, which is the line RemoveAnchorLine acts
            // on below.
            anchors.AddAnchorLineBottom();
            Assert.NotEmpty(AnchorParts(panel));

            // One call is expected to remove both the stored line and every anchor part built for
            // it.
            anchors.RemoveAnchorLine();

            Assert.Empty(panel.Wall.Stored.General.AnchorLines);
            Assert.Empty(AnchorParts(panel));
        }

        [Fact]
        public void LoadedAnchorLinesAreAddedWithNewGuids()
        {
            var panel = new OpenPanel();
            var anchors = panel.Anchors();
            var loaded = AnchorLine.GetDefault();
            loaded.NegativeEnd = new Vector3(0, 0, 0);
            loaded.PositiveEnd = new Vector3(6000, 0, 0);
            // The GUID is read before loading because the stored copy is expected to get a new
            // one.
            var guid = loaded.Guid;

            // The load goes through the save/load event with an anchor setting holding one line;
            // that line becomes the selection and produces anchor parts.
            anchors.SourceChangedCommand(new SubSaveLoadPanelControlEventArgs { Object = new AnchorSubSetting { AnchorLines = new List<AnchorLine> { loaded } } });

            var stored = panel.Wall.Stored.General.AnchorLines.Single();
            Assert.NotEqual(guid, stored.Guid);
            Assert.Equal(stored.Guid, anchors.SelectedAnchorLine.Guid);
            Assert.NotEmpty(AnchorParts(panel));
        }

        [Fact]
        public void AnAttributeFileChosenForAnAnchorLineGivesItsAnchorTheFilesProperties()
        {
            var panel = new OpenPanel();
            var anchors = panel.Anchors();
            anchors.AddAnchorLineBottom();
            // The attribute file is written into the model folder's attributes subfolder, and its
            // name without extension, "anker", is what gets selected below.
            var folder = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(new Model().GetInfo().ModelPath, "attributes")).FullName;
            // Each line of the file holds a name, a profile or a material; these three values are
            // expected on the selected line's DefaultAnchorQ.
            System.IO.File.WriteAllLines(System.IO.Path.Combine(folder, "anker.ips"), new[] { "name ANKER-M12", "profile \"M12*150\"", "material 8.8" });
            var changed = new List<string>();
            // Property names are recorded so the test can check that a bound view is told about
            // the change.
            anchors.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            anchors.SelectedAttributeFile = "anker";
            // SelectionChanged is what applies the chosen file to the selected anchor line;
            // setting the property alone is not relied on.
            anchors.SelectionChanged();

            var anchor = anchors.SelectedAnchorLine.DefaultAnchorQ;
            Assert.Equal(("ANKER-M12", "M12*150", "8.8"), (anchor.Name, anchor.Profile, anchor.Material));
            Assert.Contains("SelectedAnchorLine", changed);
        }

        [Fact]
        public void APickedFrameBeamIsShownWithItsHandlesAndThreePicksCutIt()
        {
            var panel = new OpenPanel();
            var profiles = panel.Profiles();
            var bottom = panel.Wall.Beams("REGEL").OrderBy(b => b.StartPoint.Z).First();
            var plate = panel.Wall.Objects().OfType<ContourPlate>().First();

            // This starts pick mode; the next hover and pick decide which beam the section works
            // on.
            profiles.PickObject();
            // Over the bottom plate and a sheet only the frame beam is highlighted (its six faces), then picked.
            Assert.Equal(6, panel.Wall.HoverAndPick(new Vector3(100, 70, 19), bottom, plate));

            // The picked model beam resolves to the very BottomQ instance of the view model's
            // frame, not a copy.
            Assert.Same(panel.Wall.Setup.ViewModel.General.Frame.BottomQ, profiles.BeamQ);
            Assert.Single(panel.Wall.Manipulators<ProfilePartManipulator>());
            // Only the text graphics are read, and the two end labels are expected in this order.
            Assert.Equal(new[] { "Start", "Eind" }, panel.Wall.Connection.GraphicsDrawer.Graphics.Where(g => g.Kind == "Text").Select(g => g.Text));

            // A cut takes three picks: start point, end point and third point, stored in that
            // order.
            profiles.PickPointsForCut();
            panel.Wall.Connection.Picker.Pick(new Vector3(0, 0, 100));
            panel.Wall.Connection.Picker.Pick(new Vector3(500, 0, 0));
            panel.Wall.Connection.Picker.Pick(new Vector3(0, 100, 100));

            var cut = panel.Wall.Stored.General.Frame.BottomQ.CutOperations.Single();
            Assert.Equal((new Vector3(0, 0, 100), new Vector3(500, 0, 0), new Vector3(0, 100, 100)), (cut.StartPoint, cut.EndPoint, cut.ThirdPoint));
            // The bottom beam is looked up again after the run, and it must now carry at least one
            // boolean cut.
            Assert.NotEmpty(panel.Wall.Beams("REGEL").OrderBy(b => b.StartPoint.Z).First().GetBooleans().Cast<ModelObject>());
            // After the third pick the picker has no current pick left.
            Assert.Null(panel.Wall.Connection.Picker.Current);

            // RemoveCut acts on SelectedCutOperation, so that must be set first.
            profiles.SelectedCutOperation = profiles.BeamQ.CutOperations.Single();
            profiles.RemoveCut();

            Assert.Empty(panel.Wall.Stored.General.Frame.BottomQ.CutOperations);
        }

        [Fact]
        public void APickedStudStaysSelectedWithItsHandlesAfterItsEndIsDraggedAndTheWallRunsAgain()
        {
            var panel = new OpenPanel();
            var profiles = panel.Profiles();
            // The main control's profile tab keeps the section in the wall's session.
            SessionHandler.SaveSession(panel.Wall.Setup.Session, ActiveControl.Profile);
            // The pick below hits the leftmost stud, ordered by start X, at a point on its face.
            profiles.PickObject();
            panel.Wall.Connection.Picker.Pick(new Vector3(19, 70, 1000), panel.Wall.Beams("STIJL").OrderBy(b => b.StartPoint.X).First());
            // The GUID is kept to check that the stud keeps its identity after the drag makes the
            // wall run again.
            var guid = profiles.BeamQ.Guid;

            // Its top end down.
            panel.Wall.Handles<PointHandle>()[0].Drag(new Vector3(0, 0, -300));
            // Activating and refreshing a ModifyFeature stands in for the wall being selected
            // again after the run.
            var feature = new ModifyFeature();
            feature.Activate(panel.Wall.Args);
            feature.SuggestRefresh(panel.Wall.Args);

            Assert.Equal(guid, profiles.BeamQ.Guid);
            // The handles are rebuilt on the dragged stud: the top handle comes first, at 2362
            // after rounding, then the bottom handle at 38.
            Assert.Equal(new[] { 2362.0, 38 }, panel.Wall.Handles<PointHandle>().Select(h => Math.Round(h.Location.Z)));
            // A cut picked after the refresh must still reach the same stud.
            profiles.PickPointsForCut();
            panel.Wall.Connection.Picker.Pick(new Vector3(0, 0, 1000));
            panel.Wall.Connection.Picker.Pick(new Vector3(100, 0, 1100));
            panel.Wall.Connection.Picker.Pick(new Vector3(0, 100, 1000));
            // The stud is found by its GUID among the model's beams, because the run replaces the
            // model objects.
            var stud = panel.Wall.Objects().OfType<Beam>().Single(b => b.Identifier.GUID.ToString() == guid);
            // The stud's higher end stays at the dragged height after the cut's run.
            Assert.Equal(2362, Math.Max(stud.StartPoint.Z, stud.EndPoint.Z), 0);
            Assert.NotEmpty(stud.GetBooleans().Cast<ModelObject>());
        }
    }
}
