/*
 * Describes one anchor part on top of the shared part description and inserts it along a segment.
 * Insert stores the requested ends and returns null when Create is off. Otherwise it resizes the
 * segment by the X offsets, inserts the part through the base class and registers the resulting
 * brep with the part tracker under the given zone. Callers must be ready for a null result.
 */
#region

using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Brep = Tekla.Structures.Model.Brep;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.Trackers;

#endregion

namespace TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Models
{
    public class AnchorQ : ItemQ
    {
        /// <summary>
        /// Set on every segment-based Insert, even when Create is off, so these record the last
        /// segment the anchor was asked to use.
        /// </summary>
        public Vector3 DummyNegativeEnd { get; set; }

        public Vector3 DummyPositiveEnd { get; set; }

        /// <summary>
        /// Passed to ResizeFromBothSides at insertion, so they change the part relative to the
        /// placement segment without touching the stored ends.
        /// </summary>
        public double StartOffsetX { get; set; }

        public double EndOffsetX { get; set; }

        /// <summary>
        /// When false, both Insert overloads return null, and nothing is built or tracked.
        /// </summary>
        public bool Create { get; set; } = true;

        /// <summary>
        /// The creator inserts this instance itself only when this is true. Otherwise it inserts
        /// the line's default anchor in its place.
        /// </summary>
        public bool IsManuallyChanged { get; set; }

        public static AnchorQ GetDefault()
        {
            AnchorQ anchorQ = new AnchorQ
            {
                Name = "ANKER",
                Profile = "Default",
                Depth = Depth.Middle,
                Rotation = Rotation.Back,
                Plane = Plane.Middle,
                Class = 5,

                PartPrefix = "A",
                AssemblyPrefix = "SW"
            };

            return anchorQ;
        }

        /// <summary>
        /// Returns before building a segment when Create is off, so unlike the other overload it
        /// leaves the stored ends unchanged in that case.
        /// </summary>
        public Brep Insert(Vector3 startPoint, Vector3 endPoint, Zone zone)
        {
            if (!Create)
            {
                return null;
            }

            Segment3 segment = new Segment3(startPoint, endPoint);

            return Insert(segment, zone);
        }

        public Brep Insert(Segment3 segment, Zone zone)
        {
            DummyNegativeEnd = segment.NegativeEnd;
            DummyPositiveEnd = segment.PositiveEnd;

            if (!Create)
            {
                return null;
            }

            Segment3 completedSegment = new Segment3(DummyNegativeEnd, DummyPositiveEnd);
            completedSegment = completedSegment.ResizeFromBothSides(StartOffsetX, EndOffsetX);

            Brep brep = base.Insert(completedSegment);

            // A zone missing from this switch still has its part inserted, but the part is not
            // registered with the tracker.
            switch (zone)
            {
                case Zone.None:
                    PartTracker.SetNoZonePart(brep);
                    break;
                case Zone.MainPart:
                    PartTracker.SetMainPart(brep);
                    break;
                case Zone.MinThree:
                    PartTracker.AddZoneMinThreePart(brep);
                    break;
                case Zone.MinTwo:
                    PartTracker.AddZoneMinTwoPart(brep);
                    break;
                case Zone.MinOne:
                    PartTracker.AddZoneMinOnePart(brep);
                    break;
                case Zone.Zero:
                    PartTracker.AddZoneZeroPart(brep);
                    break;
                case Zone.One:
                    PartTracker.AddZoneOnePart(brep);
                    break;
                case Zone.Two:
                    PartTracker.AddZoneTwoPart(brep);
                    break;
                case Zone.Three:
                    PartTracker.AddZoneThreePart(brep);
                    break;
                case Zone.Six:
                    PartTracker.AddZoneSixPart(brep);
                    break;
            }

            return brep;
        }
    }
}
