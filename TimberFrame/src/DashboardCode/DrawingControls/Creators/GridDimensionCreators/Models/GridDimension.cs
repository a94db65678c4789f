/*
 * Grid dimensioning options: the dimension attribute name and the offset distance, defaulting to
 * "standard" and 600.
 */
namespace TimberFrame.DashboardCode.DrawingControls.Creators.GridDimensionCreators.Models
{
    public class GridDimension
    {
        public string Setting { get; set; }
        public double Distance { get; set; }

        public static GridDimension GetDefault()
        {
            return new GridDimension()
            {
                Setting = "standard",
                Distance = 600
            };
        }
    }
}
