/*
 * Describes a group of nail lines. It holds the start, end and perpendicular offsets for
 * horizontal and vertical lines, the profile template used to insert them, and the list of
 * individual lines generated from those settings. Both factory methods give offsets of 25 at each
 * end and no perpendicular shift, and they differ only in the profile default they request.
 * Identity rests on Guid alone.
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Profiles;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Models
{
    public class NailLine
    {
        public System.Guid Guid { get; set; }
        public Vector3 NegativeEnd { get; set; }
        public Vector3 PositiveEnd { get; set; }
        public double HorizontalLineStartOffset { get; set; }
        public double HorizontalLineEndOffset { get; set; }
        public double HorizontalLinePerpendicularOffset { get; set; }
        public double VerticalLineStartOffset { get; set; }
        public double VerticalLineEndOffset { get; set; }
        public double VerticalLinePerpendicularOffset { get; set; }
        /// <summary>
        /// Individual lines built from this group; each copies the group's offsets so its values
        /// can later be changed line by line.
        /// </summary>
        public List<SingleNailLine> NailLines { get; set; }
        public NailLineQ NailLineQ { get; set; }
        /// <summary>
        /// When false, OutsideNailLineCreator.Create rebuilds NailLines from the model geometry on
        /// every run; when true, a non-empty list is kept as it is.
        /// </summary>
        public bool OverwriteLogic { get; set; }

        public static NailLine GetDefaultOutside()
        {
            var nailLine = new NailLine()
            {
                HorizontalLineStartOffset = 25,
                HorizontalLineEndOffset = 25,
                HorizontalLinePerpendicularOffset = 0,
                VerticalLineStartOffset = 25,
                VerticalLineEndOffset = 25,
                VerticalLinePerpendicularOffset = 0,
                NailLines = new List<SingleNailLine>(),
                NailLineQ = NailLineQ.GetDefaultOutside()
            };
            return nailLine;
        }

        public static NailLine GetDefaultInside()
        {
            var nailLine = new NailLine()
            {
                HorizontalLineStartOffset = 25,
                HorizontalLineEndOffset = 25,
                HorizontalLinePerpendicularOffset = 0,
                VerticalLineStartOffset = 25,
                VerticalLineEndOffset = 25,
                VerticalLinePerpendicularOffset = 0,
                NailLines = new List<SingleNailLine>(),
                NailLineQ = NailLineQ.GetDefaultInside()
            };
            return nailLine;
        }


        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Two instances are equal only when both are NailLine and share the same Guid; null or
        /// another type gives false, and any exception is logged and also yields false.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                var b = obj as NailLine;
                if (b != null)
                {
                    if (this.Guid.Equals(b.Guid))
                    {
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                this.LogError("Error in Equals in NailLine", e);
            }

            return false;
        }

        /// <summary>
        /// Every instance hashes to 0, which stays consistent with the Guid-based Equals because
        /// equal objects always share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
