/*
 * Extends a frame poly beam with the same extra data as the contour plate: points, reference
 * points, cut operations, user-defined attributes, and copy directions with distances. GetDefault
 * builds a 100*100 beam, and CloneRandom copies it through JSON under a new Guid. Equality uses
 * only the inherited string Guid.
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
    public class RandomPolyBeamQ : FramePolyBeamQ, IRandomQ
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
        /// Skipped by JSON, so a clone from CloneRandom has this list null.
        /// </summary>
        [JsonIgnore]
        public List<IRandomQ> ArrayParts { get; set; }
        public bool UseFullArray { get; set; }
        public List<Guid> GuidsForCutting { get; set; }
        public string CutName { get; set; }

        /// <summary>
        /// Unlike the contour default, Points and ReferencePoints are not set here. They stay null
        /// along with the attribute collections, GuidsForCutting, CutName and CutProfile.
        /// </summary>
        public static RandomPolyBeamQ GetDefault()
        {
            return new RandomPolyBeamQ()
            {
                Guid = System.Guid.NewGuid().ToString(),
                Name = "RANDOM",
                Material = "VUREN",
                Profile = "100*100",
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
        /// Copies all serialized properties except ArrayParts, then replaces the Guid so the clone
        /// is not equal to the original.
        /// </summary>
        public RandomPolyBeamQ CloneRandom()
        {
            string json = JsonConvert.SerializeObject(this);
            var clone = JsonConvert.DeserializeObject<RandomPolyBeamQ>(json);
            clone.Guid = System.Guid.NewGuid().ToString();
            return clone;
        }

        public override bool Equals(object obj)
        {
            try
            {
                if (obj is RandomPolyBeamQ other)
                {
                    // A null or empty Guid on the other beam never matches. Two beams that both
                    // have empty Guids are therefore not equal.
                    if (string.IsNullOrEmpty(other.Guid))
                    {
                        return false;
                    }

                    // Uses an ordinal string comparison. A null Guid on this object throws here,
                    // and the catch turns it into a logged false.
                    if (Guid.Equals(other.Guid))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Equals in RandomPolyBeamQ", ex);
            }
            return false;
        }

        /// <summary>
        /// The constant hash stays consistent with the Guid-only Equals even when a Guid is
        /// reassigned, but it places every beam in one hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
