/*
 * Turns the part settings inherited from BaseBeamQ into a Tekla Beam and inserts it into the model
 * between two points. Insert labels the beam with its rounded end coordinates, then stores the new
 * part's GUID on this object and on the part. Copy builds a new BeamQ from some of another beam's
 * settings.
 */
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.Framework.BaseObjects.Parts
{
    /// <summary>
    /// Object for putting a beam into model
    /// </summary>
    public class BeamQ : BaseBeamQ
    {
        /// <summary>
        /// Point of StartPoint
        /// </summary>
        public Vector3 NegativeEnd { get; set; }
        /// <summary>
        /// Point Position of endpoint
        /// </summary>
        public Vector3 PositiveEnd { get; set; }

        /// <summary>
        /// Create this into the tekla model
        /// </summary>
        public virtual Beam Insert(Vector3 startPoint, Vector3 endPoint)
        {
            // Profile must not be null, because commas in it are replaced by dots, so "45,5"
            // becomes "45.5". Enum casts map by numeric value, so these enums must match the Tekla
            // enum values. The offsets convert through OffsetQ's implicit operator.
            var beam = new Beam(startPoint.ToPoint(), endPoint.ToPoint())
            {
                Name = this.Name,
                Profile = { ProfileString = this.Profile.Replace(',','.') },
                Material = { MaterialString = this.Material },
                Class = this.Class.ToString(),
                Finish = this.Finish,
                Position =
                {
                    Depth = (Tekla.Structures.Model.Position.DepthEnum)this.Depth,
                    DepthOffset = this.DepthOffset,
                    Plane = (Tekla.Structures.Model.Position.PlaneEnum)this.Plane,
                    PlaneOffset = this.PlaneOffset,
                    Rotation = (Tekla.Structures.Model.Position.RotationEnum)this.Rotation,
                    RotationOffset = this.RotationOffset
                },
                PartNumber =
                {
                    Prefix = this.PartPrefix,
                    StartNumber = this.PartNumber
                },
                AssemblyNumber =
                {
                    Prefix = this.AssemblyPrefix,
                    StartNumber = this.AssemblyNumber
                },
                StartPointOffset = this.StartOffset,
                EndPointOffset = this.EndOffset,
                CastUnitType = (Tekla.Structures.Model.Part.CastUnitTypeEnum)this.CastUnitType

            };
            // The label takes the form X-Y-Z||X-Y-Z, using the rounded start and end coordinates.
            beam.SetLabel($"{startPoint.X.Round()}-{startPoint.Y.Round()}-{startPoint.Z.Round()}||{endPoint.X.Round()}-{endPoint.Y.Round()}-{endPoint.Z.Round()}");
            beam.Insert();

            // The GUID is read only after Insert, once the part has its model identifier. It is
            // also written to the part's "GUID" user property.
            Guid = beam.Identifier.GUID.ToString();
            beam.SetUserProperty("GUID", beam.Identifier.GUID.ToString());
            return beam;
        }

        public Beam Insert(Segment3 segment)
        {
            // NegativeEnd becomes the start point and PositiveEnd the end point.
            return Insert(segment.NegativeEnd, segment.PositiveEnd);
        }

        public BeamQ Copy(BeamQ baseBeam)
        {
            // Reads only baseBeam. DepthOffset, RotationOffset, the assembly settings, the end
            // offsets, CastUnitType and the boolean lists are not copied and keep their defaults,
            // for example AssemblyNumber 1.
            return new BeamQ
            {
                Profile = baseBeam.Profile,
                Class = baseBeam.Class,
                Depth = baseBeam.Depth,
                Finish = baseBeam.Finish,
                Material = baseBeam.Material,
                Name = baseBeam.Name,
                PartNumber = baseBeam.PartNumber,
                PartPrefix = baseBeam.PartPrefix,
                Plane = baseBeam.Plane,
                PlaneOffset = baseBeam.PlaneOffset,
                Rotation = baseBeam.Rotation
            };
        }
    }
}
