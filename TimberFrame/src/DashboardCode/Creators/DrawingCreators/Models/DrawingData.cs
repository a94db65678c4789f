/*
 * Pairs a model beam with the Uda string that DrawingCreator groups on, giving one drawing per
 * distinct value.
 */
using Tekla.Structures.Drawing;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace TimberFrame.DashboardCode.Creators.DrawingCreators.Models
{
    public class DrawingData
    {
        public Beam Beam { get; set; }
        public string Uda { get; set; }
    }
}
