using System;
using System.IO;
using System.Linq;
using Fusion;
using TimberFrame.Framework.BaseLicensing.TrialWindow;
using TimberFrame.PanelCode;
using Xunit;
using Britemex.Logger.BaseLogger;

namespace TimberFrame.Tests.Licence
{
    /// <summary>
    /// What the code shows the user in a message window is logged, then handed to WPF's message box;
    /// Mono has no WPF, so here the log also tells why no box was shown, and the caller goes on.
    /// </summary>
    public class MessageWindowTests : IDisposable
    {
        public MessageWindowTests()
        {
            var folder = Path.Combine(Path.GetTempPath(), "TimberFrameTests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("FUSION_DATA_FOLDER", folder);
            Environment.SetEnvironmentVariable("TEKLA_MODEL_PATH", folder);
            Environment.SetEnvironmentVariable("BRITEMEX_LOG_DIR", folder);
        }

        public void Dispose() => Environment.SetEnvironmentVariable("BRITEMEX_LOG_DIR", null);

        [Fact]
        public void ARefusalInTheTrialWindowIsLoggedAndHandedToTheMessageBoxAndTheWindowGoesOn()
        {
            App.Current.Features.Clear();
            var host = new Host();
            host.Load(new StartUpFeature());
            LicenseTrialWindowViewModel trial = null;
            host.UI.DialogShown += viewModel =>
            {
                trial = (LicenseTrialWindowViewModel)viewModel;
                trial.Customer.Email = "jan.houtbouw.example";
                trial.Activate(null);
            };

            host.UI.ShowDialog("Britemex.Timber.Frame.Windows.LicenseTrialWindow", null);

            var lines = File.ReadAllLines(Logger.FilePath).SkipWhile(line => !line.Contains("\tMESSAGE\t")).ToArray();
            Assert.EndsWith("Ongeldig emailadres: Vul een geldig email adres in.", lines[0]);
            Assert.Contains("\tWARNING\t", lines[1]);
            Assert.Contains("PresentationFramework", lines[1]);
            // No error reached Activate: the window stays open for a valid address.
            Assert.DoesNotContain(lines, line => line.Contains("\tERROR\t"));
            Assert.False(trial.Window.IsClosed);
        }
    }
}
