/*
 * Keeps the segment, the gap and a length; GetSegments returns a new empty list whatever the
 * input.
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace TimberFrame.Framework.BaseLogics.Splitters
{
    public class SplitByRestLengthEquallyDivided: BaseSplitter
    {
        private readonly double _length;

        public SplitByRestLengthEquallyDivided(Segment3 segment, double gap, double length) : base(segment, gap)
        {
            _length = length;
        }

        public override IEnumerable<Segment3> GetSegments()
        {
            var ret = new List<Segment3>();

            return ret;
        }
    }
}
