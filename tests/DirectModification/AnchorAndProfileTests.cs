/*
 * Places a wall through SelectedWall with optional settings JSON, attaches a manipulator built
 * from the wall's setup and one item of its view model, and works the manipulator's handles as a
 * user would. Each test then checks the settings stored on the wall (Stored) and the parts the
 * plug-in made in its rerun. AnchorLineFrom gives a General block with one free anchor line along
 * x; Anchors picks the Breps named ANKER.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using TimberFrame.PluginCode.DirectModification.Manipulators.AnchorManipulators;
using TimberFrame.PluginCode.DirectModification.Manipulators.ProfileManipulators;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Models;
using Xunit;

namespace TimberFrame.Tests.DirectModification
{
    /// <summary>
    /// Anchor lines and frame beams: the manipulators run from their constructors (their callers, the
    /// anchor and profile controls' view models, run in tests/Panel, as does the beam picker).
    /// </summary>
    public class AnchorAndProfileTests
    {
        private static string AnchorLineFrom(double start, double end)
        {
            var line = AnchorLine.GetDefault();
            line.NegativeEnd = new Vector3(start, 0, 0);
            line.PositiveEnd = new Vector3(end, 0, 0);
            line.AnchorPlacing = AnchorPlacing.Free;
            // Builds {"General": {"AnchorLines": [line]}} as the wall's settings string.
            return new JObject { ["General"] = new JObject { ["AnchorLines"] = JArray.FromObject(new[] { line }) } }.ToString();
        }

        private static List<Brep> Anchors(SelectedWall wall) => wall.Objects().OfType<Brep>().Where(b => b.Name == "ANKER").ToList();

        [Fact]
        public void DraggingAnAnchorLinesEndMovesItAndRunsThePluginAgain()
        {
            var wall = new SelectedWall(AnchorLineFrom(1000, 2000));
            // With the line ending at x 2000, no anchor starts beyond 2000 before the drag.
            var before = Anchors(wall).Max(b => b.StartPoint.X);
            wall.Attach(new AnchorManipulator(wall.Setup, wall.Setup.ViewModel.General.AnchorLines[0]));

            // Handle 1 is the positive end. The drag is relative: 2000 + 3000 = 5000, as the
            // stored end shows.
            wall.Handles<PointHandle>()[1].Drag(new Vector3(3000, 0, 0));

            var line = wall.Stored.General.AnchorLines.Single();
            Assert.Equal((new Vector3(1000, 0, 0), new Vector3(5000, 0, 0)), (line.NegativeEnd, line.PositiveEnd));
            // Anchors beyond x 4000 show the plug-in ran again after the drag.
            Assert.True(before <= 2000 && Anchors(wall).Max(b => b.StartPoint.X) > 4000);
        }

        [Fact]
        public void TypingTheDistanceFromTheWallsEndPutsTheLineThere()
        {
            var wall = new SelectedWall(AnchorLineFrom(1000, 2000));
            wall.Attach(new AnchorManipulator(wall.Setup, wall.Setup.ViewModel.General.AnchorLines[0]));

            wall.Handles<PointHandle>()[0].Select();
            // Selecting the negative-end handle brings dimensions; the second one measures from
            // the wall's end, and typing 1500 gives a negative end of 4500.
            wall.Manipulators<DimensionManipulator>()[1].ChangeMeasure(1500);

            var line = wall.Stored.General.AnchorLines.Single();
            Assert.Equal((new Vector3(4500, 0, 0), new Vector3(5000, 0, 0)), (line.NegativeEnd, line.PositiveEnd));
        }

        [Fact]
        public void DeletingAnEndRemovesTheAnchorLine()
        {
            var wall = new SelectedWall(AnchorLineFrom(1000, 2000));
            wall.Attach(new AnchorManipulator(wall.Setup, wall.Setup.ViewModel.General.AnchorLines[0]));

            // Delete reports true when it removed something; both the stored line and its anchors
            // must be gone.
            Assert.True(wall.Handles<PointHandle>()[0].Delete());

            Assert.Empty(wall.Stored.General.AnchorLines);
            Assert.Empty(Anchors(wall));
        }

        [Fact]
        public void ADraggedStudEndStaysThereWhenTheWallRunsAgain()
        {
            var wall = new SelectedWall();
            wall.Attach(new ProfilePartManipulator(wall.Setup, wall.Setup.ViewModel.General.Frame.EndQ));

            // Drags the first handle of the EndQ stud 300 up in z.
            wall.Handles<PointHandle>()[0].Drag(new Vector3(0, 0, 300));
            // Modify reruns the plug-in, so the stud's end must survive a fresh run, not only the
            // drag.
            wall.Wall.Component.Modify();

            // The end stud is the STIJL beam with the largest start x.
            var endStud = wall.Beams("STIJL").OrderByDescending(b => b.StartPoint.X).First();
            // Whichever point of the stud is lower, it must sit at z 338 rounded to whole
            // millimetres.
            Assert.Equal(338, Math.Min(endStud.StartPoint.Z, endStud.EndPoint.Z), 0);
            // The stored EndQ is flagged IsManuallyChanged after the drag.
            Assert.True(wall.Stored.General.Frame.EndQ.IsManuallyChanged);
        }
    }
}
