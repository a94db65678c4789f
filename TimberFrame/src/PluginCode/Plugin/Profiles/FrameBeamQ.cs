/*
 * Describes one timber frame beam (size, end offsets, nail line, part type) and turns it into a
 * Tekla beam. Callers fill it through the Set methods, which leave a manually changed beam alone,
 * then call Insert. Insert records or reuses the end points, builds the profile string and inserts
 * through the base class. It then tags the result with user properties and registers it in
 * PartTracker by zone; stanchions also pass their GUID to ConnectionCreator. Clone copies the
 * description through a JSON round trip.
 */
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.ConnectionCreators;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.Profiles.Enums;
using TimberFrame.PluginCode.Plugin.Trackers;

using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TimberFrame.PluginCode.Plugin.Profiles
{
    public class FrameBeamQ : BeamQ
    {
        /// <summary>
        /// When false, both Insert overloads return null and GetWidth and GetHeight return 0, so
        /// the beam is left out of the model and reports no size.
        /// </summary>
        public bool Create { get; set; } = true;
        /// <summary>
        /// End points actually used for insertion. Insert overwrites them from the given segment
        /// unless IsManuallyChanged is set, so a manually edited beam keeps its own ends.
        /// </summary>
        public Vector3 DummyNegativeEnd { get; set; }
        public Vector3 DummyPositiveEnd { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        /// <summary>
        /// Freezes the beam: Insert keeps the stored ends and the Set methods ignore their input.
        /// </summary>
        public bool IsManuallyChanged { get; set; }
        /// <summary>
        /// When true, Insert keeps the existing Profile string instead of building it from Width
        /// and Height.
        /// </summary>
        public bool IsDefinedByProfile { get; set; }
        public double StartOffsetX { get; set; }
        public double EndOffsetX { get; set; }
        public EdgeQLocation EdgeQLocation { get; set; }
        public NailLineType NailLineType { get; set; }
        public string? Comment { get; set; }
        public PartType PartType { get; set; }
        public List<CutOperation> CutOperations { get; set; }
        
        

        public FrameBeamQ()
        {
            // Starts with an empty list so a newly built object never has a null CutOperations.
            CutOperations = new List<CutOperation>();
        }

        public Beam Insert(Vector3 startPoint, Vector3 endPoint, Zone zone)
        {
            // Returns before the segment overload runs, so unlike a direct call to that overload,
            // the stored ends are not updated for a skipped beam.
            if (Create == false)
                return null;
            return Insert(new Segment3(startPoint, endPoint), zone);
        }

        public Beam Insert(Segment3 segment, Zone zone)
        {
            // The requested ends are copied before the Create check below, so the stored ends
            // follow the latest geometry even for a beam that is not inserted.
            if (!IsManuallyChanged)
            {
                DummyNegativeEnd = segment.NegativeEnd;
                DummyPositiveEnd = segment.PositiveEnd;
            }

            if (Create == false)
                return null;

            // Builds the profile as width times height, e.g. Width 45 and Height 195 give
            // "45*195". If either is zero or negative, the previous Profile is kept.
            if (!IsDefinedByProfile)
            {
                if (Width > 0 && Height > 0)
                {
                    Profile = $"{Width}*{Height}";
                }
            }

            // The working segment comes from the stored ends, not the argument, so manually
            // changed ends win. The start and end offsets are then applied through
            // ResizeFromBothSides.
            Segment3 workingSegment3 = new Segment3(DummyNegativeEnd, DummyPositiveEnd);
            workingSegment3 = (workingSegment3.ResizeFromBothSides(StartOffsetX, EndOffsetX));

            // Base class insertion; a null result means no beam exists, so nothing is registered
            // or tagged.
            var beam = Insert(workingSegment3);

            if (beam is null)
                return null;

            // Registers the beam with PartTracker under its zone: None and MainPart call Set
            // methods, the other cases call Add methods. A zone without a case here is not
            // registered but still gets the ZONE property below.
            switch (zone)
            {
                case Zone.None:
                    PartTracker.SetNoZonePart(beam);
                    break;
                case Zone.MainPart:
                    PartTracker.SetMainPart(beam);
                    break;
                case Zone.MinThree:
                    PartTracker.AddZoneMinThreePart(beam);
                    break;
                case Zone.MinTwo:
                    PartTracker.AddZoneMinTwoPart(beam);
                    break;
                case Zone.MinOne:
                    PartTracker.AddZoneMinOnePart(beam);
                    break;
                case Zone.Zero:
                    PartTracker.AddZoneZeroPart(beam);
                    break;
                case Zone.One:
                    PartTracker.AddZoneOnePart(beam);
                    break;
                case Zone.Two:
                    PartTracker.AddZoneTwoPart(beam);
                    break;
                case Zone.Three:
                    PartTracker.AddZoneThreePart(beam);
                    break;
                case Zone.Six:
                    PartTracker.AddZoneSixPart(beam);
                    break;
            }

            // No writes an empty TQ_NAIL_TYPE and Single writes SINGLE; any other value leaves the
            // property unset.
            switch (NailLineType)
            {
                case NailLineType.No:
                    beam.SetUserProperty("TQ_NAIL_TYPE", string.Empty);
                    break;
                case NailLineType.Single:
                    beam.SetUserProperty("TQ_NAIL_TYPE", "SINGLE");
                    break;
            }

            // Stanchions get a dimension name, and their GUID is handed to ConnectionCreator.
            if (PartType == PartType.Stanchion)
            {
                if (beam != null)
                {
                    beam.SetUserProperty("TQ_DIM_NAME", "STA_CENTER");
                    ConnectionCreator.AddStanchion(beam.Identifier.GUID);
                }
            }

            beam.SetUserProperty("ZONE", zone.GetUdaDescription());
            // A null or empty comment writes nothing.
            if (!string.IsNullOrEmpty(Comment))
            {
                beam.SetUserProperty("comment", Comment);
            }
            return beam;
        }

        /// <summary>
        /// Each Set method returns early for a manually changed beam, so generated values never
        /// overwrite user edits. The catch only logs.
        /// </summary>
        public void SetProfile(double width, double height)
        {
            try
            {
                if (IsManuallyChanged)
                    return;
                Width = width;
                Height = height;
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(this, "Error in SetProfile in FrameBeamQ", ex);
            }
        }

        public void SetMaterial(string material)
        {
            try
            {
                if (IsManuallyChanged)
                    return;
                Material = material;
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(this, "Error in SetProfile in FrameBeamQ", ex);
            }
        }

        public void SetClass(int classe)
        {
            try
            {
                if (IsManuallyChanged)
                    return;
                Class = classe;
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(this, "Error in SetProfile in FrameBeamQ", ex);
            }
        }

        public void SetFinish(string finish)
        {
            try
            {
                if (IsManuallyChanged)
                    return;
                Finish = finish;
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(this, "Error in SetProfile in FrameBeamQ", ex);
            }
        }

        public void SetName(string name)
        {
            try
            {
                if (IsManuallyChanged)
                    return;
                Name = name;
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(this, "Error in SetProfile in FrameBeamQ", ex);
            }
        }

        /// <summary>
        /// Returns 0 for a beam with Create false, so a skipped beam reports no width; GetHeight
        /// below works the same way for Height.
        /// </summary>
        public double GetWidth()
        {
            try
            {
                if (Create)
                    return Width;
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(this, "Error in GetWidth in FrameBeamQ", ex);
            }

            return 0;
        }


        public double GetHeight()
        {
            try
            {
                if (Create)
                    return Height;
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(this, "Error in GetHeight in FrameBeamQ", ex);
            }

            return 0;
        }

        public virtual FrameBeamQ Clone()
        {
            // Deep copy by JSON round trip: only what Json.NET serializes from this object is
            // copied, and the result is a FrameBeamQ unless a derived type overrides this method.
            var jsonString = JsonConvert.SerializeObject(this);
            var newFrameBeamQ = JsonConvert.DeserializeObject<FrameBeamQ>(jsonString);
            // The copy's Guid is overwritten instead of keeping the source's string.
            newFrameBeamQ.Guid = new Guid().ToString();
            
            return newFrameBeamQ;
        }
    }
}
