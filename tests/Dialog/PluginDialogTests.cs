using System;
using System.Collections;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using TimberFrame.Example;
using TimberFrame.Framework.BaseExtensions.FrameworkExtensions;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;
using TimberFrame.PluginCode.Plugin.ViewModels;
using TimberFrame.Tests.Plugin;
using Xunit;

namespace TimberFrame.Tests.Dialog
{
    /// <summary>
    /// The jobs of the plug-in dialog (MainWindow with OkApplyModifyGetCheckCancel) through the
    /// Framework calls its buttons make; the window itself (WPF) does not run here.
    /// </summary>
    public class PluginDialogTests
    {
        private const string PluginName = "Britemex_Timber_Frame";

        private const string ManualStuds = "{\"General\": {\"Frame\": {\"StanchionDivideOption\": 2, \"MiddleStanchionDistances\": [1000, 1500, 2000]}}}";

        [Fact]
        public void ModifyWritesTheDialogSettingsToEverySelectedWallRerunsThemAndGetReadsThemBack()
        {
            var first = new Wall(Wall.Rectangle(6000, 2700));
            var second = Program.PlaceWall(JObject.Parse(Wall.Rectangle(6000, 2700)));
            new ModelObjectSelector().Select(new ArrayList { first.Beams("STIJL")[0], first.Component, second });
            var dialogSettings = Program.Settings(JObject.Parse(ManualStuds));

            // OnModifiedClicked: each selected component gets the dialog's view model and is modified.
            foreach (var component in new object().GetComponentList())
            {
                component.AppendLineToDatabase(dialogSettings);
                component.Modify();
            }

            Assert.All(new[] { first.Component, second }, wall =>
                Assert.Equal(new[] { 19.0, 57.0, 1000, 2500, 4500, 5943, 5981 }, new Wall(wall).StudPositions(2700)));
            // Then GetButton: the first selected component's settings as the dialog's type.
            var got = ((JObject)new object().GetComponent().GetViewModel()).ToObject<MainWindowViewModel>();
            Assert.Equal(new[] { 1000.0, 1500, 2000 }, got.General.Frame.MiddleStanchionDistances);
        }

        [Fact]
        public void WithNothingAppliedTheDialogOpensOnTheStandardSettingsFile()
        {
            var modelPath = Path.Combine(Path.GetTempPath(), "TimberFrameTests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TEKLA_MODEL_PATH", modelPath);
            // The save/load control saves "<name>.<plug-in>.britemex.json" in the model's attributes folder.
            Directory.CreateDirectory(Path.Combine(modelPath, "attributes"));
            File.WriteAllText(Path.Combine(modelPath, "attributes", "standard." + PluginName + ".britemex.json"),
                JsonConvert.SerializeObject(Program.Settings(JObject.Parse(ManualStuds)), Formatting.Indented));

            // DataLoadedFromApplied: no applied settings, so the instance file.
            Assert.Null(PluginName.GetViewModelFromAppliedData());
            var opened = ((JObject)new object().GetInstanceFromFile(PluginName)).ToObject<MainWindowViewModel>();
            Assert.Equal(new[] { 1000.0, 1500, 2000 }, opened.General.Frame.MiddleStanchionDistances);
        }
    }
}
