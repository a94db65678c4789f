/*
 * Groups details with a list of distances and a line location, identified by its Guid in the same
 * way as Detail.
 */
using System;
using System.Collections.Generic;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Enums;

namespace TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Models
{
    public class DetailLine
    {
        public Guid Guid { get; set; }
        public List<double> Distances { get; set; }
        public List<Detail> Details { get; set; }
        public DetailLineLocation DetailLineLocation { get; set; }

        /// <summary>
        /// Defaults to a new Guid, two distances of 1000 and an empty detail list.
        /// </summary>
        public static DetailLine GetDefault()
        {
            return new DetailLine
            {
                Guid = Guid.NewGuid(),
                Distances = new List<double>
                {
                    1000, 
                    1000
                },
                Details = new List<Detail>()
            };
        }


        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Two lines are equal only when their Guids match; distances and details are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                if (obj is DetailLine detail)
                {
                    if (Guid.Equals(detail.Guid))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                ExtendIHost.LogError(this, "Error in Equals in DetailLine", e);
            }

            return false;
        }

        /// <summary>
        /// Returns a constant so matching Guids always hash alike, at the cost of every line
        /// sharing one bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
