/*
 * Places a Tekla Brep item between two points, using the shared BaseBeamQ profile, material,
 * class, finish, position and part numbering. Assembly numbering, end offsets and cast unit type
 * are not applied. The Guid is not recorded after insertion.
 */
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace TimberFrame.Framework.BaseObjects.Parts
{
    public class ItemQ : BaseBeamQ
    {
        /// <summary>
        /// Insert Item in model
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        public virtual Brep Insert(Vector3 startPoint, Vector3 endPoint)
        {
            // Depth, Plane and Rotation are cast by numeric value to the Tekla position enums. The
            // integer Class becomes its decimal string.
            var item = new Brep(startPoint.ToPoint(), endPoint.ToPoint())
            {
                Name = Name,
                Profile = {ProfileString = Profile},
                Material = {MaterialString = Material},
                Class = Class.ToString(),
                Finish = Finish,
                Position =
                {
                    Depth = (Tekla.Structures.Model.Position.DepthEnum)Depth,
                    DepthOffset = DepthOffset,
                    Plane = (Tekla.Structures.Model.Position.PlaneEnum)Plane,
                    PlaneOffset = PlaneOffset,
                    Rotation = (Tekla.Structures.Model.Position.RotationEnum)Rotation,
                    RotationOffset = RotationOffset,
                    
                },
                PartNumber =
                {
                    Prefix = this.PartPrefix,
                    StartNumber = this.PartNumber
                }
            };
            item.Insert();
            return item;
        }

        /// <summary>
        /// Insert Item in model
        /// </summary>
        /// <param name="segment"></param>
        /// <returns></returns>
        public virtual Brep Insert(Segment3 segment)
        {
            // NegativeEnd is used as the start point and PositiveEnd as the end point.
            return Insert(segment.NegativeEnd, segment.PositiveEnd);
        }
    }
}
