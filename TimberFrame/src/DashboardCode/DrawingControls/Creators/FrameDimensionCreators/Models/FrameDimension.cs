/*
 * Holds the frame dimensioning options: the dimension attribute name, the offset distance of the
 * set, and whether grid plane crossings are added. GetDefault returns "standard", 300 and true.
 */
namespace TimberFrame.DashboardCode.DrawingControls.Creators.FrameDimensionCreators.Models
{
    public class FrameDimension
    {
        public string Setting { get; set; }
        public double Distance { get; set; }
        public bool DimensionGrid { get; set; }

        public static FrameDimension GetDefault()
        {
            return new FrameDimension()
            {
                Setting = "standard",
                Distance = 300,
                DimensionGrid = true
            };
        }
    }
}
