/*
 * Holds the anchor settings: a change-notifying list of anchor lines and the anchor beam settings.
 * GetDefault fills both, while a plain new AnchorData leaves them null.
 */
using System.Collections.ObjectModel;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Models;
using Newtonsoft.Json.Linq;

namespace TimberFrame.DashboardCode.Models
{
    public class AnchorData
    {
        public ObservableCollection<AnchorLine> AnchorLines { get; set; } = null!;
        public AnchorQ AnchorBeamQ { get; set; } = null!;

        /// <summary>
        /// Starts with no anchor lines and the beam settings from AnchorQ.GetDefault.
        /// </summary>
        public static AnchorData GetDefault()
        {
            return new AnchorData()
            {
                AnchorLines = new ObservableCollection<AnchorLine>(),
                AnchorBeamQ = AnchorQ.GetDefault()
            };
        }
    }
}
