/*
 * Copies Tekla model parts (beams, contour plates and poly beams) into the application's Q
 * objects. Each copy takes the "GUID" user attribute, name, profile and material strings, class,
 * finish, position settings and numbering. Each converter is generic over a target with a
 * parameterless constructor, so the caller chooses the concrete subclass to fill. Assembly
 * numbering comes from the part's assembly when GetAssembly returns one. Only ToBeamQ rounds the
 * position offsets and copies start and end point offsets; the other converters copy offsets as
 * they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.Framework.BaseObjects.Casters;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseObjects.Parts;
using Tekla.Structures.Geometry3d;
using TimberFrame.Framework.BaseObjects.Rebars;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.Framework.BaseObjects.Casters
{
    public static class ToObjectQExtensions
    {
        
        /// <summary>
        /// Without an assembly, the assembly prefix and number fall back to the part's own prefix
        /// and start number, so neither field depends on an assembly existing.
        /// </summary>
        public static T ToBeamQ<T>(this Tekla.Structures.Model.Beam part) where T : BaseBeamQ, new()
        {
            Tekla.Structures.Model.Assembly assembly = part.GetAssembly();
            string assemblyPrefix = part.PartNumber.Prefix;
            int assemblyNumberStart = part.PartNumber.StartNumber;
            if (assembly != null)
            {
                assemblyPrefix = assembly.AssemblyNumber.Prefix;
                assemblyNumberStart = assembly.AssemblyNumber.StartNumber;
            }

            // Class arrives as a string and goes through Convert.ToInt32: "3" gives 3, a null
            // string gives 0, and a non-numeric value such as "A" throws FormatException to the
            // caller. The Rotation, Depth and Plane casts map by numeric value, so the
            // application's enums must keep the same numbers as the model's position enums.
            T bspQ = new T
            {
                Guid = part.GetUserAttributeProperty<string>("GUID"),
                Name = part.Name,
                Profile = part.Profile.ProfileString,
                Material = part.Material.MaterialString,
                Class = Convert.ToInt32(part.Class),
                Finish = part.Finish,

                // Position
                Rotation = (TimberFrame.Framework.BaseObjects.Parts.Rotation)part.Position.Rotation,
                RotationOffset = part.Position.RotationOffset.Round(2),
                Depth = (TimberFrame.Framework.BaseObjects.Parts.Depth)part.Position.Depth,
                DepthOffset = part.Position.DepthOffset.Round(2),
                Plane = (TimberFrame.Framework.BaseObjects.Parts.Plane)part.Position.Plane,
                PlaneOffset = part.Position.PlaneOffset.Round(2),

                // Numbering
                PartPrefix = part.PartNumber.Prefix,
                PartNumber = part.PartNumber.StartNumber,
                AssemblyNumber = assemblyNumberStart,
                AssemblyPrefix = assemblyPrefix
            };
            // StartOffset and EndOffset are written member by member, so T must already create
            // both objects when constructed. The model's Dx, Dy and Dz map to X, Y and Z.
            bspQ.StartOffset.X = part.StartPointOffset.Dx;
            bspQ.StartOffset.Y = part.StartPointOffset.Dy;
            bspQ.StartOffset.Z = part.StartPointOffset.Dz;
            bspQ.EndOffset.X = part.EndPointOffset.Dx;
            bspQ.EndOffset.Y = part.EndPointOffset.Dy;
            bspQ.EndOffset.Z = part.EndPointOffset.Dz;
            return bspQ;
        }

        public static T ToContourPlateQ<T>(this Tekla.Structures.Model.ContourPlate part) where T : ContourPlateQ, new()
        {
            // Each contour point becomes a PolyPointQ with its coordinates and chamfer. Only the
            // Point of each reaches Points, so the result keeps the contour order without chamfer
            // data.
            var contourPoints = part.Contour.ContourPoints.Cast<ContourPoint>().ToList();
            var polyPointQs = new List<PolyPointQ>();

            foreach (var contourPoint in contourPoints)
            {
                polyPointQs.Add(new PolyPointQ(new Tekla.Common.Geometry.Vector3(contourPoint.X, contourPoint.Y, contourPoint.Z), contourPoint.Chamfer));
            }

            T cpQ = new T
            {
                Guid = part.GetUserAttributeProperty<string>("GUID"),
                Name = part.Name,
                Profile = part.Profile.ProfileString,
                Material = part.Material.MaterialString,
                Class = Convert.ToInt32(part.Class),
                Finish = part.Finish,

                // Position
                Rotation = (TimberFrame.Framework.BaseObjects.Parts.Rotation)part.Position.Rotation,
                RotationOffset = part.Position.RotationOffset,
                Depth = (TimberFrame.Framework.BaseObjects.Parts.Depth)part.Position.Depth,
                DepthOffset = part.Position.DepthOffset,
                Plane = (TimberFrame.Framework.BaseObjects.Parts.Plane)part.Position.Plane,
                PlaneOffset = part.Position.PlaneOffset,

                // Numbering
                PartPrefix = part.PartNumber.Prefix,
                PartNumber = part.PartNumber.StartNumber,
                Points = polyPointQs.Select(s => s.Point).ToList()
            };
            // Unlike the beam converters, assembly fields are set only when an assembly exists.
            // Otherwise they keep whatever the new T holds, with no fallback to the part number.
            Assembly assembly = part.GetAssembly();
            if (assembly != null)
            {
                cpQ.AssemblyNumber = assembly.AssemblyNumber.StartNumber;
                cpQ.AssemblyPrefix = assembly.AssemblyNumber.Prefix;
            }
            return cpQ;
        }
        /// <summary>
        /// Same mapping as ToBeamQ plus the contour points, with offsets unrounded and no start or
        /// end point offsets.
        /// </summary>
        public static T ToPolyBeamQ<T>(this Tekla.Structures.Model.PolyBeam part) where T : PolyBeamQ, new()
        {
            var contourPoints = part.Contour.ContourPoints.Cast<ContourPoint>().ToList();
            var polyPointQs = new List<PolyPointQ>();

            foreach (var contourPoint in contourPoints)
            {
                polyPointQs.Add(new PolyPointQ(new Tekla.Common.Geometry.Vector3(contourPoint.X, contourPoint.Y, contourPoint.Z), contourPoint.Chamfer));
            }

            Tekla.Structures.Model.Assembly assembly = part.GetAssembly();
            string assemblyPrefix = part.PartNumber.Prefix;
            int assemblyNumberStart = part.PartNumber.StartNumber;
            if (assembly != null)
            {
                assemblyPrefix = assembly.AssemblyNumber.Prefix;
                assemblyNumberStart = assembly.AssemblyNumber.StartNumber;
            }
            T polyBeamQ = new T
            {
                Guid = part.GetUserAttributeProperty<string>("GUID"),
                Name = part.Name,
                Profile = part.Profile.ProfileString,
                Material = part.Material.MaterialString,
                Class = Convert.ToInt32(part.Class),
                Finish = part.Finish,

                // Position
                Rotation = (TimberFrame.Framework.BaseObjects.Parts.Rotation)part.Position.Rotation,
                RotationOffset = part.Position.RotationOffset,
                Depth = (TimberFrame.Framework.BaseObjects.Parts.Depth)part.Position.Depth,
                DepthOffset = part.Position.DepthOffset,
                Plane = (TimberFrame.Framework.BaseObjects.Parts.Plane)part.Position.Plane,
                PlaneOffset = part.Position.PlaneOffset,

                // Numbering
                PartPrefix = part.PartNumber.Prefix,
                PartNumber = part.PartNumber.StartNumber,
                AssemblyNumber = assemblyNumberStart,
                AssemblyPrefix = assemblyPrefix,
                Points = polyPointQs.Select(s => s.Point).ToList()
            };
            return polyBeamQ;
        }

        /// <summary>
        /// Fills a BaseBeamQ from a straight Beam like ToBeamQ, but without rounding the position
        /// offsets and without copying start or end point offsets. Overloads are chosen by the
        /// receiver's static type, so a Beam variable reaches this one rather than the PolyBeam
        /// overload.
        /// </summary>
        public static T ToPolyBeamQ<T>(this Tekla.Structures.Model.Beam part) where T : BaseBeamQ, new()
        {
            Tekla.Structures.Model.Assembly assembly = part.GetAssembly();
            string assemblyPrefix = part.PartNumber.Prefix;
            int assemblyNumberStart = part.PartNumber.StartNumber;
            if (assembly != null)
            {
                assemblyPrefix = assembly.AssemblyNumber.Prefix;
                assemblyNumberStart = assembly.AssemblyNumber.StartNumber;
            }

            T bspQ = new T
            {
                Guid = part.GetUserAttributeProperty<string>("GUID"),
                Name = part.Name,
                Profile = part.Profile.ProfileString,
                Material = part.Material.MaterialString,
                Class = Convert.ToInt32(part.Class),
                Finish = part.Finish,

                // Position
                Rotation = (TimberFrame.Framework.BaseObjects.Parts.Rotation)part.Position.Rotation,
                RotationOffset = part.Position.RotationOffset,
                Depth = (TimberFrame.Framework.BaseObjects.Parts.Depth)part.Position.Depth,
                DepthOffset = part.Position.DepthOffset,
                Plane = (TimberFrame.Framework.BaseObjects.Parts.Plane)part.Position.Plane,
                PlaneOffset = part.Position.PlaneOffset,

                // Numbering
                PartPrefix = part.PartNumber.Prefix,
                PartNumber = part.PartNumber.StartNumber,
                AssemblyNumber = assemblyNumberStart,
                AssemblyPrefix = assemblyPrefix
            };
            return bspQ;
        }

    }
}
