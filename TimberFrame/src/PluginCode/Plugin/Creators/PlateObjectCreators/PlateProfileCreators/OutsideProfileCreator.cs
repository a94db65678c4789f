/*
 * Gathers line segments into three static lists: stanchions, vertical opening members and
 * horizontal opening members. Each list has two overloads: a Beam overload that converts the
 * beam's centre line into a Segment3, and a Segment3 overload that adds the segment as given. Only
 * the stanchion Beam overload also registers the beam with PartTracker. Every method logs
 * exceptions and does not rethrow them, so callers see no failure.
 */
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Statics;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Tekla.BIM.Geometry;
    using TimberFrame.PluginCode.Plugin.Trackers;
    using Britemex.Logger.BaseLogger.Extensions;

    /// <summary>
    /// Class holding the segments used for creating the outside profile.
    /// </summary>
    public abstract class OutsideProfileCreator
    {
        /// <summary>
        /// The lists are static and shared by every caller; nothing in this class clears them, so
        /// segments build up across calls.
        /// </summary>
        public static List<Segment3> StanchionSegments = new List<Segment3>();
        public static List<Segment3> VerticalOpeningSegments = new List<Segment3>();
        public static List<Segment3> HorizontalOpeningSegments = new List<Segment3>();

        /// <summary>
        /// Add a segment to the outside profile, that is in this case a stancion.
        /// </summary>
        public static void AddSegment(Beam beam)
        {
            try
            {
                if (beam is null)
                    return;

                // A beam whose identifier is not valid is skipped silently, and no segment or
                // tracking entry is made.
                if (!beam.Identifier.IsValid())
                    return;

                // GetCenterLine(false) yields untyped points, so each is cast to Point before
                // conversion to Vector3 and then to a single segment.
                List<Vector3> list = beam.GetCenterLine(false).Cast<Point>().ToVector3List();
                // The segment is added before tracking, so if PartTracker throws, the segment
                // stays in the list and the error is only logged.
                StanchionSegments.Add(list.ToSegment());

                // Add into PartTracker:
                PartTracker.AddStanchion(beam);
            }
            catch (Exception ex)
            {
                ex.LogError("Error in AddSegment in OutsideHorizontalProfileCreator", ex);
            }
        }

        /// <summary>
        /// Unlike the Beam overload, this adds no PartTracker entry.
        /// </summary>
        public static void AddSegment(Segment3 segment)
        {
            try
            {
                StanchionSegments.Add(segment);
            }
            catch (Exception ex)
            {
                ex.LogError("Error in AddSegment in OutsideHorizontalProfileCreator", ex);
            }
        }

        public static void AddVerticalOpeningSegment(Beam beam)
        {
            try
            {
                if (beam is null)
                    return;

                if (!beam.Identifier.IsValid())
                    return;


                List<Vector3> list = beam.GetCenterLine(false).Cast<Point>().ToVector3List();
                VerticalOpeningSegments.Add(list.ToSegment());
            }
            catch (Exception ex)
            {
                ex.LogError("Error in AddVerticalOpeningSegment in OutsideHorizontalProfileCreator", ex);
            }
        }

        public static void AddVerticalOpeningSegment(Segment3 segment)
        {
            try
            {
                VerticalOpeningSegments.Add(segment);
            }
            catch (Exception ex)
            {
                ex.LogError("Error in AddVerticalOpeningSegment in OutsideHorizontalProfileCreator", ex);
            }
        }

        public static void AddHorizontalOpeningSegment(Beam beam)
        {
            try
            {
                // There are no null or identifier checks here, so a null beam throws, and the
                // catch below logs it.
                List<Vector3> list = beam.GetCenterLine(false).Cast<Point>().ToVector3List();
                HorizontalOpeningSegments.Add(list.ToSegment());
            }
            catch (Exception ex)
            {
                ex.LogError("Error in AddSegment in OutsideHorizontalProfileCreator", ex);
            }
        }

        public static void AddHorizontalOpeningSegment(Segment3 segment)
        {
            try
            {
                HorizontalOpeningSegments.Add(segment);
            }
            catch (Exception ex)
            {
                ex.LogError("Error in AddSegment in OutsideHorizontalProfileCreator", ex);
            }
        }
    }
}
