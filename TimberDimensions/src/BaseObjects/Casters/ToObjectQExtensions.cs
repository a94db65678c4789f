/*
 * Copies Tekla beam, poly beam and contour plate data into the framework's Q objects, creating any
 * T that derives from the target base type. Each method reads the part's GUID user attribute,
 * name, profile, material, class, finish, position settings and part numbering. Beams and poly
 * beams fall back to the part's own numbering when the part has no assembly, while contour plates
 * leave the assembly fields at T's defaults in that case. Only ToBeamQ rounds offsets and copies
 * start and end point offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using TimberDimensions.Framework.BaseExtensions;
using TimberDimensions.Framework.BaseObjects.Parts;
using Tekla.Structures.Geometry3d;
using TimberDimensions.Framework.BaseObjects.Rebars;
using Tekla.Structures.Model;

namespace TimberDimensions.Framework.BaseObjects.Casters;

public static class ToObjectQExtensions
{
    /// <summary>
    /// Converts a Tekla Structures Part to a BaseBeamQ
    /// </summary>
    public static T ToBeamQ<T>(this Tekla.Structures.Model.Beam part) where T : BaseBeamQ, new()
    {
        // Assembly numbering starts as the part's own prefix and start number and is replaced only
        // when GetAssembly returns an assembly.
        var currentAssembly = part.GetAssembly();
        var assemblyPrefix = part.PartNumber.Prefix;
        var assemblyNumber = part.PartNumber.StartNumber;

        if (currentAssembly != null)
        {
            assemblyPrefix = currentAssembly.AssemblyNumber.Prefix;
            assemblyNumber = currentAssembly.AssemblyNumber.StartNumber;
        }
        // Class goes through Convert.ToInt32, so a non-numeric class string throws
        // FormatException. Offsets are rounded to two places with the Round extension. StartOffset
        // and EndOffset use nested initializers, which set X, Y and Z on the instances T already
        // holds, so T must create those objects itself or this line throws NullReferenceException.
        return new T
        {
            Guid = part.GetUserAttributeProperty<string>("GUID"),
            Name = part.Name,
            Profile = part.Profile.ProfileString,
            Material = part.Material.MaterialString,
            Class = Convert.ToInt32(part.Class),
            Finish = part.Finish,
            Rotation = part.Position.Rotation,
            RotationOffset = part.Position.RotationOffset.Round(2),
            Depth = part.Position.Depth,
            DepthOffset = part.Position.DepthOffset.Round(2),
            Plane = part.Position.Plane,
            PlaneOffset = part.Position.PlaneOffset.Round(2),
            PartPrefix = part.PartNumber.Prefix,
            PartNumber = part.PartNumber.StartNumber,
            AssemblyNumber = assemblyNumber,
            AssemblyPrefix = assemblyPrefix,
            StartOffset = {X = part.StartPointOffset.Dx, Y = part.StartPointOffset.Dy, Z = part.StartPointOffset.Dz},
            EndOffset = {X = part.EndPointOffset.Dx, Y = part.EndPointOffset.Dy, Z = part.EndPointOffset.Dz}
        };
    }

    public static T ToContourPlateQ<T>(this ContourPlate part) where T : ContourPlateQ, new()
    {
        var _contourPoints = part.Contour.ContourPoints.Cast<Tekla.Structures.Model.ContourPoint>().ToList();
        List<PolyPointQ> _contour = new();
        foreach (var point in _contourPoints)
        {
            _contour.Add(new PolyPointQ(new Vector3(point.X, point.Y, point.Z), point.Chamfer));
        }

        // Offsets are copied as they are, without the rounding that ToBeamQ applies.
        T foundContourPlate = new()
        {
            Guid = part.GetUserAttributeProperty<string>("GUID"),
            Name = part.Name,
            Profile = part.Profile.ProfileString,
            Material = part.Material.MaterialString,
            Class = Convert.ToInt32(part.Class),
            Finish = part.Finish,
            Rotation = part.Position.Rotation,
            RotationOffset = part.Position.RotationOffset,
            Depth = part.Position.Depth,
            DepthOffset = part.Position.DepthOffset,
            Plane = part.Position.Plane,
            PlaneOffset = part.Position.PlaneOffset,
            PartPrefix = part.PartNumber.Prefix,
            PartNumber = part.PartNumber.StartNumber
        };
        // Without an assembly, AssemblyNumber and AssemblyPrefix keep whatever T's constructor
        // gives them, unlike the beam methods, which fall back to part numbering.
        var assembly = part.GetAssembly();
        if (assembly != null)
        {
            foundContourPlate.AssemblyNumber = assembly.AssemblyNumber.StartNumber;
            foundContourPlate.AssemblyPrefix = assembly.AssemblyNumber.Prefix;
        }

        return foundContourPlate;
    }

    /// <summary>
    /// Same mapping as ToBeamQ but for a PolyBeam, without rounding and without start and end point
    /// offsets.
    /// </summary>
    public static T ToPolyBeamQ<T>(this PolyBeam part) where T : BaseBeamQ, new()
    {
        var currentAssembly = part.GetAssembly();
        var assemblyPrefix = part.PartNumber.Prefix;
        var assemblyNumber = part.PartNumber.StartNumber;

        if (currentAssembly != null)
        {
            assemblyPrefix = currentAssembly.AssemblyNumber.Prefix;
            assemblyNumber = currentAssembly.AssemblyNumber.StartNumber;
        }

        return new T
        {
            Guid = part.GetUserAttributeProperty<string>("GUID"),
            Name = part.Name,
            Profile = part.Profile.ProfileString,
            Material = part.Material.MaterialString,
            Class = Convert.ToInt32(part.Class),
            Finish = part.Finish,
            Rotation = part.Position.Rotation,
            RotationOffset = part.Position.RotationOffset,
            Depth = part.Position.Depth,
            DepthOffset = part.Position.DepthOffset,
            Plane = part.Position.Plane,
            PlaneOffset = part.Position.PlaneOffset,
            PartPrefix = part.PartNumber.Prefix,
            PartNumber = part.PartNumber.StartNumber,
            AssemblyNumber = assemblyNumber,
            AssemblyPrefix = assemblyPrefix
        };
    }

    /// <summary>
    /// Beam overload of the poly-beam mapping, identical to the PolyBeam version, so a Beam mapped
    /// here gets no rounding and no point offsets, unlike ToBeamQ; which overload runs depends on
    /// the receiver's static type.
    /// </summary>
    public static T ToPolyBeamQ<T>(this Tekla.Structures.Model.Beam part) where T : BaseBeamQ, new()
    {
        var currentAssembly = part.GetAssembly();
        var assemblyPrefix = part.PartNumber.Prefix;
        var assemblyNumber = part.PartNumber.StartNumber;

        if (currentAssembly != null)
        {
            assemblyPrefix = currentAssembly.AssemblyNumber.Prefix;
            assemblyNumber = currentAssembly.AssemblyNumber.StartNumber;
        }
        return new T
        {
            Guid = part.GetUserAttributeProperty<string>("GUID"),
            Name = part.Name,
            Profile = part.Profile.ProfileString,
            Material = part.Material.MaterialString,
            Class = Convert.ToInt32(part.Class),
            Finish = part.Finish,
            Rotation = part.Position.Rotation,
            RotationOffset = part.Position.RotationOffset,
            Depth = part.Position.Depth,
            DepthOffset = part.Position.DepthOffset,
            Plane = part.Position.Plane,
            PlaneOffset = part.Position.PlaneOffset,
            PartPrefix = part.PartNumber.Prefix,
            PartNumber = part.PartNumber.StartNumber,
            AssemblyNumber = assemblyNumber,
            AssemblyPrefix = assemblyPrefix,
        };
    }
}
