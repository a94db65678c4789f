/*
 * Places detail marker parts along the frame for each configured detail line. Create chooses a
 * routine by the line's location. Bottom and top span a main segment over the first and last
 * tracked parts, and fall back to the frame's bottom or top beam when no parts are tracked. Start
 * and end read the frame beam's centre line from the model. Each routine steps along its segment
 * by the line's running distances and returns one segment per kept point. Create then resizes the
 * line's detail list to that count, stores the points and inserts one part per detail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using Britemex.Logger.BaseLogger.Extensions;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Models;
using TimberFrame.PluginCode.PluginSetup;
using Tekla.Structures.Model;
using TimberFrame.PluginCode.Plugin.Enums;
using Part = Tekla.Structures.Model.Part;
using Point = Tekla.Structures.Geometry3d.Point;
using TimberFrame.PluginCode.Plugin.Trackers;
using Beam = Tekla.Structures.Model.Beam;
using TimberFrame.Framework.BaseObjects.Parts;

namespace TimberFrame.PluginCode.Plugin.Creators.DetailCreators
{
	public class DetailLineCreator
	{
		private readonly PluginInput _input;
		/// <summary>
		/// Model connection opened in the constructor; used to look up frame beams by Guid.
		/// </summary>
		private readonly Tekla.Structures.Model.Model _model;

		public DetailLineCreator(PluginInput input)
		{
			_input = input;
			_model = new Tekla.Structures.Model.Model();
		}

		public void Create()
		{
			try
			{
				foreach (var detailLine in _input.ViewModel.General.DetailLines)
				{
					var locations = new List<Segment3>();
					// A location outside these four cases leaves the list empty, so the trim below
					// clears every detail of that line and nothing is inserted.
					switch (detailLine.DetailLineLocation)
					{
						case DetailLineLocation.FrameBottom:
							locations = AddMultipleDetailsBottom(detailLine, _input.ViewModel.General.Frame.BottomQ);
							break;
						case DetailLineLocation.FrameEnd:
							locations = AddMultipleDetails(detailLine, _input.ViewModel.General.Frame.EndQ);
							break;
						case DetailLineLocation.FrameTop:
							locations = AddMultipleDetailsTop(detailLine, _input.ViewModel.General.Frame.TopQ);
							break;
						case DetailLineLocation.FrameStart:
							locations = AddMultipleDetails(detailLine, _input.ViewModel.General.Frame.StartQ);
							break;
					}

					// Pads with default details so each location has one. For example, 2 details
					// and 4 locations adds 2 defaults and keeps the user's settings on the first
					// two.
					while (detailLine.Details.Count < locations.Count)
					{
						detailLine.Details.Add(Detail.GetDefault());
					}
					// set the location 
					for (var i = 0; i < locations.Count; i++)
					{
						var location = locations[i];
						var detail = detailLine.Details[i];
						// Details are matched to locations by index, so the order in which the
						// routines add segments decides which detail lands where.
						detail.Location = location.NegativeEnd;
					}

					// Drops surplus details, so the stored list always ends the same length as the
					// locations; 5 details and 3 locations keep the first 3.
					detailLine.Details = detailLine.Details.Take(locations.Count).ToList();

					for (var i = 0; i < detailLine.Details.Count; i++)
					{
						var detail = detailLine.Details[i];
						var location = locations[i];
						
						var segment = new Segment3(detail.Location, location.Direction, 1);
						var newBeam = detail.DetailQ.Insert(segment, Zone.None);

						// Written on every inserted part, whether or not a detail number is set.
						newBeam.SetUserProperty("proIfcEntityOvrd", "None");

						if (!string.IsNullOrEmpty(detail.DetailNumber))
						{
							// The number is only written when the general settings name an
							// attribute; otherwise a warning is logged for each numbered detail.
							if (!string.IsNullOrEmpty(_input.ViewModel.General.DetailUserDefinedAttribute))
							{
								newBeam.SetUserProperty(_input.ViewModel.General.DetailUserDefinedAttribute,
									detail.DetailNumber);
							}
							else
							{
								this.LogWarning(
									"Userdefined attribute is empty, can't write the detail number to an UDA.", null);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// The catch wraps the whole loop, so one failure stops all remaining details and
				// detail lines.
				this.LogError("Error in Create in DetailLineCreator", e);
			}
		}

		/// <summary>
		/// Unlike the other two routines, this one adds no point at the segment origin, so with no
		/// distances it returns an empty list.
		/// </summary>
		private List<Segment3> AddMultipleDetailsBottom(DetailLine detailLine, BaseBeamQ profile)
		{
			var locations = new List<Segment3>();
			try
			{
				var parts = PartTracker.GetBottomTracks();
				if (parts.Any())
				{
					var vectorsStart =
						VectorConversions.ToVector3List(parts.First().GetCenterLine(false).Cast<Point>());
					var vectorsEnd =
						VectorConversions.ToVector3List(parts.Last().GetCenterLine(false).Cast<Point>());
					// Spans from the first centre-line point of the first tracked part to the last
					// point of the last part, so the order of the tracked parts sets the
					// direction.
					var mainSegment = new Segment3(vectorsStart.First(), vectorsEnd.Last());
					var defLocation = mainSegment.Origin;
					// Each distance steps from the previous point: [600, 600] gives points 600 and
					// 1200 along the direction, each kept only while it lies within 1 of the
					// segment.
					if (detailLine.Distances.Sum() >= 0)
					{
						foreach (var location in detailLine.Distances)
						{
							defLocation = defLocation + location * mainSegment.Direction;
							var distance = DistanceSegment3.DistanceTo(mainSegment, defLocation);
							if (distance < 1)
							{
								var segment = new Segment3(defLocation, mainSegment.Direction, 1);
								locations.Add(segment);
							}
						}
					}

					// Runs only for a total below -1, restarting at the origin so negative
					// distances step backward. A total such as -0.5 keeps no point from either
					// block.
					if (detailLine.Distances.Sum() < -1)
					{
						defLocation = mainSegment.Origin;
						foreach (var location in detailLine.Distances)
						{
							defLocation = defLocation + location * mainSegment.Direction;
							var distance = DistanceSegment3.DistanceTo(mainSegment, defLocation);
							if (distance < 1)
							{
								var segment = new Segment3(defLocation, -mainSegment.Direction, 1);
								locations.Add(segment.Flip());
							}
						}
					}

				}
				else
				{
					// No bottom parts tracked: falls back to the frame bottom beam's centre line.
					locations = AddMultipleDetails(detailLine, profile);
				}
			}
			catch (Exception e)
			{ 
				// Returns whatever was collected before the failure.
				this.LogError("Error in AddMultipleDetails in DetailLineCreator",e);
			}

			return locations;
		}


		/// <summary>
		/// If the Guid does not resolve to a Beam, a warning is logged and the list stays empty.
		/// </summary>
		private List<Segment3> AddMultipleDetails(DetailLine detailLine, BaseBeamQ profile)
		{
			var locations = new List<Segment3>();
			try
			{
				var beam = _model.SelectModelObject(new Identifier(profile.Guid)) as Beam;
				if (beam != null)
				{
					var vectors = VectorConversions.ToVector3List(beam.GetCenterLine(false).Cast<Point>()).ToSegment();
					var defLocation = vectors.Origin;
					var segment = new Segment3(defLocation, vectors.Direction, 1);
					// The origin point is always the first location.
					locations.Add(segment);
					// Stepping runs only when the distances total more than 5, so an empty list or
					// [0] yields just the origin.
					if (detailLine.Distances.Sum() > 5)
					{
						foreach (var location in detailLine.Distances)
						{
							defLocation = defLocation + location * vectors.Direction;
							var distance = DistanceSegment3.DistanceTo(vectors, defLocation);
							if (distance < 1)
							{
								var loc = new Segment3(defLocation, vectors.Direction, 1);
								locations.Add(loc);
							}
						}

						// Mirrors the same distances back from the origin. These segments point
						// against the beam direction and, unlike the bottom routine's, are not
						// flipped.
						defLocation = vectors.Origin;
						foreach (var location in detailLine.Distances)
						{
							defLocation = defLocation - location * vectors.Direction;
							var distance = DistanceSegment3.DistanceTo(vectors, defLocation);
							if (distance < 1)
							{
								var loc = new Segment3(defLocation, -vectors.Direction, 1);
								locations.Add(loc);
							}
						}
					}
				}
				else
				{
					this.LogWarning($"Object with guid {profile.Guid} not found. Detail is not created in AddMultipleDetails in DetailLineCreator", null);
				}
			}
			catch (Exception e)
			{ 
				this.LogError("Error in AddMultipleDetails in DetailLineCreator",e);
			}

			return locations;
		}
		/// <summary>
		/// Same stepping as AddMultipleDetails, but along a segment spanned by the tracked top
		/// parts; falls back to the frame top beam when none are tracked.
		/// </summary>
		private List<Segment3> AddMultipleDetailsTop(DetailLine detailLine, BaseBeamQ profile)
		{
			var locations = new List<Segment3>();
			try
			{
				var parts = PartTracker.GetTopTracks();
				if (parts.Any())
				{
					var vectorsStart =
						VectorConversions.ToVector3List(parts.First().GetCenterLine(false).Cast<Point>());
					var vectorsEnd =
						VectorConversions.ToVector3List(parts.Last().GetCenterLine(false).Cast<Point>());
					var mainSegment = new Segment3(vectorsStart.First(), vectorsEnd.Last());
					var defLocation = mainSegment.Origin;
					var segment = new Segment3(defLocation, mainSegment.Direction, 1);
					locations.Add(segment);
					if (detailLine.Distances.Sum() > 5)
					{
						foreach (var location in detailLine.Distances)
						{
							defLocation = defLocation + location * mainSegment.Direction;
							var distance = DistanceSegment3.DistanceTo(mainSegment, defLocation);
							if (distance < 1)
							{
								var loc = new Segment3(defLocation, mainSegment.Direction, 1);
								locations.Add(loc);
							}
						}

						defLocation = mainSegment.Origin;
						foreach (var location in detailLine.Distances)
						{
							defLocation = defLocation - location * mainSegment.Direction;
							var distance = DistanceSegment3.DistanceTo(mainSegment, defLocation);
							if (distance < 1)
							{
								var loc = new Segment3(defLocation, -mainSegment.Direction, 1);
								locations.Add(loc);
							}
						}
					}
				}
				else
				{
					locations = AddMultipleDetails(detailLine, profile);
				}
			}
			catch (Exception e)
			{ 
				this.LogError("Error in AddMultipleDetailsTop in DetailLineCreator",e);
			}

			return locations;
		}
	}
}
