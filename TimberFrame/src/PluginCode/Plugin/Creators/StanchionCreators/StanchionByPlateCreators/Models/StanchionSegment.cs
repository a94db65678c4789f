/*
 * Stores the two end points of one stanchion line together with its position kind and an identity
 * Guid. GetSegment rebuilds a Segment3 from the stored ends, and equality goes by Guid only.
 */
using System;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Enums;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models
{
    public class StanchionSegment
    {
        public Guid Guid { get; set; }
        public Vector3 NegativeEnd { get; set; }
        public Vector3 PositiveEnd { get; set; }
        public StanchionPosition StanchionPosition { get; set; }

        /// <summary>
        /// Every segment gets a new Guid, so two segments built from the same geometry are never
        /// equal. StanchionPosition is not set here and must be assigned by the caller, as the
        /// initializer in StanchionByPlateWithoutOpeningCreator does.
        /// </summary>
        public StanchionSegment(Segment3 segment)
        {
            Guid = Guid.NewGuid();
            NegativeEnd = segment.NegativeEnd;
            PositiveEnd = segment.PositiveEnd;
        }

        public Segment3 GetSegment() => new Segment3(NegativeEnd, PositiveEnd);

        public override bool Equals(object obj)
        {
            try
            {
                if (obj is StanchionSegment segment)
                {
                    if (Guid.Equals(segment.Guid))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Equals in StanchionSegment", ex);
            }

            return false;
        }

        /// <summary>
        /// Every instance returns 0, so hashed collections tell segments apart only through Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// Coordinates are rounded to whole numbers for display, negative end first.
        /// </summary>
        public override string ToString()
        {
            return $"NE = {NegativeEnd.X.Round(0)} - " +
                   $"{NegativeEnd.Y.Round(0)} - " +
                   $"{NegativeEnd.Z.Round(0)} - " +
                   $"PE = {PositiveEnd.X.Round(0)} - " +
                   $"{PositiveEnd.Y.Round(0)} - " +
                   $"{PositiveEnd.Z.Round(0)} - ";
        }
    }
}
