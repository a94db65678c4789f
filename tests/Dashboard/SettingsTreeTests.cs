/*
 * Each test instance sets BRITEMEX_LOG_DIR to a new GUID-named folder under the temp path and
 * clears it in Dispose. The test then loads the dashboard's sub-settings with an empty selection
 * and reads the lines of the file at Logger.FilePath.
 */
using System;
using System.IO;
using System.Linq;
using Britemex.Logger.BaseLogger;
using Xunit;
using static TimberFrame.Tests.Dashboard.Dashboards;

namespace TimberFrame.Tests.Dashboard
{
    /// <summary>The dashboard's settings tree asked for with no wall selected.</summary>
    public class SettingsTreeTests : IDisposable
    {
        public SettingsTreeTests() =>
            Environment.SetEnvironmentVariable("BRITEMEX_LOG_DIR", Path.Combine(Path.GetTempPath(), "TimberFrameTests", Guid.NewGuid().ToString("N")));

        public void Dispose() => Environment.SetEnvironmentVariable("BRITEMEX_LOG_DIR", null);

        [Fact]
        public void WithNothingSelectedTheSettingsTreeTellsTheUserToSelectAWall()
        {
            var dashboards = new Dashboards();
            // With no arguments the selector is given an empty list, leaving nothing selected.
            Select();
            var dashboard = dashboards.Dashboard();

            dashboard.LoadSubSettings();

            var lines = File.ReadAllLines(Logger.FilePath);
            // The level field sits between tabs, so "\tMESSAGE\t" matches the level and not text
            // elsewhere in a line.
            Assert.Contains(lines, line => line.Contains("\tMESSAGE\t") && line.Contains("Geen plugins geselecteerd"));
            Assert.DoesNotContain(lines, line => line.Contains("\tERROR\t"));
            // SubSettings stays null when nothing is selected.
            Assert.Null(dashboard.SubSettings);
        }
    }
}
