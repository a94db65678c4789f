/*
 * Loads the start-up feature into a test host, with licensing aimed at a local HTTP server that,
 * as the assertions show, refuses each licence. The tests drive the mode change, the trial window
 * and the buy window, then read the log. Through environment variables, the constructor gives each
 * test its own temp folder for data, model and log, plus a free loopback port for the server.
 * Dispose stops the server and resets the settings, the static License and the log folder, so
 * nothing carries over to the next test. Log lines carry the level between tabs, which Messages
 * and the assertions filter on.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Britemex.Logger.BaseLogger;
using Fusion;
using Tekla.Structures.Ui.WpfKit.Features;
using TimberFrame.Framework.BaseLicensing;
using TimberFrame.Framework.BaseLicensing.BuyWindow;
using TimberFrame.Framework.BaseLicensing.TrialWindow;
using TimberFrame.PanelCode;
using TimberFrame.Tests.Panel;
using Xunit;

namespace TimberFrame.Tests.Licence
{
    /// <summary>
    /// The licence check, the trial and buy windows and the profile, with the panel's feature loaded
    /// in the host, nobody signed in, and the licensing settings pointed at the licence server
    /// stand-in on this machine, which refuses every licence.
    /// </summary>
    public class LicenceTests : IDisposable
    {
        /// <summary>
        /// Matches the signature through which the host's Invoke call sends the mode change.
        /// </summary>
        private delegate void Shell_OnModeChanged(TsMode mode);

        private readonly LicenceServer.LicenceServer _server;
        private readonly Host _host = new Host();

        public LicenceTests()
        {
            var folder = Path.Combine(Path.GetTempPath(), "TimberFrameTests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("FUSION_DATA_FOLDER", folder);
            Environment.SetEnvironmentVariable("TEKLA_MODEL_PATH", folder);
            Environment.SetEnvironmentVariable("BRITEMEX_LOG_DIR", folder);
            // Port 0 lets the OS choose a free port. The listener stops at once so that the server
            // can bind that same port under the prefix.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var prefix = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/api/";
            listener.Stop();
            _server = new LicenceServer.LicenceServer(prefix);
            Properties.Settings.Default.LicenceApiUrl = prefix;
            App.Current.Features.Clear();
            _host.Load(new StartUpFeature());
        }

        public void Dispose()
        {
            _server.Dispose();
            Properties.Settings.Default.Reset();
            // License is static, so it is cleared to keep one test's result from reaching the
            // next.
            StartUpFeature.License = null;
            Environment.SetEnvironmentVariable("BRITEMEX_LOG_DIR", null);
        }

        private static string[] Messages() => File.ReadAllLines(Logger.FilePath).Where(line => line.Contains("\tMESSAGE\t")).ToArray();

        [Fact]
        public void AModeChangeToOperativeModeAsksTheServerAndStoresNoValidLicence()
        {
            _host.Invoke<Shell_OnModeChanged>(m => m(TsMode.Operative));

            Assert.Equal("NotFound", StartUpFeature.License.state);
            Assert.False(StartUpFeature.License.valid);
        }

        [Fact]
        public void ANotFoundLicenceOpensTheTrialWindowWhichRefusesAnInvalidEmailBeforeAskingAndThenShowsTheServersRefusal()
        {
            LicenseTrialWindowViewModel trial = null;
            (string, string, string) prefilled = default;
            // Starts true, so the later false proves that the dialog handler ran and saw the
            // window still open.
            bool closedAfterInvalidEmail = true;
            string[] logAfterInvalidEmail = null;
            _host.UI.DialogShown += viewModel =>
            {
                trial = (LicenseTrialWindowViewModel)viewModel;
                prefilled = (trial.Customer.Name, trial.Customer.Email, trial.Customer.Company);
                trial.Customer.Name = "Jan de Vries";
                trial.Customer.Company = "Houtbouw";
                trial.Customer.Email = "jan.houtbouw.example";
                // An email without @ must be refused with the window left open. The log is copied
                // here, before a valid email is activated.
                trial.Activate(null);
                closedAfterInvalidEmail = trial.Window.IsClosed;
                logAfterInvalidEmail = File.ReadAllLines(Logger.FilePath);
                trial.Customer.Email = "jan@houtbouw.example";
                trial.Activate(null);
            };

            var result = LicenseLogic.CheckLicense(_host);

            Assert.Null(result);
            // Nobody signed in: the customer is filled from the empty profile.
            Assert.Equal((" ", "", ""), prefilled);
            Assert.False(closedAfterInvalidEmail);
            // Keeps the lines from the first MESSAGE on, so index 1 is the line logged right after
            // the refusal message.
            var refusal = logAfterInvalidEmail.SkipWhile(line => !line.Contains("\tMESSAGE\t")).ToArray();
            Assert.EndsWith("Ongeldig emailadres: Vul een geldig email adres in.", refusal.Single(line => line.Contains("\tMESSAGE\t")));
            // Logged, then handed to WPF's message box, which Mono lacks: a warning says why, and no error reached Activate.
            Assert.Contains("\tWARNING\t", refusal[1]);
            Assert.Contains("PresentationFramework", refusal[1]);
            Assert.DoesNotContain(refusal, line => line.Contains("\tERROR\t"));
            // No license check was logged before the invalid-email message, so the email was
            // refused before the server was asked.
            Assert.DoesNotContain(File.ReadAllLines(Logger.FilePath).TakeWhile(line => !line.Contains("Ongeldig")), line => line.Contains("Checking license"));
            // After the valid email, the server's refusal is the last logged message, and the
            // window closes anyway with a Trial licence type.
            Assert.Contains("Create license failed: No licence can be created.", Messages().Last());
            Assert.True(trial.Window.IsClosed);
            Assert.Equal(TimberFrame.Framework.BaseLicensing.Enums.LicenseType.Trial, trial.Customer.LicenseType);
        }

        [Fact]
        public void TheBuyWindowAsksForAMonthlyLicenceAndShowsTheServersRefusal()
        {
            var panel = new OpenPanel();
            panel.OnDialog(viewModel =>
            {
                var buy = (LicenseBuyWindowViewModel)viewModel;
                buy.Customer.Name = "Jan de Vries";
                buy.Customer.Email = "jan@houtbouw.example";
                buy.Activate(null);
                Assert.True(buy.Window.IsClosed);
                Assert.Equal(TimberFrame.Framework.BaseLicensing.Enums.LicenseType.Monthly, buy.Customer.LicenseType);
            });

            // Opens the buy window by its name. The handler given to OnDialog fills it, activates
            // it and checks that it closed asking for a Monthly licence, and the dialog returns
            // null.
            var result = panel.Host.UI.ShowDialog("Britemex.Timber.Frame.Windows.LicenseBuyWindow", null);

            Assert.Null(result);
            Assert.Contains("Create license failed: No licence can be created.", Messages().Last());
        }
    }
}
