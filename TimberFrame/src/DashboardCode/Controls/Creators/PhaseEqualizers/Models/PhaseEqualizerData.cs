/*
 * Settings for PhaseEqualizer, where StartNumber is multiplied by each phase number. The default
 * of 1 makes the start number equal to the phase number.
 */
namespace TimberFrame.DashboardCode.Controls.Creators.PhaseEqualizers.Models
{
    public class PhaseEqualizerData
    {
        public bool ChangeStartNumber { get; set; }
        public int StartNumber { get; set; }

        public static PhaseEqualizerData GetDefault()
        {
            return new PhaseEqualizerData()
            {
                ChangeStartNumber = false,
                StartNumber = 1,
            };
        }
    }
}
