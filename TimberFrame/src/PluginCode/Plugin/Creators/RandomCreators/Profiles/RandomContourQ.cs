/*
 * Extends a frame plate with contour points, reference points, cut operations, user-defined
 * attributes and horizontal and vertical copy settings, and exposes it as an IRandomQ. GetDefault
 * builds a plate with a fresh identity and empty lists. CloneRandom copies it through JSON under a
 * new Guid. Equality, and with it hashing, depends only on the string Guid declared in a base
 * class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PanelCode.SubWindows.UdaWindows.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Geometry;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Interfaces;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.Profiles;

namespace TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles
{
    public class RandomContourQ : FramePlateQ, IRandomQ
    {
        public List<Vector3> Points { get; set; }

        public List<ReferenceVector> ReferencePoints { get; set; }

        public string CutProfile { get; set; }

        public Zone Zone { get; set; }

        public ObservableCollection<UserDefinedAttribute> UserDefinedAttributes { get; set; }
        public ObservableCollection<UserDefinedAttribute> RemovedUserDefinedAttributes { get; set; }
        public ObjectType ObjectType { get; set; }
        public List<CutOperation> CutOperations { get; set; }
        public CopyDirection HorizontalCopyDirection { get; set; }
        public List<double> HorizontalDistances { get; set; }
        public CopyDirection VerticalCopyDirection { get; set; }
        public List<double> VerticalDistances { get; set; }
        /// <summary>
        /// Left out of JSON, so a copy from CloneRandom comes back with this list null.
        /// </summary>
        [JsonIgnore]
        public List<IRandomQ> ArrayParts { get; set; }
        public bool UseFullArray { get; set; }
        public List<Guid> GuidsForCutting { get; set; }
        public string CutName { get; set; }

        public static RandomContourQ GetDefault()
        {
            // Inside this class, Guid names the inherited string property, so the type must be
            // written as System.Guid. The attribute collections, ArrayParts, GuidsForCutting,
            // CutName and CutProfile are not set and stay null.
            return new RandomContourQ()
            {
                Guid = System.Guid.NewGuid().ToString(),
                Points = new List<Vector3>(),
                ReferencePoints = new List<ReferenceVector>(),
                Name = "RANDOM",
                Material = "VUREN",
                Profile = "100",
                Rotation = Rotation.Top,
                Plane = Plane.Left,
                Depth = Depth.Front,
                Class = 1,
                CutOperations = new List<CutOperation>(),
                VerticalCopyDirection = CopyDirection.PositiveX,
                VerticalDistances = new List<double>(),
                HorizontalCopyDirection = CopyDirection.PositiveY,
                HorizontalDistances = new List<double>(),
                Zone = Zone.None
            };
        }

        /// <summary>
        /// Every serialized property is copied, then a new Guid is assigned, so the clone does not
        /// Equal its source.
        /// </summary>
        public RandomContourQ CloneRandom()
        {
            string json = JsonConvert.SerializeObject(this);
            var clone = JsonConvert.DeserializeObject<RandomContourQ>(json);
            clone.Guid = System.Guid.NewGuid().ToString();
            return clone;
        }
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Compares the string Guids ordinally. If this object's Guid is null the call throws, and
        /// the catch logs it and returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                if (obj is RandomContourQ other)
                {
                    if (Guid.Equals(other.Guid))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Equals in RandomContourQ", ex);
            }
            return false;
        }

        /// <summary>
        /// A constant hash stays valid for equal objects even after the settable Guid is
        /// reassigned, at the cost of putting all instances in one bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
