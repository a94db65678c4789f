/*
 * An edge between two analyzed corners, returned either as a plain segment or shortened at the
 * ends whose corner is Inside.
 */
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Merger.MergerEnums;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper.Merger.MergerModels
{
    public class MergerSegmentX
    {
        public MergerVectorX NegativeEnd { get; set; }
        public MergerVectorX PositiveEnd { get; set; }

        public Segment3 GetSegment()
        {
            return new Segment3(NegativeEnd.Point, PositiveEnd.Point);
        }

        /// <summary>
        /// start applies only to an Inside negative end and end only to an Inside positive end, and
        /// both are passed negated to ResizeFromBothSides. E.g. start 10 and end 5 with only the
        /// negative end Inside gives ResizeFromBothSides(-10, 0). Outside ends keep their point.
        /// </summary>
        public Segment3 GetSegmentExtended(double start = 0, double end = 0)
        {
            var returnValue = new Segment3(NegativeEnd.Point, PositiveEnd.Point);
            if (NegativeEnd.CornerType == MergeCornerType.Inside && PositiveEnd.CornerType == MergeCornerType.Inside)
            {
                return returnValue.ResizeFromBothSides(-start, -end);
            }

            if (NegativeEnd.CornerType == MergeCornerType.Inside)
            {
                return returnValue.ResizeFromBothSides(-start, 0);
            }

            if (PositiveEnd.CornerType == MergeCornerType.Inside)
            {
                return returnValue.ResizeFromBothSides(0, -end);
            }

            return returnValue;
        }
    }
}
