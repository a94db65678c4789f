/*
 * Holds opening settings: a height and two separate FrameBeamQ groups. GetDefault sets the height
 * to zero and gives each group its own new instance.
 */
using TimberFrame.PluginCode.Plugin.Profiles;

namespace TimberFrame.DashboardCode.Models
{
    public class OpeningData
    {
        public double Height { get; set; }
        public FrameBeamQ AdjustmentBeamQ { get; set; } = null!;
        public FrameBeamQ DaySideQ { get; set; } = null!;

        public static OpeningData GetDefault()
        {
            return new OpeningData()
            {
                Height = 0,
                AdjustmentBeamQ = new FrameBeamQ(),
                DaySideQ = new FrameBeamQ(),
            };
        }
    }
}
