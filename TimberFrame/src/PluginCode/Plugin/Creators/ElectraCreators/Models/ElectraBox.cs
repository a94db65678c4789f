/*
 * Holds the settings of one electrical box: box part definitions below, at and above its centre,
 * point types and offsets, and six tube definitions with a shared diameter and name. The three
 * factories build fully populated instances. GetDefault differs only by starting with a middle top
 * tube, while GetDefaultTop and GetDefaultBottom set identical values. Insert stores the centre
 * and copies the shared tube settings into every tube. It then places the box part and runs the
 * top and bottom tube creators, which receive this box. Equality rests on Guid alone.
 */
using Newtonsoft.Json;
using System;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.TubeCreators;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.Models;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.PluginCode.Plugin.Statics;
using Britemex.Logger.BaseLogger.Extensions;
using Tekla.Structures.Model;
using System.Linq;
using TimberFrame.PluginCode.Plugin.Trackers;

namespace TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models
{
	public class ElectraBox
	{
		/// <summary>
		/// Sole identity used by Equals; each factory assigns a fresh one, so two defaults never
		/// compare equal.
		/// </summary>
		public Guid Guid { get; set; }
		/// <summary>
		/// Set by Insert before anything else, so the tube creators see the current centre.
		/// </summary>
		public Vector3 CenterLocation { get; set; }
		public Zone Zone { get; set; }
		/// <summary>
		/// Box length, measured from the centre against the picker's Y axis.
		/// </summary>
		public double Length { get; set; }
		public ElectraBoxQ BottomBoxQ { get; set; }
		public ElectraBoxQ BoxQ { get; set; }
		public ElectraBoxQ TopBoxQ { get; set; }
		//points
		public ElectraPointType BottomPointType { get; set; }
		public double OffsetBottom { get; set; }
		public double ExtraLengthBottom { get; set; }
		public ElectraPointType CenterPointType { get; set; }
		public ElectraPointType TopPointType { get; set; }
		public double OffsetTop { get; set; }
		public double ExtraLengthTop { get; set; }

		//tubes
		public ElectraTubeSide BottomTube { get; set; }
		public ElectraTubeSide TopTube { get; set; }
		/// <summary>
		/// Copied into every tube's IsManualChanged flag by SetDefaults.
		/// </summary>
		public bool OverwriteTubePoints { get; set; }
		/// <summary>
		/// Formatted into every tube's profile; for example, 19 becomes "D19".
		/// </summary>
		public double TubeDiameter { get; set; }
		/// <summary>
		/// Names every tube, and keeps parts of that name out of the cut.
		/// </summary>
		public string TubeName { get; set; }
		public ElectraTube TubeTopMiddle { get; set; }
		public ElectraTube TubeTopLeft { get; set; }
		public ElectraTube TubeTopRight { get; set; }
		public ElectraTube TubeBottomMiddle { get; set; }
		public ElectraTube TubeBottomLeft { get; set; }
		public ElectraTube TubeBottomRight { get; set; }
		public double ExtraLengthCenterTop { get; set; }
		public double ExtraLengthCenterBottom { get; set; }
		/// <summary>
		/// When set, the inserted box part cuts the tracked parts.
		/// </summary>
		public bool CutParts { get; set; }
		public double TubeCenterOffset { get; set; }

		public static ElectraBox GetDefault()
		{
			return new ElectraBox
			{
				Guid = Guid.NewGuid(),
				Length = 50,
				Zone = Zone.None,
				BottomPointType = ElectraPointType.None,
				CenterPointType = ElectraPointType.InsideBox,
				TopPointType = ElectraPointType.None,
				BottomBoxQ = ElectraBoxQ.GetDefaultBottom(),
				BoxQ = ElectraBoxQ.GetDefault(),
				TopBoxQ = ElectraBoxQ.GetDefaultTop(),
				//tubes
				TubeDiameter = 19,
				TubeName = "E-buis",
				ExtraLengthBottom = 20,
				ExtraLengthTop = 20,
				ExtraLengthCenterBottom = 20,
				ExtraLengthCenterTop = 20,
				BottomTube = ElectraTubeSide.None,
				TopTube = ElectraTubeSide.Middle,
				TubeTopMiddle = ElectraTube.GetDefault(),
				TubeTopLeft = ElectraTube.GetDefault(),
				TubeTopRight = ElectraTube.GetDefault(),
				TubeBottomMiddle = ElectraTube.GetDefault(),
				TubeBottomLeft = ElectraTube.GetDefault(),
				TubeBottomRight = ElectraTube.GetDefault(),
			};
		}
		public static ElectraBox GetDefaultTop()
		{
			return new ElectraBox
			{
				Guid = Guid.NewGuid(),
				Length = 50,
				Zone = Zone.None,
				BottomPointType = ElectraPointType.None,
				CenterPointType = ElectraPointType.InsideBox,
				TopPointType = ElectraPointType.None,
				BottomBoxQ = ElectraBoxQ.GetDefaultBottom(),
				BoxQ = ElectraBoxQ.GetDefault(),
				TopBoxQ = ElectraBoxQ.GetDefaultTop(),
				//tubes
				TubeDiameter = 19,
				TubeName = "E-buis",
				ExtraLengthBottom = 20,
				ExtraLengthTop = 20,
				ExtraLengthCenterBottom = 20,
				ExtraLengthCenterTop = 20,
				BottomTube = ElectraTubeSide.None,
				TopTube = ElectraTubeSide.None,
				TubeTopMiddle = ElectraTube.GetDefault(),
				TubeTopLeft = ElectraTube.GetDefault(),
				TubeTopRight = ElectraTube.GetDefault(),
				TubeBottomMiddle = ElectraTube.GetDefault(),
				TubeBottomLeft = ElectraTube.GetDefault(),
				TubeBottomRight = ElectraTube.GetDefault(),
			};
		}
		public static ElectraBox GetDefaultBottom()
		{
			return new ElectraBox
			{
				Guid = Guid.NewGuid(),
				Length = 50,
				Zone = Zone.None,
				BottomPointType = ElectraPointType.None,
				CenterPointType = ElectraPointType.InsideBox,
				TopPointType = ElectraPointType.None,
				BottomBoxQ = ElectraBoxQ.GetDefaultBottom(),
				BoxQ = ElectraBoxQ.GetDefault(),
				TopBoxQ = ElectraBoxQ.GetDefaultTop(),
				//tubes
				TubeDiameter = 19,
				TubeName = "E-buis",
				ExtraLengthBottom = 20,
				ExtraLengthTop = 20,
				ExtraLengthCenterBottom = 20,
				ExtraLengthCenterTop = 20,
				BottomTube = ElectraTubeSide.None,
				TopTube = ElectraTubeSide.None,
				TubeTopMiddle = ElectraTube.GetDefault(),
				TubeTopLeft = ElectraTube.GetDefault(),
				TubeTopRight = ElectraTube.GetDefault(),
				TubeBottomMiddle = ElectraTube.GetDefault(),
				TubeBottomLeft = ElectraTube.GetDefault(),
				TubeBottomRight = ElectraTube.GetDefault(),
			};
		}

		public void Insert(PluginInput input,Vector3 centerLocation)
		{
			try
			{
				//for boxes
				CenterLocation = centerLocation;
				SetDefaults();
				// End point of the box. With Length 50 and AxisY (0, 1, 0), a centre at (0, 0, 0)
				// gives b at (0, -50, 0).
				var b = CenterLocation + (Length * -input.PickerInput.AxisY);
				// Only the InsideBox point type places a box part; other types go straight to the
				// tubes.
				if (CenterPointType == ElectraPointType.InsideBox)
				{
					var segment = new Segment3(CenterLocation,b); 
					var newBeam = BoxQ.Insert(segment, Zone);

					if (CutParts)
					{
						var beams = PartTracker.GetAllPartsForCutting().ToList();
						// Parts named like the box or the tubes are excluded, so other boxes and
						// tubes are not cut.
						beams = beams.Where(s => !s.Name.Equals(BoxQ.Name)).ToList();
						beams = beams.Where(s => !s.Name.Equals(TubeName)).ToList();
						CutHelper.CutWithPart(beams, newBeam);
					}
				}
				//create tubes

				new TopTubeCreator(input, this).Create();
				new BottomTubeCreator(input, this).Create();

			}
			catch (Exception e)
			{
				// A failure at any step skips the remaining steps, including tube creation.
				this.LogError("Error in Insert in ElectraBox", e);
			}
		}

		/// <summary>
		/// Overwrites each tube's profile, class and name with the box-wide values; the class comes
		/// from the centre box part. An exception, such as an unset tube, stops the remaining
		/// assignments.
		/// </summary>
		private void SetDefaults()
		{
			try
			{
				TubeTopMiddle.IsManualChanged = OverwriteTubePoints;
				TubeTopLeft.IsManualChanged = OverwriteTubePoints;
				TubeTopRight.IsManualChanged = OverwriteTubePoints;
				TubeBottomMiddle.IsManualChanged = OverwriteTubePoints;
				TubeBottomRight.IsManualChanged = OverwriteTubePoints;
				TubeBottomLeft.IsManualChanged = OverwriteTubePoints;

				TubeTopMiddle.TubeQ.Profile = $"D{TubeDiameter}";
				TubeTopLeft.TubeQ.Profile = $"D{TubeDiameter}";
				TubeTopRight.TubeQ.Profile = $"D{TubeDiameter}";
				TubeBottomMiddle.TubeQ.Profile = $"D{TubeDiameter}";
				TubeBottomRight.TubeQ.Profile = $"D{TubeDiameter}";
				TubeBottomLeft.TubeQ.Profile = $"D{TubeDiameter}";

				TubeTopMiddle.TubeQ.Class = BoxQ.Class;
				TubeTopLeft.TubeQ.Class = BoxQ.Class;
				TubeTopRight.TubeQ.Class = BoxQ.Class;
				TubeBottomMiddle.TubeQ.Class = BoxQ.Class;
				TubeBottomRight.TubeQ.Class = BoxQ.Class;
				TubeBottomLeft.TubeQ.Class = BoxQ.Class;

				TubeTopMiddle.TubeQ.Name = TubeName;
				TubeTopLeft.TubeQ.Name = TubeName;
				TubeTopRight.TubeQ.Name = TubeName;
				TubeBottomMiddle.TubeQ.Name = TubeName;
				TubeBottomRight.TubeQ.Name = TubeName;
				TubeBottomLeft.TubeQ.Name = TubeName;
			}
			catch (Exception e)
			{
				this.LogError("Error in SetDefaults in ElectraBox", e);
			}
		}


		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// True only for another ElectraBox with the same Guid; all other settings are ignored.
		/// </summary>
		public override bool Equals(object obj)
		{
			
				try
				{
					if (obj is ElectraBox SG)
					{
						if (Guid.Equals(SG.Guid))
						{
							return true;
						}
					}
				}
				catch (Exception e)
				{
					this.LogError("Error in Equals in ElectraBox", e);
				}
			
			return false;
		}

		/// <summary>
		/// Returns 0 for every instance, which stays consistent with Equals because equal boxes
		/// always share a hash code.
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
