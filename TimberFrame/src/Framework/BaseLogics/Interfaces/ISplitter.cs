/*
 * Contract for anything that yields line segments as IEnumerable<Segment3>.
 */
using Tekla.Common.Geometry;
using System.Collections.Generic;

namespace TimberFrame.Framework.BaseLogics.Interfaces
{
    public interface ISplitter
    {
        IEnumerable<Segment3> GetSegments();
    }
}
