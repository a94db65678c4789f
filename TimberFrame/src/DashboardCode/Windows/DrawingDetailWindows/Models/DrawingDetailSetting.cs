/*
 * Holds the values that drive detail drawing creation, including the two beam attribute names that
 * GetSelectedObjects reads in order.
 */
namespace TimberFrame.DashboardCode.Windows.DrawingDetailWindows.Models
{
    public class DrawingDetailSetting
    {
        public int Scale { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public string DrawingSetting { get; set; }
        public string ViewSetting { get; set; }
        public string Name { get; set; }
        public string Title1 { get; set; }
        public string DetailUda { get; set; }
        public string DetailSecondUda { get; set; }

        /// <summary>
        /// Returns a new instance on each call, so a caller that edits its copy never changes the
        /// defaults seen later. DetailUda is the primary attribute, and DetailSecondUda is the
        /// fallback used when the primary is empty.
        /// </summary>
        public static DrawingDetailSetting GetDefault()
        {
           return new DrawingDetailSetting()
            {
                Scale = 2,
                Name = "Detail",
                DrawingSetting = "standard",
                ViewSetting = "standard",
                Title1 = "Detail tekening",
                X = 250,
                Y = 250,
                Z = 250,
                DetailUda = "DET_NUMBER",
                DetailSecondUda = "DET_NUMBER2"
            };
        }
    }
}
