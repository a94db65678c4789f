using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using TimberFrame.PluginCode.Plugin.ViewModels;
using Xunit;

namespace TimberFrame.Tests.Dialog
{
    /// <summary>The plug-in dialog's view (MainWindow.xaml) read against the settings it shows.</summary>
    public class PluginDialogViewTests
    {
        private const string SaveLoadControls = "clr-namespace:TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls";

        private static XDocument View()
        {
            var folder = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "TimberFrame.sln")))
            {
                folder = folder.Parent;
            }

            return XDocument.Load(Path.Combine(folder.FullName, "003_TimberFrame", "src", "PluginCode", "PluginUI", "MainWindow.xaml"));
        }

        [Fact]
        public void TheDialogHoldsTheSaveLoadControlAndACheckedBoxForEachSettingsBlockModifyTakes()
        {
            var view = View();
            // The dialog's settings as it opens on no applied data: a validated new view model.
            var settings = new MainWindowViewModel();
            settings.Validate();
            var json = JObject.FromObject(settings);

            Assert.Single(view.Descendants(XName.Get("SaveLoad", SaveLoadControls)));
            // ComponentContext walks the logical tree: no box inside a template, none unchecked.
            var boxes = view.Descendants(XName.Get("CustomCheckBox", SaveLoadControls)).ToList();
            Assert.Equal(new[] { "General" }, boxes.Select(b => (string)b.Attribute("Attribute")));
            Assert.All(boxes, box =>
            {
                Assert.DoesNotContain(box.Ancestors(), a => a.Name.LocalName.EndsWith("Template"));
                Assert.Null(box.Attribute("IsChecked"));
                Assert.Equal(JTokenType.Object, json.SelectToken((string)box.Attribute("Attribute")).Type);
            });
        }
    }
}
