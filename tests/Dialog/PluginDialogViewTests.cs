using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;
using TimberFrame.PluginCode.Plugin.ViewModels;
using TimberFrame.Tests.Plugin;
using Xunit;

namespace TimberFrame.Tests.Dialog
{
    /// <summary>The plug-in dialog's view (MainWindow.xaml) read against the settings it shows.</summary>
    public class PluginDialogViewTests
    {
        private const string SaveLoadControls = "clr-namespace:TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls";

        private static string Source(params string[] path)
        {
            var folder = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "TimberFrame.sln")))
            {
                folder = folder.Parent;
            }

            return Path.Combine(new[] { folder.FullName, "TimberFrame", "src", "PluginCode" }.Concat(path).ToArray());
        }

        [Fact]
        public void TheDialogHoldsTheSaveLoadControlAndACheckedBoxForEachSettingsBlockModifyTakes()
        {
            var view = XDocument.Load(Source("PluginUI", "MainWindow.xaml"));
            // The dialog's settings as it opens on no applied data: a validated new view model.
            var settings = new MainWindowViewModel();
            settings.Validate();
            var json = JObject.FromObject(settings);

            Assert.Single(view.Descendants(XName.Get("SaveLoad", SaveLoadControls)));
            // Enter in the window acts as Modify.
            Assert.Contains($"void {view.Root.Attribute("KeyUp").Value}(object sender, KeyEventArgs e)", File.ReadAllText(Source("Plugin", "ViewModels", "TimberFrameFeature.cs")));
            // ComponentContext walks the logical tree: no box inside a template, none unchecked.
            var boxes = view.Descendants(XName.Get("CustomCheckBox", SaveLoadControls)).ToList();
            // Modify writes the dialog's block of each box over the selected wall's (ComponentContext,
            // followed through the code): each block of General that saved settings carry, a block the
            // dialog and the wall have, none that holds the wall's opening.
            Assert.Equal(((JObject)json["General"]).Properties().Select(p => p.Path).Except(new[] { "General.Openings", "General.PolygonGeometry", "General.MainPartGuid" }),
                boxes.Select(b => (string)b.Attribute("Attribute")));
            var wall = (JObject)Wall.General($"{{\"Openings\": [{{\"CenterPoint\": {Wall.Vector(3000, 1400)}}}]}}").Component.GetViewModel();
            var opening = wall.SelectToken("General.Openings[0]");
            Assert.All(boxes, box =>
            {
                Assert.DoesNotContain(box.Ancestors(), a => a.Name.LocalName.EndsWith("Template"));
                Assert.Null(box.Attribute("IsChecked"));
                Assert.All(new[] { json, wall }, settings => Assert.NotNull(settings.SelectToken((string)box.Attribute("Attribute"))));
                Assert.DoesNotContain(wall.SelectToken((string)box.Attribute("Attribute")), opening.Ancestors());
            });
        }
    }
}
