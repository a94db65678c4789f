/*
 * Inserts a Tekla RebarGroup into a given part using the settings from BaseRebarGroupQ. The shape
 * polygon comes from the caller unless shape points were set first through SetShapePoints. Hook
 * settings can be copied in beforehand with SetHookAtStart or SetHookAtEnd. After insertion, the
 * new group's GUID is kept in ModelGuid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using LineSegment = Tekla.Structures.Geometry3d.LineSegment;
using Tekla.Structures.Datatype;

namespace TimberFrame.Framework.BaseObjects.Rebars
{

    /// <summary>
    /// For usage when Rebardata cannot be filled.       
    /// </summary>
    public class RebarQ : BaseRebarGroupQ
    {
        /// <summary>
        /// Gui of model that is created
        /// </summary>
        public Guid ModelGuid { get; set; }
        /// <summary>
        /// Shape points set manually through SetShapePoints. When non-empty, they replace the
        /// points passed to Insert.
        /// </summary>
        private List<Vector3> _shapePoints;

        public RebarGroup Insert(Part beam, Segment3 segment, List<Vector3> shapePoint)
        {
            // The segment's NegativeEnd is the start point and PositiveEnd the end point.
            return Insert(beam, segment.NegativeEnd, segment.PositiveEnd, shapePoint);
        }

        public RebarGroup Insert(Part beam, Vector3 startPoint, Vector3 endPoint, List<Vector3> shapePoint)
        {
            // The caller's points are used unless manual shape points exist and hold at least one
            // point.
            Polygon polygon = new Polygon { Points = shapePoint.ToPointArrayList() };
            if (_shapePoints != null && _shapePoints.Any())
            {
                polygon = new Polygon { Points = _shapePoints.ToPointArrayList() };
            }


            // Father attaches the group to the given part. Null Spacings, OnPlaneOffsets and
            // RadiusValues become empty ArrayLists; otherwise their items are copied into new
            // ArrayLists. Offset, spacing, exclude and stirrup types are cast to Tekla enums by
            // numeric value.
            var rebar = new RebarGroup
            {
                Father = beam,
                Name = Name,
                StartPoint = startPoint.ToPoint(),
                EndPoint = endPoint.ToPoint(),
                Grade = Grade,
                NumberingSeries =
                {
                    Prefix = Prefix,
                    StartNumber = StartNumber
                },
                StartPointOffsetType = (Tekla.Structures.Model.Reinforcement.RebarOffsetTypeEnum)StartPointOffsetType,
                StartPointOffsetValue = StartPointOffset,
                EndPointOffsetType = (Tekla.Structures.Model.Reinforcement.RebarOffsetTypeEnum)EndPointOffsetType,
                EndPointOffsetValue = EndPointOffset,
                SpacingType = (Tekla.Structures.Model.RebarGroup.RebarGroupSpacingTypeEnum)SpacingType,
                Spacings = Spacings != null ? new System.Collections.ArrayList(Spacings) : new System.Collections.ArrayList(),
                Size = Diameter,
                Class = Class,
                StartHook = StartHook,
                EndHook = EndHook,
                OnPlaneOffsets = OnPlaneOffsets != null ? new System.Collections.ArrayList(OnPlaneOffsets) : new System.Collections.ArrayList(),
                RadiusValues = RadiusValues != null ? new System.Collections.ArrayList(RadiusValues) : new System.Collections.ArrayList(),
                //Add shape to Polygon
                Polygons = new System.Collections.ArrayList { polygon },
                ExcludeType = (Tekla.Structures.Model.RebarGroup.ExcludeTypeEnum)ExcludeType,
                EndFromPlaneOffset = EndFromPlaneOffset,
                StartFromPlaneOffset = StartFromPlaneOffset,
                StirrupType = (Tekla.Structures.Model.RebarGroup.RebarGroupStirrupTypeEnum)this.StirrupType,
                FromPlaneOffset = FromPlaneOffset
                
            };
            rebar.Insert();
            // The identifier is read after Insert, once the group exists in the model.
            this.ModelGuid = rebar.Identifier.GUID;
            return rebar;
        }

        /// <summary>
        /// Stores the reference to the list itself. Later changes to that list show up in the next
        /// Insert.
        /// </summary>
        public void SetShapePoints(List<Vector3> shapePoints)
        {
            _shapePoints = shapePoints;
        }

        /// <summary>
        /// An empty non-null list counts as set here, but Insert ignores an empty list and keeps
        /// the caller's points.
        /// </summary>
        public bool IsShapeSetManually()
        {
            if (_shapePoints == null)
            {
                return false;
            }

            
            return true;
        }

        
        /// <summary>
        /// Copies the hook settings only when both hook and StartHook exist. The multiplier scales
        /// the angle, so an angle of 90 with multiplier -1 becomes -90. Insert reads the hooks when
        /// it runs, so calls made before it take effect.
        /// </summary>
        public void SetHookAtStart(RebarHookQ hook, int multiplier = 1)
        {
            if (hook != null && StartHook != null)
            {
                StartHook.RebarHookType = hook.RebarHookType;
                StartHook.Length = hook.Length;
                StartHook.Angle = hook.Angle * multiplier;
                StartHook.Radius = hook.Radius;
            }
        }
        /// <summary>
        /// Works like SetHookAtStart, but applies to EndHook.
        /// </summary>
        public void SetHookAtEnd(RebarHookQ hook, int multiplier = 1)
        {
            if (hook != null && EndHook !=null)
            {
                EndHook.RebarHookType = hook.RebarHookType;
                EndHook.Length = hook.Length;
                EndHook.Angle = hook.Angle * multiplier;
                EndHook.Radius = hook.Radius;
            }
        }

    }
}
