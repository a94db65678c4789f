using TimberFrame.PluginCode.Plugin.Creators.InsulationCreators.Profiles;

namespace TimberFrame.PluginCode.Plugin.Creators.InsulationCreators.Models
{
    /// <summary>
    /// Settings for up to two insulation layers. The second layer is stacked on the first.
    /// </summary>
    public class Insulation
    {
        public bool Create { get; set; }
        public InsulationQ FirstInsulationQ { get; set; }


        public bool CreateSecond { get; set; }
        public InsulationQ SecondInsulationQ { get; set; }

        public static Insulation GetDefault()
        {
            // Both layers start switched off. The second profile is still filled in, so turning on
            // CreateSecond never meets a null profile.
            return new Insulation
            {
                Create = false,
                FirstInsulationQ = InsulationQ.GetDefault(),
                SecondInsulationQ = InsulationQ.GetDefault()
            };
        }

        public static Insulation GetDefaultForProfile()
        {
            // Same as GetDefault, but it uses the thinner front-side profile defaults.
            return new Insulation
            {
                Create = false,
                FirstInsulationQ = InsulationQ.GetDefaultForProfile(),
                SecondInsulationQ = InsulationQ.GetDefaultForProfile()
            };
        }
    }
}
