/*
 * Builds a Tekla ContourPlate from a list of PolyPointQ corners, each with its chamfer, and
 * inserts it. The parameterless Insert uses OriginalPoints, and returns null when they are missing
 * or when any step throws.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.Framework.BaseObjects.Parts
{
    public class ContourPlateQ : BaseBeamQ
    {
        /// <summary>
        /// Points for polybeam
        /// </summary>
        public List<Vector3> Points { get; set; }
        /// <summary>
        /// Original chamfered points for polybeam
        /// </summary>
        public IEnumerable<PolyPointQ> OriginalPoints { get; set; }

        public ContourPlate Insert(IEnumerable<PolyPointQ> points)
        {
            // Only name, profile, material, class, finish, Depth, Plane, PlaneOffset and part
            // numbering are set. Profile goes through unchanged, without BeamQ's comma
            // replacement.
            var poly = new ContourPlate
            {
                Name = Name,
                Profile = { ProfileString = Profile },
                Material = { MaterialString = Material },
                Class = Class.ToString(),
                Finish = Finish,
                Position =
                {
                    Depth = (Tekla.Structures.Model.Position.DepthEnum)Depth,
                    Plane = (Tekla.Structures.Model.Position.PlaneEnum)Plane,
                    PlaneOffset = PlaneOffset,
                },
                PartNumber =
                {
                    Prefix = PartPrefix,
                    StartNumber = PartNumber
                }
            };
            foreach (var point in points.ToList())
            {
                // Each ChamferQ converts implicitly to a Tekla Chamfer. A null chamfer becomes a
                // default Chamfer.
                poly.AddContourPoint(new ContourPoint(point.Point.ToPoint(), point.Chamfer));
            }
            poly.Insert();
            return poly;
        }

        public virtual Part Insert()
        {
            try
            {
                // When OriginalPoints is null, nothing is inserted and null is returned.
                if (OriginalPoints != null)
                {
                    return Insert(OriginalPoints);
                }
                
            }
            catch (System.Exception)
            {
                // The exception is swallowed after logging, so callers only see the null result.
                this.LogError("Error in Insert in PolyBeamQ");
            }            
            return null;
        }
    }
}
