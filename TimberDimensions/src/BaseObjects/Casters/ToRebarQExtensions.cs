/*
 * Copies a Tekla RebarGroup's identity, numbering, grade, hooks, spacing and end-offset settings
 * into a new object of any RebarQ-derived type.
 */
using System.Linq;
using TimberDimensions.Framework.BaseExtensions;
using TimberDimensions.Framework.BaseObjects.Rebars;
using Tekla.Structures.Model;

namespace TimberDimensions.Framework.BaseObjects.Casters;

public static class ToRebarQExtensions
{
    /// <summary>
    /// Prefix and StartNumber come from the group's NumberingSeries, and each hook's shape, angle,
    /// radius and length are moved into their own RebarHookQ.
    /// </summary>
    public static T ToRebarQ<T>(this RebarGroup rebar) where T : RebarQ, new()
    {
        // FatherGuid reads the GUID user attribute of rebar.Father, so the group must have a
        // father object or this throws NullReferenceException. Spacings, RadiusValues and
        // OnPlaneOffsets become new lists, and Cast<double> throws InvalidCastException if any
        // element is not a boxed double.
        T rebarQ = new T
        {
            Guid = rebar.GetUserAttributeProperty<string>("GUID"),
            FatherGuid = rebar.Father.GetUserAttributeProperty<string>("GUID"),
            Name = rebar.Name,
            Grade = rebar.Grade,
            Class = rebar.Class,
            Prefix = rebar.NumberingSeries.Prefix,
            StartNumber = rebar.NumberingSeries.StartNumber,
            Diameter = rebar.Size,
            StartHook = new RebarHookQ()
            {
                RebarHookType = rebar.StartHook.Shape,
                Angle = rebar.StartHook.Angle,
                Radius = rebar.StartHook.Radius,
                Length = rebar.StartHook.Length
            },
            EndHook = new RebarHookQ()
            {
                RebarHookType = rebar.EndHook.Shape,
                Angle = rebar.EndHook.Angle,
                Radius = rebar.EndHook.Radius,
                Length = rebar.EndHook.Length
            },
            FromPlaneOffset = rebar.FromPlaneOffset,
            SpacingType = rebar.SpacingType,
            Spacings = rebar.Spacings.Cast<double>().ToList(),
            

            RadiusValues = rebar.RadiusValues.Cast<double>().ToList(),
            OnPlaneOffsets = rebar.OnPlaneOffsets.Cast<double>().ToList(),
            StartPointOffsetType = rebar.StartPointOffsetType,
            StartPointOffset = rebar.StartPointOffsetValue,
            EndPointOffsetType = rebar.EndPointOffsetType,
            EndPointOffset = rebar.EndPointOffsetValue,
            
            ExcludeType = rebar.ExcludeType,
            StirrupType = rebar.StirrupType,
            StartFromPlaneOffset = rebar.StartFromPlaneOffset,
            EndFromPlaneOffset = rebar.EndFromPlaneOffset
        };
        return rebarQ;
    }
}
