/*
 * Describes a plane by an origin and two in-plane axis vectors, in two identically shaped classes
 * kept apart for cut planes and fit planes.
 */
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseObjects.Parts;

namespace TimberFrame.Framework.BaseObjects.Booleans
{
   public class CutPlaneQ
   {
        public Vector3 Origin { get; set; }
        public Vector3 AxisX { get; set; }
        public Vector3 AxisY { get; set; }
    }
    public class FitPlaneQ
    {
        public Vector3 Origin { get; set; }
        public Vector3 AxisX { get; set; }
        public Vector3 AxisY { get; set; }
    }
}
