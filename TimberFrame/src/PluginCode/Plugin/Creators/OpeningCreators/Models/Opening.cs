/*
 * Holds the settings for one wall opening: its size and level, the frame fitted in it, the
 * profiles around each side and corner, per-zone plate offsets, and options for stanchions, sill
 * cut, dummy and battens. GetDefault builds a fully populated instance, taking each nested object
 * from that type's own GetDefault. The area tests each build a short segment along the picker's X
 * axis through one contour corner, sized from profile widths, and report whether a given segment
 * lies within 1 unit of it. Equality rests only on Guid, and Clone copies through a JSON round
 * trip, then gives the copy a fresh Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using TimberFrame.PluginCode.Plugin.Enums;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.AdjustmentFrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.DaySideCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningDummyCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningSillCutCreators.Models;

namespace TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models
{
    public class Opening
    {
        /// <summary>
        /// Sole identity used by Equals; Clone replaces it, so a copy never equals its source.
        /// </summary>
        public Guid Guid { get; set; }
        public Zone Zone { get; set; }
        public WindowFrame WindowFrame { get; set; }
        public WindowType WindowType { get; set; }
        public SillType SillType { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Vector3 CenterPoint { get; set; }
        public double TopLevel { get; set; }
        public List<Vector3> Contour { get; set; }

        public OpeningProfileQ BottomQ { get; set; }
        public OpeningProfileQ RightQ { get; set; }
        public OpeningProfileQ BottomRightQ { get; set; }
        public OpeningProfileQ TopRightQ { get; set; }
        public OpeningProfileQ TopRightShortQ { get; set; }
        public OpeningProfileQ TopLeftShortQ { get; set; }
        public OpeningProfileQ TopQ { get; set; }
        public OpeningProfileQ LeftQ { get; set; }
        public OpeningProfileQ BottomLeftQ { get; set; }
        public OpeningProfileQ TopLeftQ { get; set; }
        /// <summary>
        /// The count is stored apart from TopProfiles and nothing in this class keeps the two in
        /// step; the defaults set a count of 1 with an empty list.
        /// </summary>
        public int NumberOfExtraTopProfiles { get; set; }
        public List<OpeningProfileQ> TopProfiles { get; set; }
        public int NumberOfExtraBottomProfiles { get; set; }
        public List<OpeningProfileQ> BottomProfiles { get; set; }
        public int NumberOfFullLeftProfiles { get; set; }
        public List<OpeningProfileQ> LeftProfiles { get; set; }
        public int NumberOfFullRightProfiles { get; set; }
        public List<OpeningProfileQ> RightProfiles { get; set; }

        public int FullProfilesLeft { get; set; }
        public int FullProfilesRight { get; set; }
        public int ContinuousOutsideProfilesLeft { get; set; }
        public int ContinuousOutsideProfilesRight { get; set; }

        public bool OverwriteWindowDaySide { get; set; }
        public DaySide DaySide { get; set; }
        public bool OverwriteWindowAdjustmentFrame { get; set; }
        public AdjustmentFrame AdjustmentFrame { get; set; }

        //Plate offsets-----------
        public List<double> PlateOffsetsZoneOne { get; set; }
        /// <summary>
        /// Each zone has its own offset list, and GetPlateOffsets picks one from a plate's Zone.
        /// </summary>
        public List<double> PlateOffsetsZoneTwo { get; set; }
        public List<double> PlateOffsetsZoneThree { get; set; }

        public List<double> PlateOffsetsZoneMinOne { get; set; }
        public List<double> PlateOffsetsZoneMinTwo{ get; set; }
        public List<double> PlateOffsetsZoneMinThree { get; set; }

        //OpeningDummy--------------
        public OpeningDummy OpeningDummy { get; set; }
        
        //Stanchions------------
        public bool CreateStanchionsAbove {get; set;}    
        public bool CreateStanchionsBelow {get; set;}

        //OpeningSillCut--------
        public OpeningSillCut SillCut { get; set; }

        //Batten----------------
        public List<double> BattenOffsets { get; set; }

        /// <summary>
        /// Every call gets a new Guid and new lists and nested objects, so two defaults never share
        /// mutable state. The defaults are a 1210 by 1210 opening with TopLevel 2426.
        /// </summary>
        public static Opening GetDefault()
        {
            // The side lists start with one full profile each while their counts say 2, and the
            // top and bottom lists start empty while their extra counts say 1.
            var res = new Opening()
            {
                Guid = Guid.NewGuid(),
                Zone = Zone.Zero,
                Width = 1210,
                Height = 1210,
                TopLevel = 2426,
                WindowFrame = WindowFrame.GetDefault(),

                BottomQ = OpeningProfileQ.GetDefaultBottom(),
                RightQ = OpeningProfileQ.GetDefaultRight(),
                BottomRightQ = OpeningProfileQ.GetDefaultRightBottom(),
                TopRightQ = OpeningProfileQ.GetDefaultRightTop(),
                TopQ = OpeningProfileQ.GetDefaultTop(),
                LeftQ = OpeningProfileQ.GetDefaultLeft(),
                BottomLeftQ = OpeningProfileQ.GetDefaultLeft(),
                TopLeftQ = OpeningProfileQ.GetDefaultLeftTop(),
                TopLeftShortQ = OpeningProfileQ.GetDefaultLeftShortTop(),
                TopRightShortQ = OpeningProfileQ.GetDefaultRightShortTop(),
                NumberOfExtraBottomProfiles = 1,
                BottomProfiles = new List<OpeningProfileQ>(),
                NumberOfExtraTopProfiles = 1,
                TopProfiles = new List<OpeningProfileQ>(),
                NumberOfFullLeftProfiles = 2,
                LeftProfiles = new List<OpeningProfileQ>() { OpeningProfileQ.GetDefaultLeftFull() },
                NumberOfFullRightProfiles = 2,
                RightProfiles = new List<OpeningProfileQ>() { OpeningProfileQ.GetDefaultRightFull() },

                FullProfilesLeft = 2,
                FullProfilesRight = 2,

                DaySide = DaySide.GetDefault(),
                AdjustmentFrame = AdjustmentFrame.GetDefault(),

                ContinuousOutsideProfilesLeft = 0,
                ContinuousOutsideProfilesRight = 0,

                PlateOffsetsZoneOne = new List<double>(),
			    PlateOffsetsZoneTwo = new List<double>(),
			    PlateOffsetsZoneThree = new List<double>(),

			    PlateOffsetsZoneMinOne = new List<double>(),
			    PlateOffsetsZoneMinTwo = new List<double>(),
			    PlateOffsetsZoneMinThree = new List<double>(),
                OpeningDummy = OpeningDummy.GetDefault(),

                CreateStanchionsAbove = true,
                CreateStanchionsBelow = true,

                SillCut = OpeningSillCut.GetDefault()
            };
            return res;
        }

 

        /// <summary>
        /// Returns the stored list itself rather than a copy, so a caller that edits it changes
        /// this opening.
        /// </summary>
        public List<double> GetPlateOffsets(Plate selectedPlate)
		{
			try
			{
				// A null plate throws here; the exception is caught and logged, and the method
				// returns an empty list.
				if (selectedPlate.Zone == Zone.One)
				{
					return PlateOffsetsZoneOne;
				}
				if (selectedPlate.Zone == Zone.Two)
				{
					return PlateOffsetsZoneTwo;
				}
				if (selectedPlate.Zone == Zone.Three)
				{
					return PlateOffsetsZoneThree;
				}

				if (selectedPlate.Zone == Zone.MinOne)
				{
					return PlateOffsetsZoneMinOne;
				}
				if (selectedPlate.Zone == Zone.MinTwo)
				{
					return PlateOffsetsZoneMinTwo;
				}
				if (selectedPlate.Zone == Zone.MinThree)
				{
					return PlateOffsetsZoneMinThree;
				}
			}
			catch (Exception ex)
			{
				this.LogError("Error in GetPlateOffsets in Opening", ex);
			}
			// Reached for Zone.Zero, for any zone not matched above, or after a caught exception.
			// This fresh list is not stored, so edits to it are lost.
			return new List<double>();
		}




        //OpeningProfile-----------------------------
        public bool IsInsideBottomRightArea(PluginInput input, Segment3 segment, List<Vector3> contour)
        {
            // A contour with fewer than two points, or a null profile or list, throws inside the
            // try; the error is logged and the method returns false.
            try
            {
                var axisX = input.PickerInput.AxisX;

                // The segment runs from contour[1] back along X by twice BottomRightQ's width to
                // forward by the summed RightProfiles width. For example, with a width of 45 and
                // right profiles of 45 and 45, it spans contour[1] - 90·X to contour[1] + 90·X.
                var bottomRightArea = contour[1] - (BottomRightQ.GetWidth() + BottomRightQ.GetWidth()) * axisX;
                var controlPoint = contour[1] + ((RightProfiles.Sum(s => s.GetWidth()) + 0) * axisX);

                var checkSegment = new Segment3(bottomRightArea, controlPoint);
                var dist = DistanceSegment3.DistanceTo(checkSegment, segment);

                // The 1-unit tolerance absorbs rounding, so a segment touching the check segment
                // counts as inside.
                if (dist < 1)
                    return true;
            }
            catch (Exception ex)
            {
                this.LogError("Error in IsInsideBottomRightArea in Opening", ex);
            }
            return false;
        }

        public bool IsInsideTopRightArea(PluginInput input, Segment3 segment, List<Vector3> contour)
        {
            try
            {
                var axisX = input.PickerInput.AxisX;

                // Same construction as the bottom-right test, but anchored at contour[2] and sized
                // from TopRightQ.
                var bottomRightArea = contour[2] - (TopRightQ.GetWidth() + TopRightQ.GetWidth()) * axisX;
                var controlPoint = contour[2] + ((RightProfiles.Sum(s => s.GetWidth()) + 0) * axisX);

                var checkSegment = new Segment3(bottomRightArea, controlPoint);
                var dist = DistanceSegment3.DistanceTo(checkSegment, segment);

                if (dist < 1)
                    return true;
            }
            catch (Exception ex)
            {
                this.LogError("Error in IsInsideBottomRightArea in Opening", ex);
            }
            return false;
        }

        public bool IsInsideBottomLeftArea(PluginInput input, Segment3 segment, List<Vector3> contour)
        {
            try
            {
                var axisX = input.PickerInput.AxisX;
                // Mirrors the right-side tests, with two differences: the inward step is a single
                // BottomLeftQ width rather than twice it, and the outward step goes along -X by
                // the summed LeftProfiles width.
                var addedDistance = BottomLeftQ.GetWidth();

                var bottomLeftArea = contour[0] + (addedDistance * axisX);
                var controlPoint = contour[0] - ((LeftProfiles.Sum(s => s.GetWidth()) + 0) * axisX);


                var checkSegment = new Segment3(bottomLeftArea, controlPoint);
                var dist = DistanceSegment3.DistanceTo(checkSegment, segment);

                if (dist < 1)
                    return true;
            }
            catch (Exception ex)
            {
                this.LogError("Error in IsInsideBottomRightArea in Opening", ex);
            }
            return false;
        }

        public bool IsInsideTopLeftArea(PluginInput input, Segment3 segment, List<Vector3> contour)
        {
            try
            {
                var axisX = input.PickerInput.AxisX;
                var addedDistance = TopLeftQ.GetWidth();
                // Only WindowType.Window lengthens the inward step by TopLeftShortQ. For example,
                // widths of 45 and 45 give a 90 step; other types use 45.
                if (WindowType == WindowType.Window)
                {
                    addedDistance += TopLeftShortQ.GetWidth();
                }

                var topLeftArea = contour[3] + (addedDistance * axisX);
                var controlPoint = contour[3] - ((LeftProfiles.Sum(s => s.GetWidth()) + 0) * axisX);


                var checkSegment = new Segment3(topLeftArea, controlPoint);
                var dist = DistanceSegment3.DistanceTo(checkSegment, segment);

                if (dist < 1)
                    return true;
            }
            catch (Exception ex)
            {
                this.LogError("Error in IsInsideBottomRightArea in Opening", ex);
            }
            return false;
        }

        /// <summary>
        /// Total depth of the bottom framing, BottomQ plus every extra bottom profile. For example,
        /// 45 plus [45, 45] gives 135.
        /// </summary>
        public double GetWidthBottomProfiles()
        {
            try
            {
                double res = BottomQ.GetWidth();
                res += BottomProfiles.Sum(s => s.GetWidth());
                return res;
            }catch(Exception ex)
            {
                this.LogError("Error in GetWidthBottomProfiles in Opening", ex);
            }
            // Reached when the sum throws, for example when BottomProfiles is null; it then
            // returns only BottomQ's width.
            return BottomQ.GetWidth();
        }
        /// <summary>
        /// Top counterpart of GetWidthBottomProfiles: TopQ plus the TopProfiles widths, falling
        /// back to TopQ alone when the sum throws.
        /// </summary>
        public double GetWidthTopProfiles()
        {
            try
            {
                double res = TopQ.GetWidth();
                res += TopProfiles.Sum(s => s.GetWidth());
                return res;
            }
            catch (Exception ex)
            {
                this.LogError("Error in GetWidthBottomProfiles in Opening", ex);
            }
            return TopQ.GetWidth();
        }


        public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// Two openings with identical settings but different Guids are unequal. A null or
		/// non-Opening argument fails the pattern match and gives false.
		/// </summary>
		public override bool Equals(object obj)
		{
			try
			{
				if (obj is Opening opening && this.Guid.Equals(opening.Guid))
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				this.LogError("Error in Equals in Opening", ex);
			}
			return false;
		}

		/// <summary>
		/// A constant hash stays consistent with Guid-based Equals, since equal openings always
		/// hash alike. Every instance falls into the same hash bucket, so hashed collections end up
		/// comparing each item with Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return 0;
		}

        /// <summary>
        /// Deep copy through Newtonsoft.Json, so every member must round-trip through JSON, and
        /// nested objects and lists come back as new instances.
        /// </summary>
        public Opening Clone()
        {
            var temp = JsonConvert.SerializeObject(this);
            var clone = JsonConvert.DeserializeObject<Opening>(temp);
            // Only the top-level Guid is renewed. The nested WindowFrame keeps its Guid, so
            // clone.WindowFrame still equals the source's frame.
            clone.Guid = Guid.NewGuid();

            return clone;
        }
    }
}
