/*
 * Describes a frame fitted into an opening: its material, assembly number, play values per side,
 * and its own day side and adjustment frame. The offset helpers return the stored play values
 * negated. Equality rests on Guid as in Opening, but Clone keeps the Guid, so a copy equals its
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.DaySideCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.AdjustmentFrameCreators.Models;

namespace TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models
{
    public class WindowFrame
    {
        public Guid Guid { get; set; }
        public MaterialType MaterialType { get; set; }
        public string AssemblyNumber { get; set; }

        /// <summary>
        /// The default holds four equal values. GetPlayOffsets turns [7, 7, 7, 7] into [-7, -7, -7,
        /// -7].
        /// </summary>
        public List<double> Play { get; set; }
        public List<double> ExtraMaterialPlay { get; set; }
        public DaySide DaySide {get; set;}
        public AdjustmentFrame AdjustmentFrame { get; set; }

        public static WindowFrame GetDefault()
        {
            return new WindowFrame()
            {
                Guid = Guid.NewGuid(),
                AssemblyNumber = "OPENING NAAM",
                MaterialType = MaterialType.Timber,

                DaySide = DaySide.GetDefault(),
                AdjustmentFrame = AdjustmentFrame.GetDefault(),

                Play = new List<double>() { 7, 7, 7, 7 },
                ExtraMaterialPlay = new List<double>() { 20, 20, 20, 20}
            };
        }

        public List<double> GetPlayOffsets()
        {
            try
            {
                return Play.Select(s => s * -1).ToList();
            } catch(Exception ex)
            {
                this.LogError("Error in GetPlayOffsets in WindowFrame", ex);
            }
            // Fallback when Play is null: a single zero offset.
            return new List<double>()
            {
                0
            };
        }

        public List<double> GetExtraMaterialPlayOffsets()
        {
            try
            {
                return ExtraMaterialPlay.Select(s => s * -1).ToList();
            }
            catch (Exception ex)
            {
                this.LogError("Error in GetPlayOffsets in WindowFrame", ex);
            }
            // When ExtraMaterialPlay is null, this returns the Play list itself, without negation
            // and without a copy.
            return Play;
        }


        public override string ToString()
        {
            return AssemblyNumber ?? "";
        }

        public override bool Equals(object obj)
        {
            try
            {
                if (obj is WindowFrame other && Guid.Equals(other.Guid))
                    return true;
            } catch(Exception ex)
            {
                this.LogError("Error in Equals in WindowFrame", ex);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// Unlike Opening.Clone, this keeps the Guid, so the copy equals the original under Equals.
        /// </summary>
        public WindowFrame Clone()
        {
            var temp = JsonConvert.SerializeObject(this);
            var clone = JsonConvert.DeserializeObject<WindowFrame>(temp);

            return clone;
        }
    }
}
