/*
 * Holds a three-axis end offset, which converts implicitly into a Tekla Offset.
 */
using Tekla.Structures.Model;

namespace TimberFrame.Framework.BaseObjects.Parts
{
    public class OffsetQ
    {
        /// <summary>
        /// Sideways offset
        /// </summary>
        public double X { get; set; }
        /// <summary>
        /// Depht offset
        /// </summary>
        public double Y { get; set; }
        /// <summary>
        /// Forward/Back offset
        /// </summary>
        public double Z { get; set; }

        /// <summary>
        /// Copies X, Y and Z into Dx, Dy and Dz. The offset argument must not be null.
        /// </summary>
        public static implicit operator Offset(OffsetQ offset)
        {
            return new Offset
            {
                Dx = offset.X,
                Dy = offset.Y,
                Dz = offset.Z
            };
        }
    }
}
