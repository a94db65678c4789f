/*
 * Copies a rebar group from the model into a RebarQ subtype: its own and its father's "GUID"
 * attributes, numbering, grade and size, both hooks, and the spacing and offset settings. Model
 * enum values are cast by number into the application's enums, so both sides must keep matching
 * values.
 */
using System;
using System.Linq;
using TimberFrame.Framework.BaseObjects.Casters;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseObjects.Parts;
using Tekla.Structures.Geometry3d;
using TimberFrame.Framework.BaseObjects.Rebars;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.Framework.BaseObjects.Casters
{
    public static class ToRebarQExtensions
    {
        /// <summary>
        /// Father must be non-null, since its GUID attribute is read directly. Spacings,
        /// RadiusValues and OnPlaneOffsets are copied with Cast&lt;double&gt;, which needs every
        /// element to be a boxed double; an int element, for example, throws InvalidCastException.
        /// Each hook becomes its own new RebarHookQ, so start and end never share an instance.
        /// </summary>
        public static T ToRebarQ<T>(this Tekla.Structures.Model.RebarGroup rebar) where T : RebarQ, new()
        {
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
                    RebarHookType = (TimberFrame.Framework.BaseObjects.Rebars.RebarHookType)rebar.StartHook.Shape,
                    Angle = rebar.StartHook.Angle,
                    Radius = rebar.StartHook.Radius,
                    Length = rebar.StartHook.Length,
                },
                EndHook = new RebarHookQ()
                {
                    RebarHookType = (TimberFrame.Framework.BaseObjects.Rebars.RebarHookType)rebar.EndHook.Shape,
                    Angle = rebar.EndHook.Angle,
                    Radius = rebar.EndHook.Radius,
                    Length = rebar.EndHook.Length,
                },
                FromPlaneOffset = rebar.FromPlaneOffset,
                SpacingType = (TimberFrame.Framework.BaseObjects.Rebars.SpacingType)rebar.SpacingType,
                Spacings = rebar.Spacings.Cast<double>().ToList(),
                RadiusValues = rebar.RadiusValues.Cast<double>().ToList(),
                OnPlaneOffsets = rebar.OnPlaneOffsets.Cast<double>().ToList(),
                StartPointOffsetType = (TimberFrame.Framework.BaseObjects.Rebars.OffsetType)rebar.StartPointOffsetType,
                StartPointOffset = rebar.StartPointOffsetValue,
                EndPointOffsetType = (TimberFrame.Framework.BaseObjects.Rebars.OffsetType)rebar.EndPointOffsetType,
                EndPointOffset = rebar.EndPointOffsetValue,
                ExcludeType = (TimberFrame.Framework.BaseObjects.Rebars.ExcludeType)rebar.ExcludeType,
                StirrupType = (TimberFrame.Framework.BaseObjects.Rebars.StirrupType)rebar.StirrupType,
                StartFromPlaneOffset = rebar.StartFromPlaneOffset,
                EndFromPlaneOffset = rebar.EndFromPlaneOffset
            };
            return rebarQ;
        }
    }
}
