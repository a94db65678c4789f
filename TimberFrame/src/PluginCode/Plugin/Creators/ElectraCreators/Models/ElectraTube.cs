/*
 * Holds one electra tube: its part settings in TubeQ, an optional list of points, and a flag for
 * manually changed points. Identity is the Guid, as in the other electra models.
 * ElectraBox.SetDefaults overwrites the flag and the profile, class and name in TubeQ before any
 * tube is built.
 */
using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.TubeCreators;
using TimberFrame.PluginCode.Plugin.Models;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.PluginCode.Plugin.Statics;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Enums;

namespace TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models
{
	public class ElectraTube
	{
		public Guid Guid { get; set; }
		public ElectraTubeQ TubeQ { get; set; }
		public List<Vector3> Points { get; set; }
		public bool IsManualChanged { get; set; }

		/// <summary>
		/// Points stays null until set; IsManualChanged is later overwritten by the owning box's
		/// OverwriteTubePoints.
		/// </summary>
		public static ElectraTube GetDefault()
		{
			return new ElectraTube
			{
				Guid = Guid.NewGuid(),
				TubeQ = ElectraTubeQ.GetDefault(),
			};
		}

		public override string ToString()
		{
			return "";
		}

		public override bool Equals(object obj)
		{
			
				try
				{
					// The pattern match is false for null or any other type, so such arguments
					// return false without comparing Guids.
					if (obj is ElectraTube R)
					{
						// Points and TubeQ are ignored, so two tubes with different geometry but
						// one Guid are equal.
						if (Guid.Equals(R.Guid))
						{
							return true;
						}
					}
				}
				catch (Exception e)
				{
					this.LogError("Error in Equals in ElectraTube", e);
				}
			
			return false;
		}

		/// <summary>
		/// Always 0 so the hash never contradicts Guid-based Equals.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = 0;
				return hashCode;
			}
		}
	}
}
