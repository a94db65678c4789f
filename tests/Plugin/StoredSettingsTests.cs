/*
 * Checks what a run writes back into the component's stored settings. A 7200-long wall with two
 * windows is placed, and the MainWindowViewModel stored on the component is read. The stored
 * bottom edge GUID must match the lowest REGEL beam, and each opening must have its own Guid.
 */
using System.Linq;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.ViewModels;
using Xunit;

namespace TimberFrame.Tests.Plugin
{
    public class StoredSettingsTests
    {
        [Fact]
        public void TheRunStoresWhatItMadeAndEachOpeningIsItsOwn()
        {
            var wall = new Wall(Wall.Rectangle(7200, 2700, "{\"General\": {\"Openings\": [" +
                $"{{\"CenterPoint\": {Wall.Vector(1800, 1400)}, \"Width\": 900, \"Height\": 1200, \"TopLevel\": 2100}}, " +
                $"{{\"CenterPoint\": {Wall.Vector(4800, 1400)}, \"Width\": 900, \"Height\": 1200, \"TopLevel\": 2100}}]}}}}"));

            // The view model is read back from the placed component, not from the JSON given to
            // it.
            var stored = wall.Component.GetMainWindowViewModel<MainWindowViewModel>().General;
            // The bottom edge is taken as the REGEL beam with the lowest start Z.
            var bottom = wall.Beams("REGEL").OrderBy(b => b.StartPoint.Z).First();
            Assert.Equal(bottom.Identifier.GUID.ToString(), stored.Frame.BottomQ.Guid);
            // A distinct count of 2 means the two openings never share a stored Guid.
            Assert.Equal(2, stored.Openings.Select(o => o.Guid).Distinct().Count());
        }
    }
}
