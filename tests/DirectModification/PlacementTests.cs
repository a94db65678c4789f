/*
 * Places walls through the example host's PlaceByPicking, with scripted picks on a fresh
 * FeatureConnection. It then reads the component's input points, its stored main window settings
 * and its child beams to check what the picks produced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Example;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.ViewModels;
using Xunit;

namespace TimberFrame.Tests.DirectModification
{
    /// <summary>The wall's create command: CreateFeature with its PlacementPicker, run by the example host.</summary>
    public class PlacementTests
    {
        /// <summary>
        /// Each input item holds an ArrayList of points. As the assertions show, index 0 is the
        /// picked base line and index 1 is the outline polygon.
        /// </summary>
        private static IEnumerable<string> Input(Component wall, int index) =>
            ((System.Collections.ArrayList)wall.GetComponentInput().Cast<InputItem>().ElementAt(index).GetData()).Cast<Point>().Select(p => p.ToString());

        private static Component Place(FeatureConnection connection, params Vector3[] picks)
        {
            // Each placement points TEKLA_MODEL_PATH at a new, empty temp folder, so no two runs
            // share model files.
            Environment.SetEnvironmentVariable("TEKLA_MODEL_PATH", Path.Combine(Path.GetTempPath(), "TimberFrameTests", Guid.NewGuid().ToString("N")));
            return Program.PlaceByPicking(picks, connection);
        }

        [Fact]
        public void TwoPicksPlaceAWallOfTheStoredHeightAndPickingGoesOn()
        {
            var connection = new FeatureConnection();
            var wall = Place(connection, new Vector3(1000, 500, 0), new Vector3(6000, 500, 0));

            Assert.Equal(new[] { "(1000, 500, 0)", "(6000, 500, 0)" }, Input(wall, 0));
            Assert.Equal(new[] { "(1000, 500, 0)", "(6000, 500, 0)", "(6000, 500, 2800)", "(1000, 500, 2800)" }, Input(wall, 1));
            Assert.Equal(2800, wall.GetMainWindowViewModel<MainWindowViewModel>().General.Frame.Height);
            Assert.Contains(wall.GetChildren().Cast<ModelObject>(), o => o is Beam { Name: "STIJL" });
            // A current picker after placement shows that picking goes on for a next wall.
            Assert.NotNull(connection.Picker.Current);
        }

        [Fact]
        public void AThirdPickSetsTheHeight()
        {
            var wall = Place(new FeatureConnection(), new Vector3(0, 0, 0), new Vector3(4000, 0, 0), new Vector3(4000, 0, 3100));

            Assert.Equal(3100, wall.GetMainWindowViewModel<MainWindowViewModel>().General.Frame.Height);
            var studs = wall.GetChildren().Cast<ModelObject>().OfType<Beam>().Where(b => b.Name == "STIJL").ToList();
            // The highest STIJL end is expected at 3100 - 38 = 3062, compared to zero decimal
            // places.
            Assert.Equal(3100 - 38, studs.Max(b => Math.Max(b.StartPoint.Z, b.EndPoint.Z)), 0);
        }
    }
}
