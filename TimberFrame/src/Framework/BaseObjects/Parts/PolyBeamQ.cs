/*
 * Inserts a part through a chain of PolyPointQ points, choosing the Tekla type by point count.
 * Exactly two points give a straight Beam. Any other count gives a PolyBeam with one contour point
 * per entry, chamfers included. The parameterless Insert feeds OriginalPoints through this path.
 * It returns null if those points are missing or an exception occurs.
 */
using Tekla.Common.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.Framework.BaseObjects.Parts
{
    public class PolyBeamQ : BaseBeamQ
    {
        /// <summary>
        /// Points for polybeam
        /// </summary>
        public List<Vector3> Points { get; set; }
        /// <summary>
        /// Original chamfered points for polybeam
        /// </summary>
        public List<PolyPointQ> OriginalPoints { get; set; }
        public Part Insert(IEnumerable<PolyPointQ> points)
        {
            // The points are materialized once so they can be counted and walked without
            // enumerating the source again.
            var points2 = points.ToList();
            // For example, two points produce a Beam, and three produce a PolyBeam with three
            // contour points.
            if (points2.Count == 2)
            {
                // This branch uses only the first and last Point, so chamfers on the two points
                // are dropped. It applies DepthOffset, the assembly numbering, the end offsets and
                // the cast unit type.
                var beam = new Beam(points2.First().Point.ToPoint(), points2.Last().Point.ToPoint())
                {
                    Name = Name,
                    Profile = { ProfileString = Profile },
                    Material = { MaterialString = Material },
                    Class = Class.ToString(),
                    Finish = Finish,
                    Position =
                    {
                        Depth = (Tekla.Structures.Model.Position.DepthEnum)Depth,
                        DepthOffset = DepthOffset,
                        Plane = (Tekla.Structures.Model.Position.PlaneEnum)Plane,
                        PlaneOffset = PlaneOffset,
                        Rotation = (Tekla.Structures.Model.Position.RotationEnum)Rotation,
                    },
                    PartNumber =
                    {
                        Prefix = PartPrefix,
                        StartNumber = PartNumber
                    },
                    AssemblyNumber =
                    {
                        Prefix = AssemblyPrefix,
                        StartNumber = AssemblyNumber
                    },
                    StartPointOffset = StartOffset,
                    EndPointOffset = EndOffset,
                    CastUnitType = (Tekla.Structures.Model.Part.CastUnitTypeEnum)this.CastUnitType
                };
                beam.Insert();
                return beam;
                
            }
            else
            {
                // The PolyBeam branch does not set DepthOffset, the end offsets or CastUnitType.
                // RotationOffset is not set in either branch.
                var poly = new PolyBeam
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
                        Rotation = (Tekla.Structures.Model.Position.RotationEnum)Rotation,
                    },
                PartNumber =
                {
                    Prefix = PartPrefix,
                    StartNumber = PartNumber
                },
                AssemblyNumber =
                {
                    Prefix = AssemblyPrefix,
                    StartNumber = AssemblyNumber
                }
            };
                foreach (var point in points2)
                {
                    // Each ChamferQ converts implicitly to a Tekla Chamfer. A null one becomes a
                    // default Chamfer.
                    poly.AddContourPoint(new ContourPoint(point.Point.ToPoint(), point.Chamfer));
                }
                poly.Insert();
                return poly;

            }
            
        }

        public virtual Part Insert()
        {
            try
            {
                // With OriginalPoints null, nothing is inserted and null is returned.
                if (OriginalPoints!=null)
                { return Insert(OriginalPoints); }
            }
            catch (Exception)
            {
                // The exception is logged and swallowed, leaving null as the only failure signal.
                this.LogError("Error in Insert in PolyBeamQ"); ;
            }
            return null;
        }
    }
}
