/*
 * CustomPhase pairs a model phase with a display name and compares by that name. General holds one
 * panel's whole setup and gathers its frame-member descriptors. GetModifiableBeams walks the
 * frame's fixed members, the optional frame edge, then each opening's members, side profiles, and
 * its chosen adjustment frame and day side. AddBeam keeps only entries with a GUID, and GetBeam
 * and GetGeneratedFrameBeams read that list, which is rebuilt on every call. GetOpeningBeams
 * resolves a subset of opening members to model Beams through GetFrameBeam. Errors are logged
 * rather than thrown, so callers can get partial lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.AssemblyPropertyCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.InformationCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.InsulationCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.PolygonGeometyCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.SlotCreators.Models;
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.ConnectionCreators.Models;

namespace TimberFrame.PluginCode.Plugin.Models
{
    /// <summary>
    /// Wraps a model phase for display; equality goes by Name only, not by the phase.
    /// </summary>
    public class CustomPhase
    {
        public string Name { get; set; }
        public Phase Phase { get; set; }

        /// <summary>
        /// Gives "No phase" for a missing phase or phase number 0, otherwise "number - name", e.g.
        /// phase 3 named "Walls" shows "3 - Walls".
        /// </summary>
        public override string ToString()
        {
            if (Phase == null)
            {
                return "No phase";
            }

            // Phase number 0 is shown as "No phase", the same as a missing phase.
            if (Phase is {PhaseNumber: 0})
            {
                return "No phase";
            }

            return Phase == null ? "No phase" : $"{Phase.PhaseNumber} - {Phase.PhaseName}";
        }

        /// <summary>
        /// An object with an empty or null Name never equals anything, not even itself.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                if (obj is CustomPhase phase)
                {
                    // Only the other object's Name is tested for empty. If this object's Name is
                    // null while the other's is "A", then "A".Equals(null) gives false without
                    // throwing.
                    if (string.IsNullOrEmpty(phase.Name))
                    {
                        return false;
                    }

                    // string.Equals is ordinal and case-sensitive, so "Phase1" and "phase1" are
                    // different phases.
                    if (phase.Name.Equals(Name))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in Equals in CustomPhase", e);
            }

            // Anything that is not a CustomPhase, including null, ends here as not equal.
            return false;
        }
    }
    
    
    /// <summary>
    /// Whole panel setup: the frame, the openings, the extra parts and the panel-wide settings.
    /// </summary>
    public class General
    {
        public AssemblyProperty AssemblyProperty { get; set; }
        /// <summary>
        /// GetDefault does not set this, so a fresh default has no selected phase (null).
        /// </summary>
        public CustomPhase SelectedPhase { get; set; }
        /// <summary>
        /// Read without a null check by GetMoveValueFullFrame and GetModifiableBeams. A null Frame
        /// throws in the first, and makes the second return an empty list.
        /// </summary>
        public Frame Frame { get; set; }
        /// <summary>
        /// Iterated by both GetModifiableBeams and GetOpeningBeams. If it were null, the foreach
        /// would throw inside their try blocks and only the members gathered before it would be
        /// returned.
        /// </summary>
        public ObservableCollection<Opening> Openings { get; set; }
        public ObservableCollection<RandomContourQ> RandomContours { get; set; }
        public ObservableCollection<RandomBeamQ> RandomParts { get; set; }
        public ObservableCollection<RandomPolyBeamQ> RandomPolyParts { get; set; }
        public ObservableCollection<ElectraMainGroup> ElectraGroups { get; set; }
        public ObservableCollection<ElectraRandomTubeQ> ElectraRandomTubes { get; set; }
        /// <summary>The start of the electra's host stud, as "x;y;z 0.000 0.000 0.000".</summary>
        public string ElectraHostPoints { get; set; }
        public double PlaneOffset { get; set; }
        public double OffsetInZ { get; set; }
        public List<AnchorLine> AnchorLines { get; set; }
        public List<Detail> Details { get; set; }
        public List<DetailLine> DetailLines { get; set; }
        public NailLine NailLineOutside { get; set; }
        public NailLine NailLineInside { get; set; }
        public Slot Slot { get; set; }
        /// <summary>
        /// GetDefault sets this to "DET_NUMBER".
        /// </summary>
        public string DetailUserDefinedAttribute { get; set; }
        /// <summary>
        /// Not set by GetDefault, so it stays Guid.Empty until assigned.
        /// </summary>
        public Guid MainPartGuid { get; set; }
        public Information Information { get; set; }
        public PolygonGeometry PolygonGeometry { get; set; }
        public ConnectionModel ConnectionModel { get; set; }
        public Insulation Insulation { get; set; }

        /// <summary>
        /// Every collection starts empty rather than null, so the loops in this class can run on a
        /// fresh default.
        /// </summary>
        public static General GetDefault()
        {
            // Members left out here keep their type defaults: SelectedPhase, ElectraHostPoints,
            // Information and PolygonGeometry are null, MainPartGuid is Guid.Empty, PlaneOffset
            // and OffsetInZ are 0.
            return new General
            {
                AssemblyProperty = AssemblyProperty.GetDefault(),
                Frame = Frame.GetDefault(),
                Openings = new ObservableCollection<Opening>(),
                RandomContours = new ObservableCollection<RandomContourQ>(),
                RandomParts = new ObservableCollection<RandomBeamQ>(),
                RandomPolyParts = new ObservableCollection<RandomPolyBeamQ>(),
                AnchorLines = new List<AnchorLine>(),
                Details = new List<Detail>(),
                DetailLines = new List<DetailLine>(),
                DetailUserDefinedAttribute = "DET_NUMBER",
                NailLineOutside = NailLine.GetDefaultOutside(),
                NailLineInside = NailLine.GetDefaultInside(),
                Slot = Slot.GetDefault(),
                ElectraGroups = new ObservableCollection<ElectraMainGroup>(),
                ElectraRandomTubes = new ObservableCollection<ElectraRandomTubeQ>(),
                ConnectionModel = ConnectionModel.GetDefault(),
                Insulation = Insulation.GetDefault()
            };
        }

        public double GetMoveValueFullFrame()
        {
            // Unlike the other methods, this has no try block, so a null Frame throws straight to
            // the caller.
            return Frame.DefaultProfileHeight;
        }

        /// <summary>
        /// Only beams that already have a GUID can be found; null is returned when there is no
        /// match or an error.
        /// </summary>
        public FrameBeamQ GetBeam(string guid)
        {
            try
            {
                // A null guid never matches, because Guid.Equals(null) is false. When two members
                // share a GUID, the first in gathering order wins, so frame members come before
                // opening members.
                return GetModifiableBeams().FirstOrDefault(s => s.Guid.Equals(guid));
            }
            catch (Exception e)
            {
                this.LogError("Error in GetBeam in General", e);
            }

            return null;
        }

        public List<FrameBeamQ> GetGeneratedFrameBeams()
        {
            // The list is built new on each call, so a caller can add or remove entries without
            // touching General's members.
            return GetModifiableBeams();
        }

        /// <summary>
        /// Only members with a GUID are collected, that is members already inserted. If any step
        /// throws, the list is returned with only the members gathered up to that point.
        /// </summary>
        private List<FrameBeamQ> GetModifiableBeams()
        {
            // Declared outside the try so that whatever was gathered before an exception is still
            // returned.
            var result = new List<FrameBeamQ>();

            try
            {
                // The order of these calls sets the order of the result, and so decides which
                // entry GetBeam returns when GUIDs repeat.
                AddBeam(result, Frame.BottomQ);
                AddBeam(result, Frame.SecondBottomQ);
                AddBeam(result, Frame.SecondBottomSplitPartQ);
                AddBeam(result, Frame.BottomSplitQ);
                AddBeam(result, Frame.BottomSplitPartQ);
                AddBeam(result, Frame.BottomEdgeQ);
                AddBeam(result, Frame.BottomSecondEdgeQ);
                AddBeam(result, Frame.EndQ);
                AddBeam(result, Frame.SecondEndQ);
                AddBeam(result, Frame.EndEdgeQ);
                AddBeam(result, Frame.TopQ);
                AddBeam(result, Frame.SecondTopQ);
                AddBeam(result, Frame.TopSplitPartQ);
                AddBeam(result, Frame.TopSplitQ);
                AddBeam(result, Frame.SecondTopSplitPartQ);
                AddBeam(result, Frame.TopSecondQ);
                AddBeam(result, Frame.TopEdgeQ);
                AddBeam(result, Frame.StartQ);
                AddBeam(result, Frame.SecondStartQ);
                AddBeam(result, Frame.StartEdgeQ);
                AddBeam(result, Frame.StartSkewQ);
                AddBeam(result, Frame.EndSkewQ);
                AddBeam(result, Frame.StartSkewBottomQ);
                AddBeam(result, Frame.EndSkewBottomQ);

                // FrameEdge is optional, so its beams are only gathered when it exists.
                if(Frame.FrameEdge != null)
                {
                    AddBeam(result, Frame.FrameEdge.FrameEdgeTopBeamQ);
                    AddBeam(result, Frame.FrameEdge.FrameSecondEdgeTopBeamQ);
                }

                // Each opening contributes its fixed members, its four profile lists, one
                // adjustment frame and one day side.
                foreach (var opening in Openings)
                {
                    AddBeam(result, opening.BottomQ);
                    AddBeam(result, opening.RightQ);
                    AddBeam(result, opening.BottomRightQ);
                    AddBeam(result, opening.TopRightQ);
                    AddBeam(result, opening.TopRightShortQ);
                    AddBeam(result, opening.TopQ);
                    AddBeam(result, opening.LeftQ);
                    AddBeam(result, opening.BottomLeftQ);
                    AddBeam(result, opening.TopLeftQ);
                    AddBeam(result, opening.TopLeftShortQ);

                    // A null profile list throws here, outside AddBeam's own guard. That ends the
                    // gathering for this opening and all later ones.
                    foreach (var leftProfile in opening.LeftProfiles)
                    {
                        AddBeam(result, leftProfile);
                    }

                    foreach (var rightProfile in opening.RightProfiles)
                    {
                        AddBeam(result, rightProfile);
                    }

                    foreach (var topProfile in opening.TopProfiles)
                    {
                        AddBeam(result, topProfile);
                    }

                    foreach (var bottomProfile in opening.BottomProfiles)
                    {
                        AddBeam(result, bottomProfile);
                    }
                    
                    // The opening's own adjustment frame replaces the window frame's one only when
                    // the override flag is set; the two are never both gathered.
                    if (opening.OverwriteWindowAdjustmentFrame)
                    {
                        // AddBeam guards only against a null member. A null AdjustmentFrame or
                        // WindowFrame throws while reading the argument, and this reaches the
                        // outer catch.
                        AddBeam(result, opening.AdjustmentFrame.BottomQ);
                        AddBeam(result, opening.AdjustmentFrame.RightQ);
                        AddBeam(result, opening.AdjustmentFrame.LeftQ);
                        AddBeam(result, opening.AdjustmentFrame.TopQ);
                    }
                    else
                    {
                        AddBeam(result, opening.WindowFrame.AdjustmentFrame.BottomQ);
                        AddBeam(result, opening.WindowFrame.AdjustmentFrame.RightQ);
                        AddBeam(result, opening.WindowFrame.AdjustmentFrame.LeftQ);
                        AddBeam(result, opening.WindowFrame.AdjustmentFrame.TopQ);
                    }
                    
                    // Day-side members follow the same rule: the opening's own set when
                    // overridden, otherwise the window frame's.
                    if (opening.OverwriteWindowDaySide)
                    {
                        AddBeam(result, opening.DaySide.BottomQ);
                        AddBeam(result, opening.DaySide.RightQ);
                        AddBeam(result, opening.DaySide.LeftQ);
                        AddBeam(result, opening.DaySide.TopQ);
                    }
                    else
                    {
                        AddBeam(result, opening.WindowFrame.DaySide.BottomQ);
                        AddBeam(result, opening.WindowFrame.DaySide.RightQ);
                        AddBeam(result, opening.WindowFrame.DaySide.LeftQ);
                        AddBeam(result, opening.WindowFrame.DaySide.TopQ);
                    }

                }
            }
            catch (Exception e)
            {
                // Logged once for the whole walk. Members after the failing one, including later
                // openings, are missing from the returned list.
                this.LogError("Error in GetModifiableBeams in General", e);
            }

            return result;
        }

        /// <summary>
        /// Null members throw inside the try, get logged and are skipped, so one null member does
        /// not stop the gathering.
        /// </summary>
        private void AddBeam(List<FrameBeamQ> result, FrameBeamQ beamQ)
        {
            try
            {
                // A null beamQ throws NullReferenceException when its Guid is read, which is what
                // the catch below handles.
                if (!string.IsNullOrEmpty(beamQ.Guid))
                {
                    result.Add(beamQ);
                }
            }
            catch (Exception e)
            {
                // Each failing member is logged on its own, so a frame with many unset members
                // logs many entries.
                this.LogError("Error in AddBeam in General", e);
            }
        }

        /// <summary>
        /// Takes only the opening's corner, short-top and side-profile beams from the model; top
        /// and bottom members are not included.
        /// </summary>
        public List<Beam> GetOpeningBeams()
        {
            var beams = new List<Beam>();

            try
            {
                // Only openings are read here: no frame members, no frame edge, no adjustment
                // frames and no day sides.
                foreach (var opening in Openings)
                {
                    GetFrameBeam(beams, opening.BottomLeftQ);
                    GetFrameBeam(beams, opening.BottomRightQ);
                    GetFrameBeam(beams, opening.TopLeftQ);
                    GetFrameBeam(beams, opening.TopLeftShortQ);
                    GetFrameBeam(beams, opening.TopRightQ);
                    GetFrameBeam(beams, opening.TopRightShortQ);

                    // Top and bottom profile lists are not read, only left and right.
                    foreach (var leftProfile in opening.LeftProfiles)
                    {
                        GetFrameBeam(beams, leftProfile);
                    }

                    foreach (var rightProfile in opening.RightProfiles)
                    {
                        GetFrameBeam(beams, rightProfile);
                    }
                }
            }
            catch (Exception e)
            {
                // Reached only when an opening or one of its profile lists is null. The beams
                // found so far are still returned.
                this.LogError("Error in GetFrameBeam in General", e);
            }

            return beams;
        }

        /// <summary>
        /// Anything that is not a Beam in the model, including a deleted object, is skipped without
        /// an error.
        /// </summary>
        private void GetFrameBeam(List<Beam> beams, FrameBeamQ beamQ)
        {
            try
            {
                // A new Model connection is opened for each member looked up.
                var model = new Model();
                // There is no GUID check here, unlike AddBeam. A member whose GUID does not
                // resolve to a Beam is skipped, or throws and is logged.
                if (model.SelectModelObject(new Tekla.Structures.Identifier(beamQ.Guid)) is Beam b)
                {
                    beams.Add(b);
                }
            }
            catch (Exception e)
            {
                // Caught per member, so one bad lookup does not stop the other members of the
                // opening.
                this.LogError("Error in GetFrameBeam in General", e);
            }
        }
    }
}
