/*
 * Groups single electrical groups under one identity and location. GetDefault starts with a fresh
 * Guid and one default single group, leaving Location at its default value.
 */
using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.Plugin.Models;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.Plugin.Statics;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.PluginCode.Plugin.Enums;
using Britemex.Logger.BaseLogger.Extensions;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using Tekla.Structures;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.TubeCreators;

namespace TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models
{
	public class ElectraMainGroup
	{
		public Guid Guid { get; set; }
		public Vector3 Location { get; set; }
		public List<ElectraSingleGroup> SingleGroups { get; set; }

		public static ElectraMainGroup GetDefault()
		{
			return new ElectraMainGroup
			{
				Guid = Guid.NewGuid(),
				SingleGroups = new List<ElectraSingleGroup> {  ElectraSingleGroup.GetDefault() },
			};
		}

		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// True only for another ElectraMainGroup with the same Guid; the location and groups are
		/// ignored.
		/// </summary>
		public override bool Equals(object obj)
		{
			
				try
				{
					if (obj is ElectraMainGroup SG)
					{
						if (Guid.Equals(SG.Guid))
						{
							return true;
						}
					}
				}
				catch (Exception e)
				{
					this.LogError("Error in Equals in ElectraMainGroup", e);
				}
			
			return false;
		}

		/// <summary>
		/// Every instance hashes to 0, which keeps the hash codes of equal groups equal.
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
