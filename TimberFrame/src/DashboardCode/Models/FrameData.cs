/*
 * Groups the frame-level settings. GetDefault sets the height and the default profile width and
 * height to zero, creates a fresh CustomPhase and FrameBeamQ, and takes an empty AssemblyProperty
 * from GetDefaultEmpty.
 */
using TimberFrame.PluginCode.Plugin.Creators.AssemblyPropertyCreators.Models;
using TimberFrame.PluginCode.Plugin.Models;
using TimberFrame.PluginCode.Plugin.Profiles;

namespace TimberFrame.DashboardCode.Models
{
    public class FrameData
    {
        /// <summary>
        /// A plain new FrameData leaves every reference-type property null, so use GetDefault when
        /// all of them must be set.
        /// </summary>
        public CustomPhase CustomPhase { get; set; } = null!;
        public double Height { get; set; }
        public FrameBeamQ FrameBeamQ { get; set; } = null!;
        public double DefaultProfileWidth { get; set; }
        public double DefaultProfileHeight { get; set; }
        public AssemblyProperty AssemblyProperty { get; set; } = null!;

        public static FrameData GetDefault()
        {
            return new FrameData()
            {
                CustomPhase = new CustomPhase(),
                Height = 0.0,
                FrameBeamQ = new FrameBeamQ(),
                DefaultProfileHeight = 0.0,
                DefaultProfileWidth = 0.0,
                AssemblyProperty = AssemblyProperty.GetDefaultEmpty()
            };
        }
    }
}
