/*
 * Holds one detail label. It records which opening and side the label belongs to, how far along
 * that profile it sits, the part settings and number to place, and the location filled in once
 * placed; identity rests on its Guid.
 */
using System;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Profiles;

namespace TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Models
{
    public class Detail
    {
        public Guid Guid { get; set; }
        public DetailQ DetailQ { get; set; }
        public string DetailNumber { get; set; }
        public double OffsetOnLine { get; set; }
        public DetailLocation DetailLocation { get; set; }
        public Guid OpeningGuid { get; set; }
        public Vector3 Location { get; set; }

        /// <summary>
        /// Only Guid and DetailQ are set, so OpeningGuid stays Guid.Empty and the detail creator
        /// skips this detail until an opening is assigned.
        /// </summary>
        public static Detail GetDefault()
        {
            return new Detail
            {
                Guid = Guid.NewGuid(),
                DetailQ = DetailQ.GetDefault()
            };
        }


        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Two details are equal only when their Guids match; location, number and offset are not
        /// compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                if (obj is Detail detail)
                {
                    if (Guid.Equals(detail.Guid))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                ExtendIHost.LogError(this, "Error in Equals in Detail", e);
            }

            return false;
        }

        /// <summary>
        /// A constant keeps the hash consistent with the Guid-based Equals, whatever the Guid;
        /// every instance falls into the same hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
