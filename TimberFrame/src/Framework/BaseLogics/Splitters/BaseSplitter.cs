/*
 * Base for strategies that cut a Segment3 into pieces separated by Gap. It stores the segment and
 * the gap, takes the direction once from the segment, and gives subclasses the segment's length.
 */
using System.Collections.Generic;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseLogics.Interfaces;

namespace TimberFrame.Framework.BaseLogics.Splitters
{
    public abstract class BaseSplitter: ISplitter
    {
        protected Segment3 Segment { get; }
        protected UnitVector3 Direction { get; }
        public double Gap { get; }

        protected BaseSplitter(Segment3 segment,double gap)
        {
            Segment = segment;
            Gap = gap;
            Direction = segment.Direction;
        }

        public abstract IEnumerable<Segment3> GetSegments();

        protected double GetSegmentLength()
        {
            return this.Segment.Length();
        }
    }
}
