/*
 * Pairs a point with its chamfer for contour and poly-beam corners. It converts chamfers between
 * this project's ChamferQ and Tekla's Chamfer in both directions.
 */
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Model = Tekla.Structures.Model;

namespace TimberFrame.Framework.BaseObjects.Parts
{
    /// <summary>
    /// Point and Chamfer are set only by a constructor. The object cannot be changed afterwards.
    /// </summary>
    public class PolyPointQ
    {
        public Vector3 Point { get; }

        public ChamferQ Chamfer { get; }

        /// <summary>
        /// The chamfer is kept as given, even null. The conversion to a Tekla Chamfer later turns
        /// null into a default one.
        /// </summary>
        public PolyPointQ(Vector3 point, ChamferQ chamfer)
        {
            Point = point;
            Chamfer = chamfer;
        }

        /// <summary>
        /// Copies each field of the Tekla chamfer, casting its type by numeric value. The chamfer
        /// must not be null.
        /// </summary>
        public PolyPointQ(Vector3 point, Model.Chamfer chamfer)
        {
            Point = point;
            Chamfer = new ChamferQ
            {
                Type = (TimberFrame.Framework.BaseObjects.Parts.ChamferType)chamfer.Type,
                ChamferX = chamfer.X,
                ChamferY = chamfer.Y,
                Dz1 = chamfer.DZ1,
                Dz2 = chamfer.DZ2
            };
        }
        /// <summary>
        /// A new ChamferQ has all distances at zero and Type equal to the ChamferType value 0.
        /// </summary>
        public PolyPointQ(Vector3 point)
        {
            Point = point;
            Chamfer = new ChamferQ();
        }
        /// <summary>
        /// Converts a Tekla Point through ToVector3 and gives it an empty chamfer.
        /// </summary>
        public PolyPointQ(Point point)
        {
            Point = point.ToVector3();
            Chamfer = new ChamferQ();
        }
    }

    /// <summary>
    /// Chamfer settings that convert field by field into a Tekla Chamfer. X maps to ChamferX, Y to
    /// ChamferY, DZ1 to Dz1 and DZ2 to Dz2.
    /// </summary>
    public class ChamferQ
    {
        /// <summary>
        /// Chamfer in X
        /// </summary>
        public double ChamferX { get; set; }
        /// <summary>
        /// Chamfer in Y
        /// </summary>
        public double ChamferY { get; set; }


        /// <summary>
        /// Offset of chamfer X
        /// </summary>
        public double Dz1 { get; set; }
        /// <summary>
        /// offset of chamfer Y
        /// </summary>
        public double Dz2 { get; set; }
        /// <summary>
        /// Type of chamfer
        /// </summary>
        public ChamferType Type { get; set; }
        public static implicit operator Model.Chamfer(ChamferQ chamfer)
        {
            // A null chamfer yields a default Tekla Chamfer instead of throwing.
            if (chamfer == null)
            {
                return new Model.Chamfer();
            }

            return new Model.Chamfer
            {
                DZ1 = chamfer.Dz1,
                DZ2 = chamfer.Dz2,
                Type = (Tekla.Structures.Model.Chamfer.ChamferTypeEnum)chamfer.Type,
                X = chamfer.ChamferX,
                Y = chamfer.ChamferY
            };
        }
    }
}
