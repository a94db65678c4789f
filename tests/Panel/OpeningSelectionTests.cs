using System.Linq;
using Tekla.Common.Geometry;
using TimberFrame.PanelCode.SubControls.OpeningControls;
using Xunit;
using static TimberFrame.Communicators.Communicator;

namespace TimberFrame.Tests.Panel
{
    /// <summary>The openings section: which opening is selected after one is added.</summary>
    public class OpeningSelectionTests
    {
        [Fact]
        public void AnOpeningAddedLeftOfAnotherIsTheSelectedOne()
        {
            var panel = new OpenPanel(PanelTests.Window);
            var openings = panel.Section<OpeningControlViewModel, Activate_BritemexTimberFrame_OpeningControl>("Britemex.Timber.Frame.Opening");

            openings.AddWindowWithPicker();
            panel.Wall.Connection.Picker.Pick(new Vector3(1000, 0, 800));
            panel.Wall.Connection.Picker.Pick(new Vector3(2200, 0, 2000));

            var added = panel.Wall.Stored.General.Openings.Single(o => o.CenterPoint.X == 1600);
            Assert.Equal((1600.0, added.Guid), (openings.SelectedOpening.CenterPoint.X, openings.SelectedOpening.Guid));
        }
    }
}
