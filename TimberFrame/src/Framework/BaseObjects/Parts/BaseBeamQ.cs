using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TimberFrame.Framework.BaseObjects.Booleans;

namespace TimberFrame.Framework.BaseObjects.Parts
{
    /// <summary>
    /// Shared settings for every part written to the model. Depth, Plane, Rotation and CastUnitType
    /// are stored as enum names in JSON rather than numbers.
    /// </summary>
    public abstract class BaseBeamQ
    {
        /// <summary>
        /// Guid for this model.
        /// </summary>
        public string Guid { get; set; }
        
        /// <summary>
        /// Name of beam
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// Profile of beam
        /// </summary>
        public string Profile { get; set; }
        /// <summary>
        /// Material of beam
        /// </summary>
        public string Material { get; set; }
        
        /// <summary>
        /// Application color of beam
        /// </summary>
        public virtual int Class { get; set; }
        /// <summary>
        /// Finish of beam
        /// </summary>
        public virtual string Finish { get; set; }
        /// <summary>
        /// Deep it is positioned at
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public virtual Depth Depth { get; set; }
        /// <summary>
        /// Offset off depth that it is positioned at
        /// </summary>
        public virtual double DepthOffset { get; set; }
        /// <summary>
        /// Side of beam that it is positioned at
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public virtual Plane Plane { get; set; }
        /// <summary>
        /// Offset off side of beam that it is positioned at
        /// </summary>
        public virtual double PlaneOffset { get; set; }
        /// <summary>
        /// Rotation of beam
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public virtual Rotation Rotation { get; set; }
        /// <summary>
        /// Offset off rotation that it us at
        /// </summary>
        public virtual double RotationOffset { get; set; }
        /// <summary>
        /// Prefix of Part group
        /// </summary>
        public virtual string PartPrefix { get; set; }
        /// <summary>
        /// Starting number for this model
        /// </summary>
        public virtual int PartNumber { get; set; } = 1;
        /// <summary>
        /// Prefix of Assembly/Cast unit group
        /// </summary>
        public virtual string AssemblyPrefix { get; set; }
        /// <summary>
        /// Starting number for this models' assembly
        /// </summary>
        public virtual int AssemblyNumber { get; set; } = 1;
        /// <summary>
        /// Length off shortening of the beam at start
        /// </summary>
        public OffsetQ StartOffset { get; set; } = new OffsetQ();
        /// <summary>
        /// Length off shortening of the beam at end
        /// </summary>
        public OffsetQ EndOffset { get; set; } = new OffsetQ();
        /// <summary>
        /// Cuts made to beam in the shape of a beam
        /// </summary>
        public List<BeamQ> BooleanBeams { get; set; } = new List<BeamQ>();
        /// <summary>
        /// Cuts made to beam in the shape of a polybeam
        /// </summary>
        public List<PolyBeamQ> BooleanPolyBeams { get; set; } = new List<PolyBeamQ>();
        /// <summary>
        /// Cuts made to beam in the shape of a contour
        /// </summary>
        public List<ContourPlateQ> BooleanContours { get; set; } = new List<ContourPlateQ>();
        /// <summary>
        /// Cuts made to beam in the shape of a plane
        /// </summary>
        public List<CutPlaneQ> BooleanCuts { get; set; } = new List<CutPlaneQ>();
        /// <summary>
        /// Fittings applied to the beam, as planes.
        /// </summary>
        public List<FitPlaneQ> BooleanFittings { get; set; } = new List<FitPlaneQ>();
        /// <summary>
        /// Serialized by name, so renaming an enum member breaks stored JSON.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public virtual CastUnitType CastUnitType { get; set; }
    }
}
