/*
 * Describes one cut by a Guid, start, end and third points, references for the start and end
 * points, a cut type and a side switch. GetDefault gives a fresh identity, empty references and a
 * fitting cut. Equality rests on the Guid alone, so a copy made by Clone still equals its source.
 */
using System;
using Newtonsoft.Json;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Geometry;

namespace TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models
{
    public class CutOperation
    {
        public Guid Guid { get; set; }
        public Vector3 StartPoint { get; set; }
        public ReferenceVector StartPointReference { get; set; }
        public Vector3 EndPoint { get; set; }
        public ReferenceVector EndPointReference { get; set; }
        public Vector3 ThirdPoint { get; set; }
        public CutType CutType { get; set; }
        public bool SwitchSide { get; set; }

        /// <summary>
        /// The points are left unset. Only the identity, the two references and the cut type are
        /// filled, so callers can read StartPointReference and EndPointReference without null
        /// checks.
        /// </summary>
        public static CutOperation GetDefault()
        {
            return new CutOperation()
            {
                Guid = Guid.NewGuid(),
                StartPointReference = new ReferenceVector(),
                EndPointReference = new ReferenceVector(),
                CutType = CutType.Fitting
            };
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Compares Guids only, so two cuts with different points but the same Guid are equal. Any
        /// other type, or null, gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                if (obj is CutOperation other)
                {
                    if (Guid.Equals(other.Guid))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Equals in CutOperation", ex);
            }
            return false;
        }

        /// <summary>
        /// A constant hash stays consistent with the Guid-only Equals, because equal objects must
        /// hash alike, but it puts every instance in the same hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// The JSON round trip builds the copy from new objects and keeps the Guid unchanged.
        /// </summary>
        public CutOperation Clone()
        {
            string json = JsonConvert.SerializeObject(this);
            var material = JsonConvert.DeserializeObject<CutOperation>(json);
            return material;
        }
    }
}
