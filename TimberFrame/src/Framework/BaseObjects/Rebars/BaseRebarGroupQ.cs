/*
 * Serializable description of a reinforcement bar group and its end hooks; enum properties are
 * written and read as member names through StringEnumConverter. Most members are virtual, and a
 * hook converts implicitly to RebarHookData.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.Framework.BaseObjects.Rebars
{
    public class BaseRebarGroupQ
    {
        public string Guid { get; set; }
        public string FatherGuid { get; set; }

        public virtual string Name { get; set; }
        public virtual string Grade { get; set; }
        public virtual int Class { get; set; }
        public virtual string Prefix { get; set; }
        /// <summary>
        /// Kept as a string; GetRecalculatedLength turns it into a number through
        /// GetActualDiameter.
        /// </summary>
        public virtual string Diameter { get; set; }
        public virtual double FromPlaneOffset { get; set; }

        /// <summary>
        /// StringEnumConverter makes the JSON carry the enum member name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public virtual SpacingType SpacingType { get; set; }

        public virtual List<double> Spacings { get; set; }
        public virtual List<double> RadiusValues { get; set; }

        public virtual List<double> OnPlaneOffsets { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public virtual OffsetType StartPointOffsetType { get; set; }

        public virtual double StartPointOffset { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public virtual OffsetType EndPointOffsetType { get; set; }

        public virtual double EndPointOffset { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public ExcludeType ExcludeType { get; set; }
        
        [JsonConverter(typeof(StringEnumConverter))]
        public StirrupType StirrupType { get; set; }
        
        public double StartFromPlaneOffset { get; set; }
        
        public double EndFromPlaneOffset { get; set; }
        
        /// <summary>
        /// Numbering starts at 1, and both hooks start as new default instances, so they are
        /// non-null unless a caller or deserializer sets null.
        /// </summary>
        public virtual int StartNumber { get; set; } = 1;
        public virtual RebarHookQ StartHook { get; set; } = new RebarHookQ();
        public virtual RebarHookQ EndHook { get; set; } = new RebarHookQ();
    }
    
    public class RebarHookQ
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public virtual RebarHookType RebarHookType { get; set; }
        public virtual double Angle { get; set; }
        public virtual double Radius { get; set; }
        /// <summary>
        /// Used only by GetRecalculatedLength; the implicit conversion carries Length, not
        /// WantedLength.
        /// </summary>
        public virtual double WantedLength { get; set; }
        public virtual double Length { get; set; }
        
        public static implicit operator RebarHookData(RebarHookQ rebarHook)
        {
            return new RebarHookData()
            {
                Shape = (Tekla.Structures.Model.RebarHookData.RebarHookShapeEnum)rebarHook.RebarHookType,
                Radius = rebarHook.Radius,
                Angle = rebarHook.Angle,
                Length = rebarHook.Length
            };
        }

        public double GetRecalculatedLength(string diameter)
        {
            double wanted = WantedLength;
            double diameterValue = diameter.GetActualDiameter();
            // Example: with WantedLength 100, Radius 30 and GetActualDiameter returning 12, the
            // result is 100 − (12 + 30) = 58.
            double recalculatedLength = wanted - (diameterValue + Radius);
            return recalculatedLength;
        }
    }
}
