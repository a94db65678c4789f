/*
 * Contract for any source that yields a sequence of Segment3 values on request.
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace TimberDimensions.Framework.BaseLogics.Interfaces
{
    public interface ISplitter
    {
        IEnumerable<Segment3> GetSegments();
    }
}
