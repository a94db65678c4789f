/*
 * Holds the full set of settings for one frame and builds a ready-made default set. The settings
 * are a zone, outside offsets, heights, stanchion and plate options, many FrameBeamQ beam
 * descriptions, inside and outside plate lists and a FrameEdge. GetDefault assembles a new
 * instance from the static GetDefault* factories. Each factory call returns a fresh FrameBeamQ, so
 * no two properties share a beam object. Clone copies an instance through a JSON round trip.
 * GetEdgeOffsets turns the four edge beams' Create and EdgeQLocation settings into a list of
 * offsets, and it expects those four properties to be set, which GetDefault does.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.FrameEdgeCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.JsonImporters.Models;
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.PluginCode.Plugin.Profiles.Enums;
using Frame_plate = TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models.Plate;

// ReSharper disable InconsistentNaming

namespace TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models
{
    /// <summary>
    ///     Properties that are calculated out of frame data
    ///     <see cref="TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Extensions.MvcFrameExtensions.GetSegmentMeshSTR" />
    ///     <see cref="TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Extensions.MvcFrameExtensions.GetWireFrameSTR" />
    /// </summary>
    public class Frame
    {
        /// <summary>
        ///     offset tool for global frame, also offsets stanchion and plates
        /// </summary>
        public OutsideFrameOffset Offset { get; set; }

        /// <summary>
        ///     model zone in which this frame is set
        /// </summary>
        public Zone Zone { get; set; }

        /// <summary>
        ///     OLD
        ///     this is used to get the height, double of endheight and startheight needs to be the same
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        ///     OLD
        ///     plate balgen offsets are calculated and stored here (option not available in ui)
        /// </summary>
        public List<double> OutsideOffsets { get; set; }

        /// <summary>
        /// GetDefault sets this to ProfileHeadOption.Free. Nothing else in this class reads it.
        /// </summary>
        public ProfileHeadOption ProfileHeadOption { get; set; }

        /// <summary>
        ///     option that determines where to use stiel in forgeframes in opposite to timberframe
        ///     ByCount:    will only use stiel based on offset and a set center to center, mainly for small strong frames where it isnt
        ///     possible
        ///     to fit facia`s and other accessories that the falls are necessary for
        ///     ByPlates:   will use stiel based of plate groups of each plate
        ///     None:       will never use plates
        /// </summary>
        public StanchionDivideOption StanchionDivideOption { get; set; }

        /// <summary>
        ///     option to define if plates need to split at openings
        /// </summary>
        public PlateSplitType PlateSplitType { get; set; }

        /// <summary>
        ///     In case of joined plates, the end joined plate end distances
        /// </summary>
        public List<double> EndStanchionDistances { get; set; }

        /// <summary>
        ///     OLD
        ///     in case of joined plates, the middle joined plate notation for which plates need stiel
        /// </summary>
        public List<double> MiddleStanchionDistances { get; set; }

        /// <summary>
        /// Stored as doubles rather than integers. GetDefault starts it as an empty list, so a new
        /// default frame lists no stanchions here.
        /// </summary>
        public List<double> HideStanchionsByNumber { get; set; }
        /// <summary>
        /// GetDefault gives 38 by 140, the same pair as DefaultProfileWidth/DefaultProfileHeight
        /// and the default StanchionQ. These are separate values, so changing one does not update
        /// the others.
        /// </summary>
        public HeadSize StanchionProfile { get; set; }
        public double DefaultProfileWidth { get; set; }
        public double DefaultProfileHeight { get; set; }
        /// <summary>
        /// Frame-level material and class. Every FrameBeamQ factory below sets its own Material and
        /// Class, so these frame values are not copied into the beams by this class.
        /// </summary>
        public string Material { get; set; }
        public int Class { get; set; }

        public double MaxLength { get; set; }

        /// <summary>
        /// Not set by GetDefault, so it stays null in a default frame until assigned.
        /// </summary>
        public string OpeningPartFinish { get; set; }

        /// <summary>
        /// Each ...Q property describes one beam of the frame. GetDefault fills most of them from
        /// the static factories below; see there for which factory feeds which property.
        /// </summary>
        public FrameBeamQ TopQ { get; set; }

        /// <summary>
        /// TopSplitPartQ, SecondTopSplitPartQ, BottomSplitPartQ and SecondBottomSplitPartQ are not
        /// assigned in GetDefault. They are null on a default frame, so code reading them must
        /// assign them first or handle null.
        /// </summary>
        public FrameBeamQ TopSplitPartQ { get; set; }

        public FrameBeamQ SecondTopQ { get; set; }

        public FrameBeamQ SecondTopSplitPartQ { get; set; }

        /// <summary>
        /// TopEdgeQ, BottomEdgeQ, EndEdgeQ and StartEdgeQ are read by GetEdgeOffsets. If any of
        /// them is null there, the method logs the exception and returns a shortened list.
        /// </summary>
        public FrameBeamQ TopEdgeQ { get; set; }

        public FrameBeamQ TopSplitInFrameEdgeQ { get; set; }

        public FrameBeamQ BottomQ { get; set; }

        public FrameBeamQ BottomSplitPartQ { get; set; }

        public FrameBeamQ SecondBottomQ { get; set; }

        public FrameBeamQ SecondBottomSplitPartQ { get; set; }


        public FrameBeamQ BottomEdgeQ { get; set; }

        /// <summary>
        /// Built by the same factory as BottomEdgeQ but as a separate instance. GetEdgeOffsets does
        /// not read it, so only BottomEdgeQ affects the bottom offset.
        /// </summary>
        public FrameBeamQ BottomSecondEdgeQ { get; set; }

        public FrameBeamQ EndQ { get; set; }

        public FrameBeamQ EndEdgeQ { get; set; }

        /// <summary>
        /// The two end skew beams come from different factories. EndSkewQ gets 38 by 140,
        /// Plane.Right, Depth.Behind and a single nail line. EndSkewBottomQ gets 38 by 110,
        /// Plane.Left and Depth.Front.
        /// </summary>
        public FrameBeamQ EndSkewQ { get; set; }
        public FrameBeamQ EndSkewBottomQ { get; set; }

        public FrameBeamQ SecondEndQ { get; set; }

        public FrameBeamQ StartQ { get; set; }

        public FrameBeamQ StartSkewQ { get; set; }
        public FrameBeamQ StartSkewBottomQ { get; set; }
        public FrameBeamQ StartEdgeQ { get; set; }

        public FrameBeamQ SecondStartQ { get; set; }

        /// <summary>
        /// The default from GetDefaultStanchion is the only factory result that sets PartType, here
        /// to PartType.Stanchion.
        /// </summary>
        public FrameBeamQ StanchionQ { get; set; }

        /// <summary>
        ///     OLD
        ///     second top stiel, possibility to use different profile in case of specific additions to product
        /// </summary>
        public FrameBeamQ TopSecondQ { get; set; }

        /// <summary>
        ///     OLD
        ///     Split Q`a for split openings
        /// </summary>
        public FrameBeamQ BottomSplitQ { get; set; }

        /// <summary>
        /// GetDefault builds TopSplitQ with GetDefaultTop and BottomSplitQ with GetDefaultBottom.
        /// They start with the same values as TopQ and BottomQ but are independent objects.
        /// </summary>
        public FrameBeamQ TopSplitQ { get; set; }

        /// <summary>
        /// ObservableCollection lets listeners see added or removed plates. GetDefault seeds each
        /// list with exactly one plate, from Frame_plate.GetDefaultOutside and GetDefaultInside
        /// respectively.
        /// </summary>
        public ObservableCollection<Frame_plate> OutsidePlates { get; set; }
        public ObservableCollection<Frame_plate> InsidePlates { get; set; }

        /// <summary>
        ///     OLD
        ///     determines whether a second floor horizontal stiel needs to be created at outside
        /// </summary>
        public bool CreateHorizontalOutsideStanchion { get; set; }

        /// <summary>
        ///     OLD
        ///     Properties of second floor horizontal stiel at outside
        /// </summary>
        public FrameBeamQ HorizontalStanchionQ { get; set; }

        /// <summary>
        ///     OLD
        ///     determines whether a second floor horizontal stiel needs to be created at inside
        /// </summary>
        public bool CreateHorizontalInsideStanchion { get; set; }

        /// <summary>
        ///     OLD
        ///     Properties of second floor horizontal stiel at inside
        /// </summary>
        public FrameBeamQ InsideHorizontalStanchionQ { get; set; }

        /// <summary>
        ///     Custom value to create center to center stiel
        /// </summary>
        public double CenterToCenterStanchionCustom { get; set; }

        /// <summary>
        ///     Model for differentiation of all outside and inside edge Q and plate connections before a complete FrameEdge
        ///     object is created.
        ///     FrameEdge Object with complete edge Q
        /// </summary>
        public FrameEdge FrameEdge { get; set; }

        /// <summary>
        ///     stanchion segments which to use if stanchion divide option is ByOpenings only after plates and openings are
        ///     calculated
        /// </summary>
        [JsonIgnore]
        public List<StanchionSegment> StanchionByOpeningSegments { get; set; }

        /// <summary>
        ///     option to automatically add margins if needed at the end of a opening on each side to create stanchion segemnent
        /// </summary>
        public double StanchionMargin { get; set; }

        /// <summary>
        ///     returns a default object
        /// </summary>
        /// <returns></returns>
        public static Frame GetDefault()
        {
            // Every nested object is created fresh by its own factory call, so frames returned by
            // two calls never share beams, lists or plates. Pairs built by the same factory, such
            // as TopQ and SecondTopQ, are also distinct objects. Members not named here keep their
            // type defaults: null for the SplitPartQ beams, OpeningPartFinish and
            // StanchionByOpeningSegments, and false for both CreateHorizontal flags.
            return new Frame
            {
                Zone = Zone.Zero,
                Offset = OutsideFrameOffset.GetDefault(),
                OutsideOffsets = new List<double>(),
                Material = "VUREN",
                Class = 13,
                StanchionDivideOption = StanchionDivideOption.ByPlates,
                PlateSplitType = PlateSplitType.OpeningBased,
                EndStanchionDistances = new List<double>(),
                MiddleStanchionDistances = new List<double>(),
                ProfileHeadOption = ProfileHeadOption.Free,
                StanchionProfile = new HeadSize { Width = 38, Height = 140 },
                Height = 2800,
                DefaultProfileWidth = 38,
                DefaultProfileHeight = 140,

                TopQ = GetDefaultTop(),
                SecondTopQ = GetDefaultTop(),
                TopEdgeQ = GetDefaultTopEdge(),

                BottomQ = GetDefaultBottom(),
                SecondBottomQ = GetDefaultBottom(),
                BottomEdgeQ = GetDefaultBottomEdge(),
                BottomSecondEdgeQ = GetDefaultBottomEdge(),

                EndQ = GetDefaultEnd(),
                SecondEndQ = GetDefaultSecondEnd(),
                EndSkewQ = GetDefaultEndSkew(),
                BottomSplitQ = GetDefaultBottom(),
                TopSplitQ = GetDefaultTop(),
                TopSplitInFrameEdgeQ = GetDefaultTopSplitInFrameEdge(),
                EndEdgeQ = GetDefaultEndEdge(),

                StartQ = GetDefaultStart(),
                SecondStartQ = GetDefaultSecondStart(),
                StartEdgeQ = GetDefaultStartEdge(),
                StartSkewQ = GetDefaultStartSkew(),
                StartSkewBottomQ = GetDefaultStartSkewBottom(),
                EndSkewBottomQ = GetDefaultEndSkewBottom(),

                StanchionQ = GetDefaultStanchion(),
                TopSecondQ = GetDefaultTopSecond(),
                HorizontalStanchionQ = GetDefaultStanchionHorizontal(),
                InsideHorizontalStanchionQ = GetDefaultStanchionHorizontalInside(),
                CenterToCenterStanchionCustom = 600,
                OutsidePlates = new ObservableCollection<Frame_plate> { Frame_plate.GetDefaultOutside() },
                InsidePlates = new ObservableCollection<Frame_plate> { Frame_plate.GetDefaultInside() },
                FrameEdge = FrameEdge.GetDefault(),
                MaxLength = 7700,
                HideStanchionsByNumber = new List<double>(),
                StanchionMargin = 38
            };
        }

        /// <summary>
        /// The result is always the current CenterToCenterStanchionCustom. With the default frame
        /// that is 600.
        /// </summary>
        public double GetCenterToCenterDistance()
        {
            double centerToCenter;
            try
            {
                centerToCenter = CenterToCenterStanchionCustom;
            }
            catch (Exception e)
            {
                // LogError is the logger extension called on this instance. After logging, the
                // catch path returns the same property value as the try path, so callers get the
                // same number either way.
                this.LogError("Error in GetCenterToCenterDistance in Frame", e);
                centerToCenter = CenterToCenterStanchionCustom;
            }

            return centerToCenter;
        }


        /// <summary>
        /// Shared base for TopQ, SecondTopQ and TopSplitQ in GetDefault: Plane.Right, Depth.Behind
        /// and a single nail line. Width and Height are set as numbers separately from the Profile
        /// text.
        /// </summary>
        public static FrameBeamQ GetDefaultTop()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 140,
                Name = "REGEL",
                Profile = "36*245",
                Material = "VUREN_C",
                Class = 13,
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Right,
                Rotation = Rotation.Top,
                Depth = Depth.Behind,
                NailLineType = NailLineType.Single
            };
        }

        /// <summary>
        /// Sets the same values as GetDefaultTop but is kept as its own factory. Editing one does
        /// not change the other, and TopSplitInFrameEdgeQ can diverge from TopQ.
        /// </summary>
        public static FrameBeamQ GetDefaultTopSplitInFrameEdge()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 140,
                Name = "REGEL",
                Profile = "36*245",
                Material = "VUREN_C",
                Class = 13,
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Right,
                Rotation = Rotation.Top,
                Depth = Depth.Behind,
                NailLineType = NailLineType.Single
            };
        }

        /// <summary>
        /// Create is false, so the top edge beam is off by default. EdgeQLocation is left at
        /// FrameBeamQ's own default. GetEdgeOffsets only offsets the top when Create is true and
        /// the location is Front.
        /// </summary>
        public static FrameBeamQ GetDefaultTopEdge()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 110,
                Name = "REGEL",
                Profile = "38*110",
                Material = "VUREN_C",
                Class = 13,
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Right,
                Rotation = Rotation.Top,
                Depth = Depth.Front,
                Create = false
            };
        }

        /// <summary>
        /// Differs from the other top beams in size (70 by 95), class (2), Depth.Front and having
        /// no NailLineType set. GetDefault uses it for TopSecondQ.
        /// </summary>
        public static FrameBeamQ GetDefaultTopSecond()
        {
            return new FrameBeamQ
            {
                Width = 70,
                Height = 95,
                Name = "REGEL",
                Profile = "70*95",
                Material = "VUREN_C",
                Class = 2,
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Right,
                Rotation = Rotation.Top,
                Depth = Depth.Front
            };
        }

        /// <summary>
        /// Same size as the top default but mirrored to Plane.Left and Depth.Front. It also sets
        /// Finish to an empty string, which the top factories leave unset.
        /// </summary>
        public static FrameBeamQ GetDefaultBottom()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 140,
                Name = "REGEL",
                Profile = "36*245",
                Material = "VUREN_C",
                Class = 13,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Left,
                Rotation = Rotation.Top,
                Depth = Depth.Front,
                NailLineType = NailLineType.Single
            };
        }

        /// <summary>
        /// Off by default (Create false) with EdgeQLocation.Back. Because GetEdgeOffsets offsets
        /// the bottom only for Front, turning on Create alone still gives a bottom offset of 0; the
        /// location must also change to Front.
        /// </summary>
        public static FrameBeamQ GetDefaultBottomEdge()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 110,
                Name = "REGEL",
                Profile = "38*110",
                Material = "VUREN_C",
                Class = 13,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Left,
                Rotation = Rotation.Top,
                Depth = Depth.Behind,
                EdgeQLocation = EdgeQLocation.Back,
                Create = false
            };
        }

        /// <summary>
        /// A smaller bottom beam (38 by 89, class 4, Depth.Behind) with no NailLineType set.
        /// </summary>
        public static FrameBeamQ GetDefaultBottomSecond()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 89,
                Name = "REGEL",
                Profile = "38*89",
                Material = "VUREN_C",
                Class = 4,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Left,
                Rotation = Rotation.Top,
                Depth = Depth.Behind
            };
        }

        /// <summary>
        /// A square 44 by 44 beam with class 4 and Plane.Right, unlike the Plane.Left of the other
        /// bottom factories.
        /// </summary>
        public static FrameBeamQ GetDefaultBottomSecondFloor()
        {
            return new FrameBeamQ
            {
                Width = 44,
                Height = 44,
                Name = "REGEL",
                Profile = "44*44",
                Material = "VUREN_C",
                Class = 4,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Right,
                Rotation = Rotation.Top,
                Depth = Depth.Behind
            };
        }

        /// <summary>
        /// Start and end defaults share these values. GetDefaultEnd sets exactly the same fields,
        /// so StartQ and EndQ begin identical.
        /// </summary>
        public static FrameBeamQ GetDefaultStart()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 140,
                Name = "STIJL",
                Profile = "36*245",
                Material = "VUREN_C",
                Class = 13,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Left,
                Rotation = Rotation.Top,
                Depth = Depth.Front,
                NailLineType = NailLineType.Single
            };
        }

        /// <summary>
        /// Same as GetDefaultStart except NailLineType.No, so the second start beam gets no nail
        /// line by default. GetDefaultSecondEnd matches this one.
        /// </summary>
        public static FrameBeamQ GetDefaultSecondStart()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 140,
                Name = "STIJL",
                Profile = "36*245",
                Material = "VUREN_C",
                Class = 13,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Left,
                Rotation = Rotation.Top,
                Depth = Depth.Front,
                NailLineType = NailLineType.No
            };
        }

        /// <summary>
        /// Skew start beam at 38 by 110 on Plane.Right with Depth.Behind. It has no NailLineType,
        /// unlike the end skew default.
        /// </summary>
        public static FrameBeamQ GetDefaultStartSkew()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 110,
                Name = "REGEL",
                Profile = "38*110",
                Material = "VUREN_C",
                Class = 13,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Right,
                Rotation = Rotation.Top,
                Depth = Depth.Behind
            };
        }

        /// <summary>
        /// Identical values to GetDefaultEndSkewBottom: 38 by 110, Plane.Left, Depth.Front. Start
        /// and end skew bottoms begin the same but are separate instances.
        /// </summary>
        public static FrameBeamQ GetDefaultStartSkewBottom()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 110,
                Name = "REGEL",
                Profile = "38*110",
                Material = "VUREN_C",
                Class = 13,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Left,
                Rotation = Rotation.Top,
                Depth = Depth.Front
            };
        }

        public static FrameBeamQ GetDefaultEndSkewBottom()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 110,
                Name = "REGEL",
                Profile = "38*110",
                Material = "VUREN_C",
                Class = 13,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Left,
                Rotation = Rotation.Top,
                Depth = Depth.Front
            };
        }

        /// <summary>
        /// Off by default (Create false) and without an EdgeQLocation. GetEdgeOffsets offsets the
        /// start only when Create is true and the location is Back.
        /// </summary>
        public static FrameBeamQ GetDefaultStartEdge()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 110,
                Name = "STIJL",
                Profile = "38*110",
                Material = "VUREN_C",
                Class = 13,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Left,
                Rotation = Rotation.Top,
                Depth = Depth.Behind,
                Create = false
            };
        }

        public static FrameBeamQ GetDefaultEnd()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 140,
                Name = "STIJL",
                Profile = "36*245",
                Material = "VUREN_C",
                Class = 13,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Left,
                Rotation = Rotation.Top,
                Depth = Depth.Front,
                NailLineType = NailLineType.Single
            };
        }

        public static FrameBeamQ GetDefaultEndSkew()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 140,
                Name = "REGEL",
                Profile = "36*245",
                Material = "VUREN_C",
                Class = 13,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Right,
                Rotation = Rotation.Top,
                Depth = Depth.Behind,
                NailLineType = NailLineType.Single
            };
        }

        public static FrameBeamQ GetDefaultSecondEnd()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 140,
                Name = "STIJL",
                Profile = "36*245",
                Material = "VUREN_C",
                Class = 13,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Left,
                Rotation = Rotation.Top,
                Depth = Depth.Front,
                NailLineType = NailLineType.No
            };
        }

        /// <summary>
        /// Already set to EdgeQLocation.Back, which is the location GetEdgeOffsets checks for the
        /// end edge. Setting Create to true is then enough to shift the end: if GetWidth returned
        /// 38, the second offset would become -38.
        /// </summary>
        public static FrameBeamQ GetDefaultEndEdge()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 110,
                Name = "STIJL",
                Profile = "38*110",
                Material = "VUREN_C",
                Class = 13,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Left,
                Rotation = Rotation.Top,
                Depth = Depth.Behind,
                EdgeQLocation = EdgeQLocation.Back,
                Create = false
            };
        }


        /// <summary>
        ///     Initial default stanchion values
        /// </summary>
        /// <returns></returns>
        public static FrameBeamQ GetDefaultStanchion()
        {
            // Only factory here with PartType.Stanchion. It uses Depth.Middle like the two
            // horizontal stanchion factories.
            return new FrameBeamQ
            {
                Width = 38,
                Height = 140,
                Name = "STIJL",
                Profile = "38*140",
                Material = "VUREN_C",
                Class = 13,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Left,
                Rotation = Rotation.Top,
                Depth = Depth.Middle,
                NailLineType = NailLineType.Single,
                PartType = PartType.Stanchion
            };
        }

        /// <summary>
        /// Horizontal outside stanchion default: 38 by 100 on Plane.Left with Rotation.Top and
        /// Depth.Middle.
        /// </summary>
        public static FrameBeamQ GetDefaultStanchionHorizontal()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 100,
                Name = "REGEL",
                Profile = "38*140",
                Material = "VUREN_C",
                Class = 13,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Left,
                Rotation = Rotation.Top,
                Depth = Depth.Middle,
                NailLineType = NailLineType.Single
            };
        }

        /// <summary>
        /// Differs from the outside horizontal default by Plane.Right and Rotation.Front. It is the
        /// only factory here with a rotation other than Rotation.Top.
        /// </summary>
        public static FrameBeamQ GetDefaultStanchionHorizontalInside()
        {
            return new FrameBeamQ
            {
                Width = 38,
                Height = 100,
                Name = "REGEL",
                Profile = "38*100",
                Material = "VUREN_C",
                Class = 13,
                Finish = "",
                PartNumber = 1,
                PartPrefix = "H",
                AssemblyNumber = 1,
                AssemblyPrefix = "W",
                Plane = Plane.Right,
                Rotation = Rotation.Front,
                Depth = Depth.Middle,
                NailLineType = NailLineType.Single
            };
        }

        /// <summary>
        ///     deep clone
        /// </summary>
        /// <returns></returns>
        public Frame Clone()
        {
            // The deep copy comes from serialising the whole object graph to JSON and reading it
            // back, so nested beams, plates and lists become new objects.
            // StanchionByOpeningSegments is marked JsonIgnore and is left out of the text, so the
            // clone's segment list is null whatever the source held.
            var json = JsonConvert.SerializeObject(this);
            var clonedPlate = JsonConvert.DeserializeObject<Frame>(json);
            return clonedPlate;
        }

        /// <summary>
        ///     helper method to define offsets with create edge true
        /// </summary>
        /// <returns></returns>
        public List<double> GetEdgeOffsets()
        {
            // Builds four entries in a fixed order: bottom, end, top, start. Callers index by this
            // position. On a default frame every edge has Create false, so the result is [0, 0, 0,
            // 0].
            var offsets = new List<double>();
            try
            {
                // Bottom and top (below) count only when the edge is at the Front. End and start
                // count only at the Back. A counted edge contributes its negated width, for
                // example -38 for a width of 38, and otherwise the entry is 0.
                if (BottomEdgeQ.Create && BottomEdgeQ.EdgeQLocation == EdgeQLocation.Front)
                    offsets.Add(-BottomEdgeQ.GetWidth());
                else
                    offsets.Add(0);

                if (EndEdgeQ.Create && EndEdgeQ.EdgeQLocation == EdgeQLocation.Back)
                    offsets.Add(-EndEdgeQ.GetWidth());
                else
                    offsets.Add(0);

                if (TopEdgeQ.Create && TopEdgeQ.EdgeQLocation == EdgeQLocation.Front)
                    offsets.Add(-TopEdgeQ.GetWidth());
                else
                    offsets.Add(0);

                if (StartEdgeQ.Create && StartEdgeQ.EdgeQLocation == EdgeQLocation.Back)
                    offsets.Add(-StartEdgeQ.GetWidth());
                else
                    offsets.Add(0);
            }
            catch (Exception e)
            {
                // An exception partway through, such as a null edge beam, is logged and not
                // rethrown. The list then keeps only the entries added before the failure, so it
                // can hold fewer than four values.
                this.LogError("Error in GetEdgeOffsets in Frame", e);
            }

            // Returns a new list on each call, so callers may change it without affecting the
            // frame.
            return offsets;
        }
    }

    /// <summary>
    /// Start and end offsets of the outside frame, held as plain doubles. Frame.GetDefault gives
    /// each frame its own instance from GetDefault below.
    /// </summary>
    public class OutsideFrameOffset
    {
        /// <summary>
        ///     offset end
        /// </summary>
        public double EndOffset { get; set; }

        /// <summary>
        ///     offset start
        /// </summary>
        public double StartOffset { get; set; }

        /// <summary>
        ///     return default obj
        /// </summary>
        /// <returns></returns>
        public static OutsideFrameOffset GetDefault()
        {
            // No values are assigned, so both EndOffset and StartOffset start at 0.
            return new OutsideFrameOffset();
        }
    }
}
