/*
 * Holds the outside and inside plate settings, plus three layer switches per side. GetDefault
 * gives each side its own Plate with a fresh FramePlateQ and leaves all six switches false.
 */
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Profiles;

namespace TimberFrame.DashboardCode.Models
{
    public class PlateData
    {
        /// <summary>
        /// Plain construction leaves both plates null; only GetDefault attaches a plate with its
        /// PlateQ set.
        /// </summary>
        public Plate OutsidePlate { get; set; } = null!;
        public Plate InsidePlate { get; set; } = null!;

        public bool FirstOutsideLayer { get; set; }
        public bool SecondOutsideLayer { get; set; }
        public bool ThirdOutsideLayer { get; set; }

        public bool FirstInsideLayer { get; set; }
        public bool SecondInsideLayer { get; set; }
        public bool ThirdInsideLayer { get; set; }

        public static PlateData GetDefault()
        {
            var outsidePlate = new Plate()
                {PlateQ = new FramePlateQ()};
            var insidePlate = new Plate()
                {PlateQ = new FramePlateQ()};

            return new PlateData()
            {
                OutsidePlate = outsidePlate,
                InsidePlate = insidePlate,
            };
        }
    }
}
