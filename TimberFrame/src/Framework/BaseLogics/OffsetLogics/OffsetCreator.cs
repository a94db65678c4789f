/*
 * Concrete offsetter that uses the per-edge offsets and the default given to its constructor. The
 * default is 0.0. It keeps the side vector unchanged, so each edge moves along the polygon normal
 * crossed with its direction.
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace TimberFrame.Framework.BaseLogics.OffsetLogics
{
    public class OffsetCreator: BasePolygonOffsetter
    {
        private readonly List<double> _offsets;
        private readonly double _defaultOffset;

        public OffsetCreator(List<Vector3> points, List<double> offsets, double defaultOffset = 0.0) : base(points)
        {
            // The list is kept by reference, so later changes to it affect the next GetPoints
            // call.
            _offsets = offsets;
            _defaultOffset = defaultOffset;
        }

        protected override List<double> GetOffsets()
        {
            return _offsets;
        }

        protected override double GetDefaultOffset()
        {
            return _defaultOffset;
        }

        protected override UnitVector3 GetMoveDirection(UnitVector3 vector)
        {
            return vector;
        }
    }
}
