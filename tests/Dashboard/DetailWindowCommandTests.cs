/*
 * Loads a Ribbon feature that records every command it is offered, then the dashboard's start-up
 * feature, and runs the command named for the detail-drawing window twice. It also collects each
 * view model the host's UI reports as shown, and expects exactly one: the first run opens the
 * window, and the second only brings it forward.
 */
using System.Collections.Generic;
using System.Linq;
using Fusion;
using Tekla.Structures.Ui.WpfKit.Commands;
using TimberFrame.DashboardCode;
using TimberFrame.DashboardCode.Windows.DrawingDetailWindows;
using Xunit;

namespace TimberFrame.Tests.Dashboard
{
    /// <summary>The dashboard feature's ribbon command for the detail-drawing window, clicked in the host.</summary>
    public class DetailWindowCommandTests
    {
        /// <summary>The host's ribbon: the command repository that keeps what the features add.</summary>
        public class Ribbon : Feature
        {
            /// <summary>
            /// Commands are kept in the order they arrive. The test looks one up by Name with
            /// Single, which fails if the name is missing or appears twice.
            /// </summary>
            public List<TsCommand> Commands { get; } = new List<TsCommand>();

            [PublishedMethod]
            public bool CommandRepository_TryAddCommand(TsCommand command)
            {
                // No duplicate is refused: every command offered is appended and reported as
                // added.
                Commands.Add(command);
                return true;
            }
        }

        [Fact]
        public void TheDetailDrawingCommandShowsTheDetailWindowAndThenBringsItForward()
        {
            // App.Current is shared across tests, so features loaded by earlier tests are cleared
            // first.
            App.Current.Features.Clear();
            var host = new Host();
            var ribbon = new Ribbon();
            host.Load(ribbon);
            host.Load(new StartUpFeature());
            var shown = new List<ViewModel>();
            host.UI.WindowShown += shown.Add;
            var command = ribbon.Commands.Single(c => c.Name == "Britemex.Timber.Dashboard.Windows.DrawingDetailWindow");

            command.Execute(null);
            // The second run must not raise WindowShown again; Assert.Single below fails on two
            // shown windows.
            command.Execute(null);

            Assert.IsType<DrawingDetailWindowViewModel>(Assert.Single(shown));
        }
    }
}
