/*
 * Pairs a grid and a frame dimension setting so both can be saved and loaded together as one
 * sub-setting.
 */
using TimberFrame.DashboardCode.DrawingControls.Creators.FrameDimensionCreators.Models;
using TimberFrame.DashboardCode.DrawingControls.Creators.GridDimensionCreators.Models;

namespace TimberFrame.DashboardCode.DrawingControls.SubSettings
{
    public class DimensionSubSetting
    {
        public GridDimension GridDimension { get; set; }
        public FrameDimension FrameDimension { get; set; }
    }
}
