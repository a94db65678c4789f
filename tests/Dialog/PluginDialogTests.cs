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
    /// Framework calls its buttons make that need no window; the window itself (WPF) does not run here.
    /// </summary>
    public class PluginDialogTests
    {
        private const string PluginName = "Britemex_Timber_Frame";

        private const string ManualStuds = "{\"General\": {\"Frame\": {\"StanchionDivideOption\": 2, \"MiddleStanchionDistances\": [1000, 1500, 2000]}}}";

        [Fact]
        public void ModifyGoesToEverySelectedWallOnceAndGetReadsTheFirstWallsSettings()
        {
            var first = new Wall(Wall.Rectangle(6000, 2700, ManualStuds));
            var second = Program.PlaceWall(JObject.Parse(Wall.Rectangle(6000, 2700)));
            new ModelObjectSelector().Select(new ArrayList { first.Beams("STIJL")[0], first.Component, second });

            // OnModifiedClicked merges the dialog into each of these (ComponentContext, which takes
            // the WPF window: followed only through the code).
            Assert.Equal(new[] { first.Component.Identifier.ID, second.Identifier.ID },
                new object().GetComponentList().Select(c => c.Identifier.ID));
            // GetButton: the first selected component's settings as the dialog's type.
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
