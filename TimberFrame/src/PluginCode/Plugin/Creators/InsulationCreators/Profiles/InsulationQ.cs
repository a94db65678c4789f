using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Profiles;

namespace TimberFrame.PluginCode.Plugin.Creators.InsulationCreators.Profiles
{
    public class InsulationQ : FramePlateQ
    {
        /// <summary>
        /// Default for the whole wall: 100 thick and placed behind.
        /// </summary>
        public static InsulationQ GetDefault()
        {
            return new()
            {
                Name = "ISOLATIE",
                Thickness = 100,
                Material = "ISOLATIE",
                Depth = Depth.Behind,
                Class = 7
            };
        }

        /// <summary>
        /// Default for a plate's outside profile: 28 thick and placed in front, unlike GetDefault.
        /// </summary>
        public static InsulationQ GetDefaultForProfile()
        {
            return new() { Name = "ISOLATIE", Thickness =  28, Material = "ISOLATIE", Depth = Depth.Front , Class = 7};
        }
    }
}
