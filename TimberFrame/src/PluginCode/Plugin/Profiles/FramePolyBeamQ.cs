/*
 * Turns a polybeam description into a Tekla PolyBeam. The inherited name, profile, material,
 * class, finish and position values are copied into a new part, the contour points are added and
 * the part is inserted. On success the model GUID is stored back in Guid and written as a GUID
 * user property. The part is then registered in PartTracker and tagged with its zone. Create set
 * to false, a failed insert or any exception gives null.
 */
using System;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Enums;
using PolyBeam = Tekla.Structures.Model.PolyBeam;

namespace TimberFrame.PluginCode.Plugin.Profiles
{
	public class FramePolyBeamQ : PolyBeamQ
	{
		public PolyBeam Insert(IEnumerable<PolyPointQ> points, Zone zone)
		{
			try
			{
				if (Create == false)
					return null;

				// Decimal commas become dots, e.g. "45,5*195" becomes "45.5*195".
				var profileString = Profile.Replace(',', '.');
				var polyBeam = new PolyBeam
				{
					Name = Name,
					Profile = { ProfileString = profileString.Replace(',','.') },
					Material = { MaterialString = Material },
					Class = Class.ToString(),
					Finish = Finish,
					Position =
					{
						Depth = (Tekla.Structures.Model.Position.DepthEnum)Depth,
						DepthOffset = DepthOffset,
						Plane = (Tekla.Structures.Model.Position.PlaneEnum)Plane,
						PlaneOffset = PlaneOffset,
						Rotation = (Tekla.Structures.Model.Position.RotationEnum)Rotation,
						RotationOffset = RotationOffset
					},
					PartNumber =
					{
						Prefix = "P",
						StartNumber = 1
					},
					AssemblyNumber =
					{
						Prefix = "PL",
						StartNumber = 1
					}
				};
				// Each point keeps its chamfer, and the order of the sequence becomes the contour
				// order.
				foreach (var pointQ in points)
				{
					polyBeam.AddContourPoint(new ContourPoint(pointQ.Point.ToPoint(), pointQ.Chamfer));
				}

				// Only an inserted part has a model identifier, so the GUID, the tracking and the
				// zone property all wait for a successful insert.
				if (polyBeam.Insert())
				{
					Guid = polyBeam.Identifier.GUID.ToString();
					polyBeam.SetUserProperty("GUID", Guid);
					switch (zone)
					{
						case Zone.None:
							Trackers.PartTracker.SetNoZonePart(polyBeam);
							break;
						case Zone.MainPart:
							Trackers.PartTracker.SetMainPart(polyBeam);
							break;
						case Zone.MinThree:
							Trackers.PartTracker.AddZoneMinThreePart(polyBeam);
							break;
						case Zone.MinTwo:
							Trackers.PartTracker.AddZoneMinTwoPart(polyBeam);
							break;
						case Zone.MinOne:
							Trackers.PartTracker.AddZoneMinOnePart(polyBeam);
							break;
						case Zone.Zero:
							Trackers.PartTracker.AddZoneZeroPart(polyBeam);
							break;
						case Zone.One:
							Trackers.PartTracker.AddZoneOnePart(polyBeam);
							break;
						case Zone.Two:
							Trackers.PartTracker.AddZoneTwoPart(polyBeam);
							break;
						case Zone.Three:
							Trackers.PartTracker.AddZoneThreePart(polyBeam);
							break;
						case Zone.Six:
							Trackers.PartTracker.AddZoneSixPart(polyBeam);
							break;
					}
					polyBeam.SetUserProperty("ZONE", zone.GetUdaDescription());
					return polyBeam;
				}
			}
			catch (Exception ex)
			{
				Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(this, "Error in Insert in FramePlateQ", ex);
			}
			return null;
		}

		/// <summary>
		/// Defaults to true; false makes Insert return null without touching the model.
		/// </summary>
		public bool Create { get; set; } = true;
	}
}
