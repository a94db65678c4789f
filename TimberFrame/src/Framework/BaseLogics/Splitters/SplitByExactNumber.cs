/*
 * Cuts the segment into _exactNumber equal pieces with one Gap between neighbours and none at the
 * ends. For length 1000, gap 10 and 3 pieces: 1000-2*10=980, so each piece is about 326.67.
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace TimberFrame.Framework.BaseLogics.Splitters
{
    public class SplitByExactNumber : BaseSplitter
    {
        private readonly int _exactNumber;

        public SplitByExactNumber(Segment3 segment, double gap,int exactNumber) : base(segment, gap)
        {
            _exactNumber = exactNumber;
        }

        public override IEnumerable<Segment3> GetSegments()
        {
            var ret = new List<Segment3>();

            var lengte = base.GetSegmentLength();
            // Removes the space of the count minus one inner gaps before sharing out the length.
            var lengteBolPijlNul = lengte-((_exactNumber-1)*base.Gap);
            var lengtePerBol = lengteBolPijlNul / _exactNumber;

            var startPointBol = base.Segment.NegativeEnd;
            // A count of 0 runs no loop and returns an empty list.
            for (var i = 0; i < _exactNumber; i++)
            {
                var endpoint = startPointBol + base.Direction * lengtePerBol;
                ret.Add(new Segment3(startPointBol,endpoint));
                startPointBol = endpoint + base.Direction * base.Gap;
            }

            return ret;
        }
    }
}
