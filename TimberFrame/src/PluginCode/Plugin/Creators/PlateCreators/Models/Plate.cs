/*
 * Holds the settings of one plate layer on a wall frame and turns them into per-edge offsets.
 * Side, zone, sizes, split lines and nested profile and board settings are plain properties. The
 * offset methods read OutsideOffsets, or, for GetOffsets, the frame's polygon geometry and edge
 * members. Each stores its result in InternalOutsideOffsets and returns that same list, so every
 * call replaces what the previous one left there. Static factories give outside and inside
 * defaults, and Clone copies a plate through JSON under a new Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Animation;
using Tekla.BIM.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateBoardCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models
{
    public class Plate : IOutsideItem
    {
        public Guid Guid { get; set; }
        public ObjectPlateType ObjectPlateType { get; set; }
        public PlateSide PlateSide { get; set; }
        /// <summary>
        /// Read by position: index 0 bottom, 1 end, 2 top, 3 start. Every getter treats missing
        /// entries as 0, so an empty list means no offset on any edge.
        /// </summary>
        public List<double> OutsideOffsets { get; set; }
        /// <summary>
        /// Result of the last offset method called; each of them overwrites it. Callers receive
        /// this same list instance, so editing a returned list also changes this property.
        /// </summary>
        public List<double> InternalOutsideOffsets { get; set; }
        public FramePlateQ PlateQ { get; set; }
        public double PlateWidth { get; set; }
        public double MinPlateWidth { get; set; }
        public double PlateHeight { get; set; }
        public double SplitLineOffset { get; set; }
        public Zone Zone { get; set; }
        public bool LeadingPlateForStanchions { get; set; }
        public bool StartWithHalfPlate { get; set; }
        public OutsideProfile OutsideProfile { get; set; }
        public OutsideBoard OutsideBoard { get; set; }
        public bool CreateNailLines { get; set; }
        public bool ManualSplitLines { get; set; }
        public List<StanchionSegment> SplitLines { get; set; }
        public bool ManualHorizontalSplitLines { get; set; }
        public List<StanchionSegment> HorizontalSplitLines { get; set; }
        public List<Tekla.Common.Geometry.Vector3> Contour { get; set; }
        public bool CreateProfilesAroundOpening { get; set; }
        public double MaxProfileLength { get; set; }
        public PlateSplitOption PlateSplitOption { get; set; }
        public List<Tekla.Common.Geometry.Segment3> AllSplitLines { get; set; }
        /// <summary>
        /// Walks the wall polygon in the order start-skew-bottom, bottom, end-skew-bottom, end,
        /// start-skew-top, top, end-skew-top, start, and adds one entry per present edge: 0 for
        /// each skew that exists, and the negated edge-member width for each straight edge longer
        /// than 10. The count therefore varies: four with no skews and four long edges, eight with
        /// every skew present. A short edge drops out and shifts the later entries down, so indices
        /// here do not match the fixed bottom, end, top, start order of the other getters.
        /// </summary>
        public List<double> GetOffsets(PluginInput input)
        {
            try
            {
                List<double> tempOffsets = new List<double>();
                List<double> insideOffsets = new List<double>();

                #region Bottom
                if (input.ViewModel.General.PolygonGeometry.StartSkewBottom != null)
                {
                    tempOffsets.Add(input.ViewModel.General.Frame.StartSkewBottomQ.GetWidth());
                    insideOffsets.Add(0);
                }

                // An edge of length 10 or less counts as absent and gets no entry at all, not a
                // zero.
                if (input.ViewModel.General.PolygonGeometry.BottomSegment.Length() > 10)
                {
                    // The width counts only when the edge member is created; otherwise the entry
                    // is 0.
                    double edgeQWidth = input.ViewModel.General.Frame.BottomEdgeQ.Create
                        ? input.ViewModel.General.Frame.BottomEdgeQ.GetWidth()
                        : 0;

                    // A member placed at the Back is also zeroed, so only members not at the Back
                    // move this plate's edge inward. Example: a created bottom member of width 45
                    // at the Front gives an entry of -45.
                    if (input.ViewModel.General.Frame.BottomEdgeQ.EdgeQLocation == Creators.FrameCreators.Enums.EdgeQLocation.Back)
                    {
                        edgeQWidth = 0;
                    }

                    tempOffsets.Add(edgeQWidth);
                    insideOffsets.Add(-edgeQWidth);
                }

                if (input.ViewModel.General.PolygonGeometry.EndSkewBottom != null)
                {
                    tempOffsets.Add(input.ViewModel.General.Frame.EndSkewBottomQ.GetWidth());
                    insideOffsets.Add(0);
                }
                #endregion

                #region End
                if (input.ViewModel.General.PolygonGeometry.EndSegment.Length() > 10)
                {

                    double edgeQWidth = input.ViewModel.General.Frame.EndEdgeQ.Create
                        ? input.ViewModel.General.Frame.EndEdgeQ.GetWidth()
                        : 0;

                    if (input.ViewModel.General.Frame.EndEdgeQ.EdgeQLocation == Creators.FrameCreators.Enums.EdgeQLocation.Back)
                    {
                        edgeQWidth = 0;
                    }

                    tempOffsets.Add(edgeQWidth);
                    insideOffsets.Add(-edgeQWidth);
                }
                #endregion

                #region Top
                if (input.ViewModel.General.PolygonGeometry.StartSkew != null)
                {
                    tempOffsets.Add(input.ViewModel.General.Frame.StartSkewQ.GetWidth());
                    insideOffsets.Add(0);
                }

                if (input.ViewModel.General.PolygonGeometry.TopSegment.Length() > 10)
                {

                    double edgeQWidth = input.ViewModel.General.Frame.TopEdgeQ.Create
                        ? input.ViewModel.General.Frame.TopEdgeQ.GetWidth()
                        : 0;

                    if (input.ViewModel.General.Frame.TopEdgeQ.EdgeQLocation == Creators.FrameCreators.Enums.EdgeQLocation.Back)
                    {
                        edgeQWidth = 0;
                    }

                    // The top edge adds its edge member width, like the other edges.
                    tempOffsets.Add(edgeQWidth);
                    insideOffsets.Add(-edgeQWidth);
                }

                if (input.ViewModel.General.PolygonGeometry.EndSkew != null)
                {
                    tempOffsets.Add(input.ViewModel.General.Frame.EndSkewQ.GetWidth());
                    insideOffsets.Add(0);
                }
                #endregion

                #region Start
                if (input.ViewModel.General.PolygonGeometry.StartSegment.Length() > 10)
                {
                    double edgeQWidth = input.ViewModel.General.Frame.StartEdgeQ.Create
                        ? input.ViewModel.General.Frame.StartEdgeQ.GetWidth()
                        : 0;

                    if (input.ViewModel.General.Frame.StartEdgeQ.EdgeQLocation == Creators.FrameCreators.Enums.EdgeQLocation.Back)
                    {
                        edgeQWidth = 0;
                    }

                    tempOffsets.Add(edgeQWidth);
                    insideOffsets.Add(-edgeQWidth);
                }
                #endregion


                // Example with no skews and all edges long: bottom 45 at the Front, end not
                // created, top 45 at the Back and start 38 at the Front give [-45, 0, 0, -38].
                InternalOutsideOffsets = new List<double>(insideOffsets);

                return InternalOutsideOffsets;
            }
            catch (Exception ex)
            {
                // The property is assigned only after all edges are read, so a failure leaves
                // InternalOutsideOffsets as it was before the call.
                this.LogError("Error in GetOffsets in Plate", ex);

            }
            return new List<double>();
        }

        /// <summary>
        /// Copies OutsideOffsets and pads it with zeros to at least four entries; longer lists keep
        /// their extra entries. Example: [20, 10] becomes [20, 10, 0, 0]. A null OutsideOffsets
        /// makes the copy throw, which is logged and gives an empty list.
        /// </summary>
        public List<double> GetStanchionOffsets(PluginInput input)
        {
            try
            {

                InternalOutsideOffsets = new List<double>(OutsideOffsets);
                while (InternalOutsideOffsets.Count < 4)
                {
                    InternalOutsideOffsets.Add(0);
                }

                return InternalOutsideOffsets;
            }
            catch (Exception ex)
            {
                this.LogError("Error in GetOffsets in Plate", ex);

            }
            return new List<double>();
        }

        /// <summary>
        /// Returns index 0 of the padded copy, so a short or empty list gives 0. A null
        /// OutsideOffsets is logged and also returns 0. The three getters below work the same way
        /// with indices 1 end, 2 top and 3 start.
        /// </summary>
        public double GetOffsetBottom()
        {
            try
            {

                InternalOutsideOffsets = new List<double>(OutsideOffsets);
                while (InternalOutsideOffsets.Count < 4)
                {
                    InternalOutsideOffsets.Add(0);
                }

                return InternalOutsideOffsets[0];
            }
            catch (Exception ex)
            {
                this.LogError("Error in GetOffsetBottom in Plate", ex);

            }
            return 0;
        }

        /// <summary>
        /// Index 1, the end edge, of the padded copy.
        /// </summary>
        public double GetOffsetEnd()
        {
            try
            {

                InternalOutsideOffsets = new List<double>(OutsideOffsets);
                while (InternalOutsideOffsets.Count < 4)
                {
                    InternalOutsideOffsets.Add(0);
                }

                return InternalOutsideOffsets[1];
            }
            catch (Exception ex)
            {
                this.LogError("Error in GetOffsetEnd in Plate", ex);

            }
            return 0;
        }

        /// <summary>
        /// Index 2, the top edge, of the padded copy.
        /// </summary>
        public double GetOffsetTop()
        {
            try
            {

                InternalOutsideOffsets = new List<double>(OutsideOffsets);
                while (InternalOutsideOffsets.Count < 4)
                {
                    InternalOutsideOffsets.Add(0);
                }

                return InternalOutsideOffsets[2];
            }
            catch (Exception ex)
            {
                this.LogError("Error in GetOffsetTop in Plate", ex);

            }
            return 0;
        }

        /// <summary>
        /// Index 3, the start edge, of the padded copy.
        /// </summary>
        public double GetOffsetStart()
        {
            try
            {

                InternalOutsideOffsets = new List<double>(OutsideOffsets);
                while (InternalOutsideOffsets.Count < 4)
                {
                    InternalOutsideOffsets.Add(0);
                }

                return InternalOutsideOffsets[3];
            }
            catch (Exception ex)
            {
                this.LogError("Error in GetOffsetStart in Plate", ex);

            }
            return 0;
        }

        /// <summary>
        /// Mirrors the edge handling of GetOffsets for the inside face. A member's width counts
        /// only if it is created and not at the Front, and it is subtracted from the matching
        /// padded OutsideOffsets entry. Unlike GetOffsets it ignores skews and edge lengths and
        /// always yields at least four entries, in the order bottom, end, top, start. Example:
        /// OutsideOffsets [10], a bottom member of width 45 at the Back and no other members
        /// created give [-35, 0, 0, 0].
        /// </summary>
        public List<double> GetOffsetsForInsidePlate(PluginInput input)
        {
            try
            {
                double bottomEdgeQWidth = input.ViewModel.General.Frame.BottomEdgeQ.Create
                        ? input.ViewModel.General.Frame.BottomEdgeQ.GetWidth()
                        : 0;

                if (input.ViewModel.General.Frame.BottomEdgeQ.EdgeQLocation == EdgeQLocation.Front)
                {
                    bottomEdgeQWidth = 0;
                }

                double endEdgeQWidth = input.ViewModel.General.Frame.EndEdgeQ.Create
                        ? input.ViewModel.General.Frame.EndEdgeQ.GetWidth()
                        : 0;

                if (input.ViewModel.General.Frame.EndEdgeQ.EdgeQLocation == EdgeQLocation.Front)
                {
                    endEdgeQWidth = 0;
                }

                double topEdgeQWidth = input.ViewModel.General.Frame.TopEdgeQ.Create
                        ? input.ViewModel.General.Frame.TopEdgeQ.GetWidth()
                        : 0;

                if (input.ViewModel.General.Frame.TopEdgeQ.EdgeQLocation == EdgeQLocation.Front)
                {
                    topEdgeQWidth = 0;
                }

                double startEdgeQWidth = input.ViewModel.General.Frame.StartEdgeQ.Create
                        ? input.ViewModel.General.Frame.StartEdgeQ.GetWidth()
                        : 0;

                if (input.ViewModel.General.Frame.StartEdgeQ.EdgeQLocation == EdgeQLocation.Front)
                {
                    startEdgeQWidth = 0;
                }

                InternalOutsideOffsets = new List<double>(OutsideOffsets);
                while (InternalOutsideOffsets.Count < 4)
                {
                    InternalOutsideOffsets.Add(0);
                }
                // Only the first four entries are adjusted; any entries beyond index 3 are
                // returned unchanged.
                InternalOutsideOffsets[0] = InternalOutsideOffsets[0] - bottomEdgeQWidth;
                InternalOutsideOffsets[1] = InternalOutsideOffsets[1] - endEdgeQWidth;
                InternalOutsideOffsets[2] = InternalOutsideOffsets[2] - topEdgeQWidth;
                InternalOutsideOffsets[3] = InternalOutsideOffsets[3] - startEdgeQWidth;

                return InternalOutsideOffsets;
            }
            catch (Exception ex)
            {
                this.LogError("Error in GetOffsets in Plate", ex);

            }
            return new List<double>();
        }

        /// <summary>
        /// Gives the same padded copy of OutsideOffsets as GetStanchionOffsets, without subtracting
        /// the edge-member widths that GetOffsetsForInsidePlate applies.
        /// </summary>
        public List<double> GetOffsetsWithoutEdge()
        {
            try
            {

                InternalOutsideOffsets = new List<double>(OutsideOffsets);
                while (InternalOutsideOffsets.Count < 4)
                {
                    InternalOutsideOffsets.Add(0);
                }

                return InternalOutsideOffsets;
            }
            catch (Exception ex)
            {
                this.LogError("Error in GetOffsets in Plate", ex);

            }
            return new List<double>();
        }

        /// <summary>
        /// Outside defaults: zone One, a plate at Front depth, default profile and board settings,
        /// and empty offset lists, so the getters pad to four zeros. Each call creates a new Guid
        /// and new lists, so two default plates do not share these lists.
        /// </summary>
        public static Plate GetDefaultOutside()
        {
            return new Plate()
            {
                Guid = Guid.NewGuid(),
                OutsideOffsets = new List<double>(),
                InternalOutsideOffsets = new List<double>(),
                PlateQ = GetDefaultOutsidePlate(),
                PlateWidth = 1200,
                MinPlateWidth = 100,
                PlateHeight = 3200,
                SplitLineOffset = 1,
                Zone = Zone.One,
                PlateSide = PlateSide.Outside,
                OutsideProfile = OutsideProfile.GetDefault(),
                OutsideBoard = OutsideBoard.GetDefault(),
                MaxProfileLength = 5100,
            };
        }

        public static FramePlateQ GetDefaultOutsidePlate()
        {
            return new FramePlateQ()
            {
                Thickness = 12,
                Name = "PLAAT",
                Profile = "PL12",
                Material = "RWH",
                Class = 5,
                Depth = Framework.BaseObjects.Parts.Depth.Front,
                PartPrefix = "C",
                AssemblyPrefix = "W",
            };
        }

        /// <summary>
        /// Inside defaults differ from the outside ones in side, zone MinOne, a plate at Behind
        /// depth and the plate's material and class. OutsideProfile and OutsideBoard are left null
        /// here.
        /// </summary>
        public static Plate GetDefaultInside()
        {
            return new Plate()
            {
                Guid = Guid.NewGuid(),
                OutsideOffsets = new List<double>(),
                InternalOutsideOffsets = new List<double>(),
                PlateQ = GetDefaultInsidePlate(),
                PlateWidth = 1200,
                MinPlateWidth = 100,
                PlateHeight = 3200,
                SplitLineOffset = 1,
                PlateSide = PlateSide.Inside,
                Zone = Zone.MinOne,
                MaxProfileLength = 5100,
            };
        }

        public static FramePlateQ GetDefaultInsidePlate()
        {
            return new FramePlateQ()
            {
                Thickness = 12,
                Name = "PLAAT",
                Profile = "PL12",
                Material = "DURELIS_P5",
                Class = 10,
                Depth = Framework.BaseObjects.Parts.Depth.Behind,
                PartPrefix = "F",
                AssemblyPrefix = "W",
            };
        }

        /// <summary>
        /// Round-trips the plate through Newtonsoft JSON, which writes and reads its public
        /// read-write properties. The lists and nested settings therefore come back as new objects
        /// rather than shared references. The Guid is then replaced, so the clone is a separate
        /// plate from its source.
        /// </summary>
        public Plate Clone()
        {
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            var clonedItem = Newtonsoft.Json.JsonConvert.DeserializeObject<Plate>(json);
            clonedItem.Guid = Guid.NewGuid();
            return clonedItem;
        }

    }
}
