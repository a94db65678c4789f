/*
 * Offsetter configured entirely through its constructor: it returns the given per-edge offsets and
 * default, and keeps the normal × edge move direction unchanged.
 */
using System.Collections.Generic;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;

namespace TimberDimensions.Framework.BaseLogics.OffsetLogics
{
    public class OffsetCreator : BasePolygonOffsetter
    {
        private readonly List<double> _offsets;
        private readonly double _defaultOffset;
        
        public OffsetCreator(List<Tekla.Common.Geometry.Vector3> points,List<double> offsets, double defaultOffset) : base(points)
        {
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

        /// <summary>
        /// Returns the direction as given, so a positive offset moves each edge along normal × edge
        /// direction and a negative one the other way.
        /// </summary>
        protected override UnitVector3 GetMoveDirection(UnitVector3 vector)
        {
            return vector;
        }
    }
}
