/*
 * Describes one electra group: a height, a center box and four side lists of ElectraBox, with a
 * separate count per side. Equality rests on the Guid alone, with a constant hash. Clone copies
 * the whole tree through a JSON round trip and then gives the copy a fresh Guid so that it stays
 * distinct from its source.
 */
using System;
using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.Statics;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Enums;
using Newtonsoft.Json;

namespace TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models
{
	public class ElectraSingleGroup
	{
		public Guid Guid { get; set; }
		public double Height { get; set; }
		//bottom
		public int NumberOfBoxesBottom { get; set; }
		//right
		public int NumberOfBoxesRight { get; set; }

		//top
		public int NumberOfBoxesTop { get; set; }
		//left
		public int NumberOfBoxesLeft { get; set; }
		public ElectraBox CenterBox { get; set; }
		public List<ElectraBox> BottomBoxes { get; set; }
		public List<ElectraBox> RightBoxes { get; set; }
		public List<ElectraBox> TopBoxes { get; set; }
		public List<ElectraBox> LeftBoxes { get; set; }

		/// <summary>
		/// Default group: height 500, a default center box and empty side lists; the NumberOfBoxes
		/// counts stay 0.
		/// </summary>
		public static ElectraSingleGroup GetDefault()
		{
			return new ElectraSingleGroup
			{
				Guid = Guid.NewGuid(),
				Height = 500,
				CenterBox = ElectraBox.GetDefault(),
				BottomBoxes = new List<ElectraBox>(),
				RightBoxes = new List<ElectraBox>(),
				TopBoxes = new List<ElectraBox>(),
				LeftBoxes = new List<ElectraBox>(),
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
					// A null or non-group argument fails this pattern match and falls through to
					// false.
					if (obj is ElectraSingleGroup SG)
					{
						if (Guid.Equals(SG.Guid))
						{
							return true;
						}
					}
				}
				catch (Exception e)
				{
					this.LogError("Error in Equals in ElectraSingleGroup", e);
				}
			return false;
		}

		/// <summary>
		/// Always 0, so equal Guids always share a hash even if Guid is changed while the group is
		/// stored.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = 0;
				return hashCode;
			}
		}

		//clone
		public ElectraSingleGroup Clone()
		{
			// Serializing and reading back builds new box, list and tube objects instead of
			// sharing them with this group.
			var serialized = JsonConvert.SerializeObject(this);
			var deserialized = JsonConvert.DeserializeObject<ElectraSingleGroup>(serialized);
			// Only the group gets a new Guid; nested boxes and tubes keep theirs, so they still
			// Equal the source group's boxes and tubes.
			deserialized.Guid= Guid.NewGuid();
			return deserialized;
		}
	}
}
