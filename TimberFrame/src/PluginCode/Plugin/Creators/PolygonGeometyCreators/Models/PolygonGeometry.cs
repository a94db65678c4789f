using Tekla.Common.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using System.Windows.Media.TextFormatting;
using Tekla.BIM.Geometry;
using TimberFrame.Framework.BaseExtensions;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Statics;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.PolygonGeometyCreators.Models
{
    /// <summary>
    /// Data about a polygon geometry.
    /// Makes it easy to create the polygon.
    /// </summary>
    public class PolygonGeometry
    {
        /// <summary>
        /// Gets or sets contour of this wall.
        /// </summary>
        public List<Vector3> BoundaryContour { get; set; }

        /// <summary>
        /// Gets or sets the polygon contour.
        /// </summary>
        public List<Vector3> PolygonContour { get; set; }

        /// <summary>
        /// Gets or Sets the polygon with offset.
        /// </summary>
        public List<Vector3> PolygonWithOffsetContour { get; set; }

        /// <summary>
        /// Gets or sets the bottom segment.
        /// </summary>
        public Segment3 BottomSegment { get; set; }

        /// <summary>
        /// Gets or sets the end segment.
        /// </summary>
        public Segment3 EndSegment { get; set; }

        /// <summary>
        /// Gets or sets the top segment.
        /// </summary>
        public Segment3 TopSegment { get; set; }

        /// <summary>
        /// Gets or sets the StartSegment segment.
        /// </summary>
        public Segment3 StartSegment { get; set; }

        /// <summary>
        /// Gets or sets the EndSkew segment,
        /// for this segment priority is given to the skew angle.
        /// </summary>
        public Segment3? EndSkew { get; set; }

        /// <summary>
        /// Gets or sets the StartSkew segment,
        /// for this segment priority is given to the skew angle.
        /// </summary>
        public Segment3? StartSkew { get; set; }

        /// <summary>
        /// Gets or sets the InsideEndSkew segment,
        /// for this segment priority is given to the vertical segment.
        /// </summary>
        public Segment3? InsideEndSkew { get; set; }

        /// <summary>
        /// Gets or sets the InsideStartSkew segment,
        /// for this segment priority is given to the vertical segment.
        /// </summary>
        public Segment3? InsideStartSkew { get; set; }

        /// <summary>
        /// Gets or sets the EndSkewBottom segment.
        /// </summary>
        public Segment3? EndSkewBottom { get; set; }

        /// <summary>
        /// Gets or sets the StartSkewBottom segment.
        /// </summary>
        public Segment3? StartSkewBottom { get; set; }

        /// <summary>
        /// Gets or sets the InsideEndSkewBottom segment.
        /// </summary>
        public Segment3? InsideEndSkewBottom { get; set; }

        /// <summary>
        /// Gets or sets the InsideStartSkewBottom segment.
        /// </summary>
        public Segment3? InsideStartSkewBottom { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether gets or sets if the start skew will be fit because of short end.
        /// </summary>
        public bool FitStartSkewBecauseOfShortEnd { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether gets or sets if the end skew will be fit because of short start.
        /// </summary>
        public bool FitEndSkewBecauseOfShortStart { get; set; }

        /// <summary>
        /// Gets the closest segment to the given vector.
        /// </summary>
        public Segment3 GetClosestSegment(Vector3 vector)
        {
            List<Segment3> segments = new List<Segment3>()
            {
                BottomSegment,
                EndSegment,
                TopSegment,
                StartSegment,
            };
            // Aggregate keeps the earlier segment on a tie, so with equal distances the order
            // Bottom, End, Top, Start decides which one is returned. No segment is ever skipped;
            // there is always a result.
            return segments.Aggregate((s1, s2) => s1.DistanceTo(vector) < s2.DistanceTo(vector) ? s1 : s2);
        }

        /// <summary>
        /// Gets the closest segment to the given vector.
        /// </summary>
        public Segment3? GetClosestSkewSegment(Vector3 vector, double differenceDistance = 50)
        {
            // Any failure is logged and treated as "no skew segment nearby", so callers only ever
            // see null, never an exception.
            try
            {
                // Only the inside skew segments are searched; the outer skew segments are ignored
                // here.
                List<Segment3> segments = new List<Segment3>();

                if (InsideStartSkew.HasValue) { segments.Add(InsideStartSkew.Value); }
                if (InsideEndSkew.HasValue) { segments.Add(InsideEndSkew.Value); }
                if (InsideEndSkewBottom.HasValue) { segments.Add(InsideEndSkewBottom.Value); }
                if (InsideStartSkewBottom.HasValue) { segments.Add(InsideStartSkewBottom.Value); }

                // Aggregate would throw on an empty list, so a wall with no skew segments returns
                // null.
                if (segments.Any())
                {
                    Segment3 closestSegment = segments.Aggregate((s1, s2) => s1.DistanceTo(vector) < s2.DistanceTo(vector) ? s1 : s2);
                    double difference = closestSegment.DistanceTo(vector);

                    // The limit is strict, in model units: with the default of 50, a point 49.9
                    // from the nearest skew segment matches, and one exactly 50 away returns null.
                    if (difference < differenceDistance)
                        return closestSegment;
                }
            } catch (Exception ex)
            {
                this.LogError("Error in GetClosestSkewSegment in PolygonGeometry", ex);
            }

            return null;
        }

        /// <summary>
        /// Adds a fitting to the part only when the origin point lies close enough to an inside
        /// skew segment, cut along that segment's direction. Errors are logged, not rethrown, so
        /// one failed fitting does not stop the caller.
        /// </summary>
        public void InsertFitting(PluginInput input, Tekla.Structures.Model.Part part, Vector3 originPoint)
        {
            try
            {
                Segment3? closestSegment = GetClosestSkewSegment(originPoint);
                if (closestSegment.HasValue)
                {
                    // The fitting plane is set by the skew segment's direction and the picker's Y
                    // axis.
                    FittingHelper.CreateFitting(part, originPoint, closestSegment.Value.Direction, input.PickerInput.AxisY);
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in InsertFitting in PolygonGeometry", ex);
            }

        }

        /// <summary>
        /// Gets a value indicating wheter the polygon contains a skew segment.
        /// In the skew segment there is a skew angle,
        /// not just a multiple of 90 degrees.
        /// </summary>
        public bool ContainsSkewSegment()
        {
            try
            {
                // The first segment is appended again so the loop also compares the closing
                // segment with the opening one. Every corner of the closed contour is then
                // checked.
                List<Segment3> segments = PolygonContour.ToLinkedSegmentList(true, true);
                segments.Add(segments[0]);

                List<double> anglesList = new List<double>();
                for (int i = 1; i < segments.Count; i++)
                {
                    Segment3 segment = segments[i];
                    Segment3 previousSegment = segments[i - 1];
                    Angle angle = segment.Direction.AngleTo(previousSegment.Direction);
                    // Rounding to whole degrees stops small float noise, such as 89.9999, from
                    // counting as a skew.
                    anglesList.Add(angle.Degrees.Round(0));
                }

                // A corner counts as skewed when its rounded angle is not a multiple of 90. For
                // example, 135 % 90 = 45 counts, while 0, 90 and 180 do not.
                List<double> resultList = anglesList.Select(s => s % 90).ToList().Where(s => s > 0).ToList();

                if (resultList.Any())
                    return true;
            } catch (Exception ex)
            {
                this.LogError("Error in ContainsSkewSegment in PolygonGeometry", ex);
            }

            // A contour too short to form segments ends here through the catch, so any failure
            // reads as "no skew".
            return false;
        }
    }
}
