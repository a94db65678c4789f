/*
 * Builds the timber framing around each wall opening, then re-splits the bottom track around doors
 * whose sill is removed. For each opening, Create fills in profile defaults and turns the centre,
 * width and height into a four-corner contour in the wall plane. It applies adjustment-frame, play
 * and material offsets, warns when the opening sits too near a wall end, and inserts sill, side,
 * header and full stud beams. It then passes the opening to the adjustment-frame, day-side,
 * sill-cut and dummy creators. CreateTop stores the header line in a field that the full-stud
 * methods read afterwards. Door cut points collected in the loop are applied to the bottom tracks
 * after all openings are done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.PluginCode.Plugin.Creators.DaySideCreators;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.OpeningDummyCreators;
using TimberFrame.PluginCode.Plugin.Creators.OpeningSillCutCreators;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators;
using TimberFrame.PluginCode.Plugin.Creators.PolygonGeometyCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;
using Tekla.Structures.Model.UI;
using Britemex.Logger.Windows.MessageWindows.Models;
using TimberFrame.PluginCode.Plugin.Creators.AdjustmentFrameCreators;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using TimberFrame.PluginCode.Plugin.Profiles;
using Point = Tekla.Structures.Geometry3d.Point;

namespace TimberFrame.PluginCode.Plugin.Creators.OpeningCreators
{
    public class OpeningCreator
    {
        private readonly PluginInput _input;
        private readonly Frame _frame;
        /// <summary>
        /// Header line of the opening being processed. CreateTop sets it only when the header beam
        /// is inserted, and the full-stud methods cut continuous studs to it. For an opening whose
        /// header is not placed, it keeps the previous opening's line, or stays null if no header
        /// was placed yet.
        /// </summary>
        private Segment3 _shortTopSegment;
        /// <summary>
        /// Wall outline used to clip stud lines to the wall and to place fittings at their ends. It
        /// is read once, from the same view-model property that CreateFirstFullRight reads
        /// directly.
        /// </summary>
        private readonly PolygonGeometry _geometry;

        /// <summary>
        /// Caches the frame settings and wall polygon from the input; nothing is inserted until
        /// Create is called.
        /// </summary>
        public OpeningCreator(PluginInput input)
        {
            _input = input;
            _frame = input.ViewModel.General.Frame;
            _geometry = input.ViewModel.General.PolygonGeometry;
        }

        /// <summary>
        /// An exception anywhere in the loop ends the whole run and is only logged. Openings after
        /// a failing one are then not built, and no bottom track split happens.
        /// </summary>
        public void Create()
        {
            try
            {
                // Plane with normal AxisY through the first polygon point, the wall face. Opening
                // centres are projected onto it so every contour lies in the wall plane.
                Plane3 plane = new Plane3(_input.PickerInput.AxisY,
                    _input.ViewModel.General.PolygonGeometry.PolygonContour[0]);
                // Collects cut points along the bottom track, one pair per door with a removed
                // sill; it is used only after the loop.
                List<Vector3> bottomTrackPoints = new List<Vector3>();
                foreach (Opening opening in _input.ViewModel.General.Openings)
                {
                    // Openings without a window frame get the default one, because play offsets,
                    // material type and the adjustment-frame and day-side settings are all read
                    // from it below.
                    if (opening.WindowFrame == null)
                    {
                        opening.WindowFrame = WindowFrame.GetDefault();
                    }

                    // Profiles must be padded and given frame defaults before any beam of this
                    // opening is inserted.
                    SetProfiles(opening);
                    Vector3 openingCenter = DistancePlane3.ClosestPointTo(plane, opening.CenterPoint);
                    opening.CenterPoint = openingCenter;

                    // The horizontal segment spans the full width through the centre, and the two
                    // vertical segments span the full height from its ends. For example, width
                    // 1000 around X 0 puts the sides at X -500 and X 500.
                    Segment3 horizontalCenterSegment = new Segment3(openingCenter, _input.PickerInput.AxisX, opening.Width * 0.5);
                    Segment3 verticalStartSegment = new Segment3(horizontalCenterSegment.NegativeEnd, _input.PickerInput.AxisZ, opening.Height * 0.5);
                    Segment3 verticalEndSegment = new Segment3(horizontalCenterSegment.PositiveEnd, _input.PickerInput.AxisZ, opening.Height * 0.5);
                    // Corner order is bottom at negative X, bottom at positive X, top at positive
                    // X, top at negative X. Later code relies on this: edge 0 is the sill, 1 the
                    // right side, 2 the header and 3 the left side.
                    List<Vector3> contour = new List<Vector3>()
                    {
                        verticalStartSegment.NegativeEnd,
                        verticalEndSegment.NegativeEnd,
                        verticalEndSegment.PositiveEnd,
                        verticalStartSegment.PositiveEnd,
                    };
                    // A TopLevel above 1 pins the contour's top to that height. With a current top
                    // at Z 2100 and TopLevel 2300, diff is 200 and the whole contour moves up by
                    // 200. Values of 1 or less keep the centred position.
                    if (opening.TopLevel > 1)
                    {
                        double currentTopLevel = contour.Max(s => s.Z);
                        double diff = opening.TopLevel - currentTopLevel;
                        contour = contour.Translate(diff * _input.PickerInput.AxisZ);
                    }
                    // Doors reach down to the wall bottom: their two lower corners are replaced by
                    // points on the plane with normal AxisZ through the first polygon point.
                    if (opening.WindowType == WindowType.Door)
                    {
                        Plane3 doorBottomPlane = new Plane3(_input.PickerInput.AxisZ,
                            _input.ViewModel.General.PolygonGeometry.PolygonContour[0]);
                        // Projection moves a point only along AxisZ, so using corners from before
                        // the TopLevel shift gives the same result.
                        Vector3 leftPoint = DistancePlane3.ClosestPointTo(doorBottomPlane, verticalStartSegment.NegativeEnd);
                        Vector3 rightPoint = DistancePlane3.ClosestPointTo(doorBottomPlane, verticalEndSegment.NegativeEnd);
                        // With the sill removed, the corners stay on the wall bottom. The door
                        // width, widened by frame play and adjustment-frame widths, is recorded as
                        // a gap to cut out of the bottom track.
                        if (opening.SillType == SillType.Remove)
                        {
                            Vector3 leftPoint2 = contour[0];
                            Vector3 rightPoint2 = contour[1];
                            List<double> play = opening.WindowFrame.Play;
                            double offsetLeft = 0;
                            double offsetRight = 0;
                            // Play entries 3 and 1 are used as left and right play. With fewer
                            // than four entries, no play widening is applied.
                            if (play.Count > 3)
                            {
                                offsetLeft = play[3];
                                offsetRight = play[1];
                            }

                            // Example: a corner at X 0 with left play 10 and a 20-wide left
                            // adjustment piece ends up at X -30 along AxisX.
                            leftPoint2 = leftPoint2 - (offsetLeft * _input.PickerInput.AxisX);
                            rightPoint2 = rightPoint2 + (offsetRight * _input.PickerInput.AxisX);

                            if (opening.WindowFrame.AdjustmentFrame.Create)
                            {
                                leftPoint2 = leftPoint2 - (opening.WindowFrame.AdjustmentFrame.LeftQ.GetWidth() * _input.PickerInput.AxisX);
                            }
                            if (opening.WindowFrame.AdjustmentFrame.Create)
                            {
                                rightPoint2 = rightPoint2 + (opening.WindowFrame.AdjustmentFrame.RightQ.GetWidth() * _input.PickerInput.AxisX);
                            }

                            // Points are added in pairs, so after sorting, the track pieces and
                            // the door gaps alternate in SplitBottomTrack.
                            bottomTrackPoints.Add(leftPoint2);
                            bottomTrackPoints.Add(rightPoint2);
                        }
                        else
                        {
                            // Sill kept: the door bottom is raised by the bottom and second bottom
                            // track widths so it sits on the tracks. For example, widths 38 and 38
                            // raise both corners by 76.
                            leftPoint = leftPoint + (_frame.BottomQ.GetWidth() * _input.PickerInput.AxisZ);
                            leftPoint = leftPoint + (_frame.SecondBottomQ.GetWidth() * _input.PickerInput.AxisZ);
                            rightPoint = rightPoint + (_frame.BottomQ.GetWidth() * _input.PickerInput.AxisZ);
                            rightPoint = rightPoint + (_frame.SecondBottomQ.GetWidth() * _input.PickerInput.AxisZ);
                        }
                        // Both door branches overwrite the first two contour points; in the
                        // removed-sill branch these are the unraised wall-bottom points.
                        contour[0] = leftPoint;
                        contour[1] = rightPoint;
                    }
                    // Offsets are applied in a fixed order, each on the result of the previous
                    // one: adjustment frame, then frame play, then the extra material play with
                    // its sign reversed for aluminium and plastic frames.
                    if (opening.WindowFrame.AdjustmentFrame.Create)
                    {
                        contour = new OffsetCreator(contour, opening.WindowFrame.AdjustmentFrame.GetOffsets(opening), 0.0).GetPoints();
                    }
                    contour = new OffsetCreator(contour, opening.WindowFrame.GetPlayOffsets(), 0.0).GetPoints();

                    if (opening.WindowFrame.MaterialType == MaterialType.Aluminium || opening.WindowFrame.MaterialType == MaterialType.Plastic)
                    {
                        List<double> extraOffsets = opening.WindowFrame
                            .GetExtraMaterialPlayOffsets()
                            .Select(s => -s)
                            .ToList();
                        contour = new OffsetCreator(contour, extraOffsets, 0.0).GetPoints();
                    }

                    // The edge checks only show a warning; the opening is still built.
                    OpeningCheckRight(opening, contour);
                    OpeningCheckLeft(opening, contour);
                    // Sill beams are made only for windows.
                    if (opening.WindowType == WindowType.Window)
                    {
                        CreateBottom(opening, contour);
                    }
                    // The short studs above and below the opening are made only when a header is
                    // made.
                    if (opening.TopQ.Create)
                    {
                        CreateRight(opening, contour);
                        CreateLeft(opening, contour);
                    }
                    // CreateTop must run before the two full-stud methods, because it sets
                    // _shortTopSegment, which they read.
                    CreateTop(opening, contour);
                    CreateRightFullProfiles(opening, contour);
                    CreateLeftFullProfiles(opening, contour);
                    // The final contour is stored on the opening before the follow-on creators,
                    // which receive the opening, are run.
                    opening.Contour = contour;

                    if (opening.WindowFrame.AdjustmentFrame.Create)
                    {
                        new AdjustmentFrameCreator(_input, opening).Create();
                    }
                    if (opening.WindowFrame.DaySide.Create)
                    {
                        new DaySideCreator(_input, opening).Create();
                    }
                    new OpeningSillCutCreator(_input, opening).Create();
                    new OpeningDummyCreator(_input, opening).Create();
                }

                // Bottom tracks are re-split only when at least one door with a removed sill was
                // found. The tracker's bottom tracks are reset before the new pieces are
                // registered.
                if (bottomTrackPoints.Any())
                {
                    PartTracker.ResetBottomTracks();
                    // Only the main bottom track can set the tracker's main part. SplitBottomTrack
                    // adds its track ends to this shared list, so the second call also sees the
                    // first track's ends.
                    SplitBottomTrack(bottomTrackPoints, _input.ViewModel.General.Frame.BottomQ, _input.ViewModel.General.Frame.BottomSplitPartQ, true);
                    if (_input.ViewModel.General.Frame.SecondBottomQ.Create)
                    {
                        SplitBottomTrack(bottomTrackPoints, _input.ViewModel.General.Frame.SecondBottomQ, _input.ViewModel.General.Frame.SecondBottomSplitPartQ, false);
                    }
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in Create in OpeningCreator", exception);
            }

        }

        /// <summary>
        /// Replaces a bottom track beam, and its split part if one exists, with new beams that run
        /// between the cut points and leave out the door gaps. Pieces longer than the frame maximum
        /// are split.
        /// </summary>
        private void SplitBottomTrack(List<Vector3> bottomTrackPoints, FrameBeamQ bottomQ, FrameBeamQ bottomSplitQ, bool setMainPart)
        {
            try
            {
                var model = new Model();
                // The track is looked up by the Guid stored on its definition; a missing or
                // non-beam object ends the split without change.
                if (model.SelectModelObject(new Identifier(bottomQ.Guid)) is not Beam bottomTrack)
                {
                    return;
                }

                Segment3 currentLine = new Segment3(bottomTrack.StartPoint.ToVector3(), bottomTrack.EndPoint.ToVector3());

                // If a split part exists, the line runs from the main track's start to the split
                // part's end, so an earlier split is undone before re-splitting.
                if (model.SelectModelObject(new Identifier(bottomSplitQ.Guid)) is Beam bottomSplitTrack)
                {
                    currentLine = new Segment3(bottomTrack.StartPoint.ToVector3(), bottomSplitTrack.EndPoint.ToVector3());
                    if (bottomSplitTrack.Identifier.IsValid())
                    {
                        bottomSplitTrack.Delete();
                    }
                }

                // Both old beams are deleted before the new pieces are inserted from the same
                // definitions.
                if (bottomTrack.Identifier.IsValid())
                {
                    bottomTrack.Delete();
                }

                // The track ends are added so the sorted points begin and end at the track ends;
                // this changes the list passed in.
                bottomTrackPoints.Add(currentLine.NegativeEnd);
                bottomTrackPoints.Add(currentLine.PositiveEnd);

                // Points are projected onto this lengthened line and sorted by position from its
                // start end, so cut points lying beyond the track still keep their order.
                Segment3 extendedCurrentLine = currentLine.ResizeFromBothSides(-2500, -2500);

                List<Vector3> newPoints = bottomTrackPoints
                    .Select(s => DistanceSegment3.ClosestPointTo(extendedCurrentLine, s)).ToList();
                List<Vector3> points = newPoints.SortPoints(extendedCurrentLine.NegativeEnd);

                // RemoveDuplicates drops coinciding points, and its return value gives the index
                // parity of the segments that are kept below.
                int indexOffset = points.RemoveDuplicates();

                // Projecting back onto the real track line moves points beyond the track onto its
                // ends. Consecutive points then form an open chain of segments.
                List<Segment3> segments = points.Select(s => DistanceSegment3.ClosestPointTo(currentLine, s))
                    .ToLinkedSegmentList(false);
                // Example: a track from 0 to 6000 with a door gap from 2000 to 3000 gives points
                // 0, 2000, 3000, 6000 and segments 0–2000, 2000–3000, 3000–6000. With an offset of
                // 0, segments 0 and 2 are built and the door gap is skipped.
                for (var i = 0; i < segments.Count; i++)
                {
                    Segment3 s = segments[i];
                    if (i % 2 != indexOffset) continue;
                    double length = s.Length();
                    // Pieces over MaxLength are split once. With MaxLength 5400, a 7000 piece
                    // becomes 5400 and 1600; a remainder still longer than MaxLength is not split
                    // again.
                    if (length > _frame.MaxLength)
                    {
                        Segment3 firstSegment = s.ResizeFromStartPoint(_frame.MaxLength);
                        Segment3 secondSegment = new Segment3(firstSegment.PositiveEnd, s.PositiveEnd);
                        Beam firstBeam = bottomQ.Insert(firstSegment, _frame.Zone);
                        // Only a kept first segment can become the main part, and only for the
                        // main bottom track.
                        if (i == 0)
                        {
                            if (setMainPart)
                            {
                                PartTracker.SetMainPart(firstBeam);
                            }
                        }
                        Beam secondBeam = bottomQ.Insert(secondSegment, _frame.Zone);
                        PartTracker.AddBottomParts(firstBeam);
                        PartTracker.AddBottomParts(secondBeam);
                    }
                    else
                    {
                        Beam beam = bottomQ.Insert(s, _frame.Zone);
                        if (i == 0)
                        {
                            if (setMainPart)
                            {
                                PartTracker.SetMainPart(beam);
                            }
                        }
                        PartTracker.AddBottomParts(beam);
                    }
                    
                    
                }
                
            }
            catch (Exception e)
            {
                this.LogError("Error in SplitBottomTrack in OpeningCreator", e);
            }
        }

        /// <summary>
        /// Warns when contour point 1 is closer to the boundary segment between picker points 1 and
        /// 2 than the end edge profiles plus the full right studs need. For example, edge widths 38
        /// and 38 and two 38-wide studs need 152.
        /// </summary>
        private void OpeningCheckRight(Opening opening, List<Vector3> contour)
        {
            try
            {
                Segment3 bottomSegment = new Segment3(_input.PickerInput.BoundaryPoints[1],
                    _input.PickerInput.BoundaryPoints[2]);
                double edgeEndQ = _input.ViewModel.General.Frame.EndEdgeQ.GetWidth() +
                                  _input.ViewModel.General.Frame.SecondEndQ.GetWidth();
                double rightProfilesWidth = opening.NumberOfFullRightProfiles * opening.RightQ.GetWidth();
                double minimumDistance = rightProfilesWidth + edgeEndQ;
                // The distance is measured from the contour after all offsets, so play and
                // adjustment-frame offsets count toward it.
                double originalDistance = DistanceSegment3.DistanceTo(bottomSegment, contour[1]);
                if (originalDistance < minimumDistance)
                {
                    this.LogMessageWindow(new MessageWindowInput()
                    {
                        Title = "Opening te dicht bij de rand",
                        Message = "De opening zit te dicht bij de rand aan de eindzijde. Pas de opening aan zodat het past. "
                    });
                }
                
                
                
                
            }
            catch (Exception exception)
            {
                this.LogError("Error in OpeningCheckRight in OpeningCreator", exception);
            }
        }
        
        /// <summary>
        /// Same check for the start side, using boundary points 0 and 3, the start edge profile
        /// widths, the full left studs and contour point 0.
        /// </summary>
        private void OpeningCheckLeft(Opening opening, List<Vector3> contour)
        {
            try
            {
                Segment3 topSegment = new Segment3(_input.PickerInput.BoundaryPoints[0],
                    _input.PickerInput.BoundaryPoints[3]);
                double edgeEndQ = _input.ViewModel.General.Frame.StartEdgeQ.GetWidth() +
                                  _input.ViewModel.General.Frame.SecondStartQ.GetWidth();
                double leftProfilesWidth = opening.NumberOfFullLeftProfiles * opening.LeftQ.GetWidth();
                double minimumDistance = leftProfilesWidth + edgeEndQ;
                double originalDistance = DistanceSegment3.DistanceTo(topSegment, contour[0]);
                if (originalDistance < minimumDistance)
                {
                    this.LogMessageWindow(new MessageWindowInput()
                    {
                        Title = "Opening te dicht bij de rand",
                        Message = "De opening zit te dicht bij de rand aan de startzijde. Pas de opening aan zodat het past. "
                    });
                }
                
                
                
                
            }
            catch (Exception exception)
            {
                this.LogError("Error in OpeningCheckLeft in OpeningCreator", exception);
            }
        }

        /// <summary>
        /// Prepares the opening's profiles for insertion: pads the full side stud lists, sizes the
        /// extra sill and header lists to their counts, applies frame defaults to every profile and
        /// makes sure four batten offsets exist.
        /// </summary>
        private void SetProfiles(Opening opening)
        {
            try
            {
                // Side stud lists are only padded here, and each new stud gets a new Guid and no
                // nail line. Lists longer than the count are trimmed later in
                // CreateRightFullProfiles and CreateLeftFullProfiles.
                while (opening.RightProfiles.Count < opening.NumberOfFullRightProfiles)
                {
                    OpeningProfileQ q = OpeningProfileQ.GetDefaultRightFull();
                    q.Guid = Guid.NewGuid().ToString();
                    q.NailLineType = NailLineCreators.Enums.NailLineType.No;
                    opening.RightProfiles.Add(q);
                }
                while (opening.LeftProfiles.Count < opening.NumberOfFullLeftProfiles)
                {
                    OpeningProfileQ q = OpeningProfileQ.GetDefaultLeftFull();
                    q.Guid = Guid.NewGuid().ToString();
                    q.NailLineType = NailLineCreators.Enums.NailLineType.No;
                    opening.LeftProfiles.Add(q);
                }
                
                // Frame defaults overwrite the size, material, finish and class of each named
                // profile; the corner and short profiles are passed twice.
                SetSingleProfile(opening, opening.BottomQ);
                SetSingleProfile(opening, opening.RightQ);
                SetSingleProfile(opening, opening.BottomRightQ);
                SetSingleProfile(opening, opening.TopRightQ);
                SetSingleProfile(opening, opening.TopRightShortQ);
                SetSingleProfile(opening, opening.TopQ);
                SetSingleProfile(opening, opening.LeftQ);
                SetSingleProfile(opening, opening.BottomLeftQ);
                SetSingleProfile(opening, opening.TopLeftQ);
                SetSingleProfile(opening, opening.TopLeftShortQ);
                
                SetSingleProfile(opening, opening.BottomRightQ);
                SetSingleProfile(opening, opening.TopRightQ);
                SetSingleProfile(opening, opening.TopRightShortQ);
                SetSingleProfile(opening, opening.BottomLeftQ);
                SetSingleProfile(opening, opening.TopLeftQ);
                SetSingleProfile(opening, opening.TopLeftShortQ);
                
                // Extra sill profiles are cloned from BottomQ, then the list is cut to the count,
                // so a lowered count drops the last entries.
                while (opening.BottomProfiles.Count < opening.NumberOfExtraBottomProfiles)
                {
                    var newQ = opening.BottomQ.CloneOpeningProfile();
                    newQ.Guid = Guid.NewGuid().ToString();
                    newQ.NailLineType = NailLineCreators.Enums.NailLineType.No;
                    opening.BottomProfiles.Add(newQ);
                }

                opening.BottomProfiles = opening.BottomProfiles.Take(opening.NumberOfExtraBottomProfiles).ToList();

                while (opening.TopProfiles.Count < opening.NumberOfExtraTopProfiles)
                {
                    var newQ = opening.TopQ.CloneOpeningProfile();
                    newQ.Guid = Guid.NewGuid().ToString();
                    newQ.NailLineType = NailLineCreators.Enums.NailLineType.No;
                    opening.TopProfiles.Add(newQ);
                }

                opening.TopProfiles = opening.TopProfiles.Take(opening.NumberOfExtraTopProfiles).ToList();

                // Each extra stud, sill and header profile takes the frame defaults and the name
                // of its main profile.
                foreach (OpeningProfileQ profile in opening.LeftProfiles)
                {
                    SetSingleProfile(opening, profile);
                    profile.SetName(opening.LeftQ.Name);
                }
                foreach (OpeningProfileQ profile in opening.RightProfiles)
                {
                    SetSingleProfile(opening, profile);
                    profile.SetName(opening.RightQ.Name);
                }
                foreach (OpeningProfileQ profile in opening.TopProfiles)
                {
                    SetSingleProfile(opening, profile);
                    profile.SetName(opening.TopQ.Name);
                }
                foreach (OpeningProfileQ profile in opening.BottomProfiles)
                {
                    SetSingleProfile(opening, profile);
                    profile.SetName(opening.BottomQ.Name);
                }

                // The create methods read four batten offsets: 0 bottom, 1 right, 2 top and 3
                // left. Missing entries default to 0.
                if (opening.BattenOffsets == null)
                {
                    opening.BattenOffsets =  new List<double>()
                    {
                        0.0,
                        0.0,
                        0.0,
                        0.0,
                    };
                }
                while (opening.BattenOffsets.Count < 4)
                {
                    opening.BattenOffsets.Add(0.0);
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in SetProfiles in FrameCreator", exception);
            }
        }

        /// <summary>
        /// Applies the frame's default profile width and height, material, opening part finish and
        /// class to one beam definition; a failure is only logged.
        /// </summary>
        private void SetSingleProfile(Opening opening, FrameBeamQ beam)
        {
            try
            {
                beam.SetProfile(_frame.DefaultProfileWidth, _frame.DefaultProfileHeight);
                beam.SetMaterial(_frame.Material);
                beam.SetFinish(_frame.OpeningPartFinish);
                beam.SetClass(_frame.Class);
            }
            catch (Exception exception)
            {
                this.LogError("Error in SetSingleProfile in OpeningCreator", exception);
            }
        }
        
        /// <summary>
        /// Inserts the sill on contour edge 0 and stacks the extra sill profiles below it. Each
        /// extra profile moves down by the total width of those above it, so with BottomQ 38 and
        /// extras 38 and 45, the offsets are 38 and 76.
        /// </summary>
        private void CreateBottom(Opening opening, List<Vector3> contour)
        {
            try
            {
                Segment3 bottomSegment = contour.ToLinkedSegmentList()[0];

                Beam bottom = opening.BottomQ.Insert(bottomSegment, opening.Zone);
                if (bottom != null)
                {
                    // The batten line follows the inserted sill's centre line moved down by
                    // BattenOffsets[0] and is registered as a horizontal opening segment.
                    List<Vector3> centerLine = bottom.GetCenterLine(false).Cast<Point>().ToVector3List();
                    Segment3 topBattenSegment = centerLine.ToSegment().Translate(opening.BattenOffsets[0] * -_input.PickerInput.AxisZ);

                    OutsideProfileCreator.AddHorizontalOpeningSegment(topBattenSegment);
    
                    double offset = opening.BottomQ.GetWidth();
                    // After SetProfiles, BottomProfiles holds NumberOfExtraBottomProfiles entries,
                    // so indexing by i stays in range.
                    for (var i = 0; i < opening.NumberOfExtraBottomProfiles; i++)
                    {
                        Segment3 translatedSegment = bottomSegment.Translate(offset * -_input.PickerInput.AxisZ);
                        OpeningProfileQ q = opening.BottomProfiles[i];
                        q.Insert(translatedSegment, opening.Zone);
    
                        offset += q.GetWidth();
                    }
                }

            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateBottom in OpeningCreator", exception);
            }
        }

        /// <summary>
        /// Builds the short pieces on the positive-X side: the stud from the opening top to the
        /// wall top with optional continuous studs beside it, and, for windows, the stud from the
        /// wall bottom to the sill.
        /// </summary>
        private void CreateRight(Opening opening, List<Vector3> contour)
        {
            try
            {
                List<Segment3> segments = contour.ToLinkedSegmentList();
                Segment3 rightSegment = segments[1];
                // The bottom-to-top right edge is lengthened at both ends and intersected with the
                // wall geometry. The ends of the result serve as wall bottom and wall top at that
                // X.
                Segment3 rightSegmentExtended = rightSegment.ResizeFromBothSides(-25000, -2500);
                Segment3 topIntersection = rightSegmentExtended.FindIntersections(_geometry);
                Segment3 topSegment = new Segment3(rightSegment.PositiveEnd, topIntersection.PositiveEnd);

                // The start is trimmed by the total top profile width so the stud begins above the
                // header stack.
                topSegment = topSegment.ResizeFromBothSides(opening.GetWidthTopProfiles(), 0.0);

                if (opening.ContinuousOutsideProfilesRight > 0)
                {
                    Segment3 currentSegment = topSegment;

                    for (var i = 0; i < opening.ContinuousOutsideProfilesRight; i++)
                    {
                        // Offset grows with i and is applied to the unshifted segment, so with
                        // width 38 the studs move by 0, 38 and then 76.
                        double offset = i * opening.TopRightQ.GetWidth();
                        currentSegment = topSegment.Translate(offset * _input.PickerInput.AxisX);
                        Beam continuousBeam = opening.TopRightQ.Insert(currentSegment, opening.Zone);
                        _geometry.InsertFitting(_input, continuousBeam, currentSegment.PositiveEnd); 
                    }
                }

                // A missing short top profile is created here from the default definition.
                if (opening.TopRightShortQ == null)
                {
                    opening.TopRightShortQ = OpeningProfileQ.GetDefaultRightShortTop();
                }

                if (opening.TopRightShortQ.Create)
                {
                    // Pieces of length 10 or less are skipped, for example when the opening
                    // reaches the wall top.
                    if (topSegment.Length() > 10)
                    {
                        Beam beam = opening.TopRightShortQ.Insert(topSegment, opening.Zone);
                        _geometry.InsertFitting(_input, beam, topSegment.PositiveEnd);
                    }
                }
                
                
                // For windows, the lower stud runs from the wall bottom to the opening bottom and
                // is shortened at that end by the sill stack width, with its fitting at the wall
                // bottom.
                if (opening.WindowType == WindowType.Window)
                {
                    Segment3 bottomSegment = new Segment3(topIntersection.NegativeEnd, rightSegment.NegativeEnd);
                    bottomSegment = bottomSegment.ResizeFromBothSides(0.0, opening.GetWidthBottomProfiles());

                    if (bottomSegment.Length() > 10)
                    {
                        Beam beam = opening.BottomRightQ.Insert(bottomSegment, opening.Zone);
                        if (beam != null)
                        {
                            _geometry.InsertFitting(_input, beam, bottomSegment.NegativeEnd);
                        }
                    }
                }
                
                
                
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateRight in OpeningCreator", exception);
            }
        }
        
        /// <summary>
        /// Inserts the header on contour edge 2 and stacks extra top profiles above it. The header
        /// is lengthened at its positive-X start by the continuous right stud widths and at its end
        /// by the continuous left stud widths.
        /// </summary>
        private void CreateTop(Opening opening, List<Vector3> contour)
        {
            try
            {
                List<Segment3> segments = contour.ToLinkedSegmentList();
                Segment3 topSegment = segments[2];
                // For example, ContinuousOutsideProfilesLeft 2 with left studs 38 and 45 wide
                // gives a leftSum of 83.
                double leftSum = opening.LeftProfiles.Take(opening.ContinuousOutsideProfilesLeft).Sum(s => s.GetWidth());
                double rightSum = opening.RightProfiles.Take(opening.ContinuousOutsideProfilesRight)
                    .Sum(s => s.GetWidth());

                topSegment = topSegment.ResizeFromBothSides(-rightSum, -leftSum);

                Beam top = opening.TopQ.Insert(topSegment, opening.Zone);
                if (top != null)
                {
                    List<Vector3> centerLine = top.GetCenterLine(false).Cast<Point>().ToVector3List();
                    // The batten line is the header centre line raised by BattenOffsets[2] and
                    // flipped, so it runs from the contour point 3 side toward point 2.
                    Segment3 topBattenSegment = centerLine.ToSegment().Translate(opening.BattenOffsets[2] * _input.PickerInput.AxisZ);
                    OutsideProfileCreator.AddHorizontalOpeningSegment(topBattenSegment.Flip());
                    
                    // The lengthened header line is stored here; the full-stud methods cut
                    // continuous studs to it.
                    _shortTopSegment = topSegment;

                    double offset = opening.TopQ.GetWidth();
                    for (var i = 0; i < opening.NumberOfExtraTopProfiles; i++)
                    {
                        Segment3 translatedSegment = topSegment.Translate(offset * _input.PickerInput.AxisZ);
                        OpeningProfileQ q = opening.TopProfiles[i];
                        q.Insert(translatedSegment, opening.Zone);

                        offset += q.GetWidth();
                    }
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateTop in OpeningCreator", exception);
            }
        }
        
        /// <summary>
        /// Mirror of CreateRight for the negative-X side. The left edge is flipped to run bottom to
        /// top, and continuous studs step in negative AxisX.
        /// </summary>
        private void CreateLeft(Opening opening, List<Vector3> contour)
        {
            try
            {
                List<Segment3> segments = contour.ToLinkedSegmentList();
                Segment3 leftSegment = segments[3].Flip();
                Segment3 leftSegmentExtended = leftSegment.ResizeFromBothSides(-25000, -2500);
                Segment3 topIntersection = leftSegmentExtended.FindIntersections(_geometry);
                Segment3 topSegment = new Segment3(leftSegment.PositiveEnd, topIntersection.PositiveEnd);

                topSegment = topSegment.ResizeFromBothSides(opening.GetWidthTopProfiles(), 0.0);

                if (opening.ContinuousOutsideProfilesLeft > 0)
                {
                    Segment3 currentSegment = topSegment;

                    for (var i = 0; i < opening.ContinuousOutsideProfilesLeft; i++)
                    {
                        // Same stepping as on the right side, moving in negative AxisX from the
                        // unshifted segment.
                        double offset = i * opening.TopLeftQ.GetWidth();
                        currentSegment = topSegment.Translate(offset * -_input.PickerInput.AxisX);
                        Beam continuousBeam = opening.TopLeftQ.Insert(currentSegment, opening.Zone);
                        _geometry.InsertFitting(_input, continuousBeam, currentSegment.PositiveEnd); 
                    }
                }

                if (opening.TopLeftShortQ == null)
                {
                    opening.TopLeftShortQ = OpeningProfileQ.GetDefaultLeftShortTop();
                }

                if (opening.TopLeftShortQ.Create)
                {
                    if (topSegment.Length() > 10)
                    {
                        Beam beam = opening.TopLeftShortQ.Insert(topSegment, opening.Zone);
                        _geometry.InsertFitting(_input, beam, topSegment.PositiveEnd);
                    }
                }
                
                if (opening.WindowType == WindowType.Window)
                {
                    Segment3 bottomSegment = new Segment3(topIntersection.NegativeEnd, leftSegment.NegativeEnd);
                    bottomSegment = bottomSegment.ResizeFromBothSides(0.0, opening.GetWidthBottomProfiles());

                    if (bottomSegment.Length() > 10)
                    {
                        Beam beam = opening.BottomLeftQ.Insert(bottomSegment, opening.Zone);
                        if (beam != null)
                        {
                            _geometry.InsertFitting(_input, beam, bottomSegment.NegativeEnd);
                        }
                    }
                }
                
                
                
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateLeft in OpeningCreator", exception);
            }
        }

        /// <summary>
        /// Trims the right stud list to its count, places the first stud through
        /// CreateFirstFullRight, then adds the rest outward.
        /// </summary>
        private void CreateRightFullProfiles(Opening opening, List<Vector3> contour)
        {
            try
            {
                List<Segment3> segments = contour.ToLinkedSegmentList();
                Segment3 rightSegment = segments[1];
    
                opening.RightProfiles = opening.RightProfiles.Take(opening.NumberOfFullRightProfiles).ToList();
    
                CreateFirstFullRight(opening, contour);
    
                Segment3 lastSegment = rightSegment;
                // The second stud starts one RightQ width out from the opening edge; later steps
                // use the width of the stud just placed.
                lastSegment = lastSegment.Translate(opening.RightQ.GetWidth() * _input.PickerInput.AxisX);
                // Each further full stud is placed one stud width outward from the last and
                // clipped to the wall polygon; when a header is made, studs with index below the
                // continuous count end at the header line instead of the top.
                for (var i = 1; i < opening.RightProfiles.Count; i++)
                {
                    // Each step clips the moved line to the wall again, so every stud follows the
                    // wall outline at its own X.
                    Segment3 currentSegment = lastSegment.FindIntersections(_geometry);
                    Segment3 currentSegment2 = currentSegment;
                    OpeningProfileQ q = opening.RightProfiles[i];
                    // Continuous studs end at the header line, while the fittings still use both
                    // ends of the clipped wall line.
                    if (opening.TopQ.Create && i < opening.ContinuousOutsideProfilesRight)
                    {
                        Vector3 point = DistanceSegment3.ClosestPointTo(_shortTopSegment, currentSegment.PositiveEnd);
                        currentSegment2 = new Segment3(currentSegment.NegativeEnd, point);
                    }
    
                    Beam beam = q.Insert(currentSegment2, opening.Zone);
                    _geometry.InsertFitting(_input, beam, currentSegment.PositiveEnd);
                    _geometry.InsertFitting(_input, beam, currentSegment.NegativeEnd);
                    lastSegment = currentSegment.Translate(q.GetWidth() * _input.PickerInput.AxisX);
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateRightFullProfiles in OpeningCreator", exception);
            }
        }
            
        /// <summary>
        /// Places the first full right stud on contour edge 1 clipped to the wall. It is cut back
        /// to the header line when a header and continuous right studs exist and the header is
        /// longer than 10.
        /// </summary>
        private void CreateFirstFullRight(Opening opening, List<Vector3> contour)
        {
            try
            {
                List<Segment3> segments = contour.ToLinkedSegmentList();
                Segment3 firstSegment = segments[1].FindIntersections(_input.ViewModel.General.PolygonGeometry);
                Segment3 currentSegment = firstSegment;
                currentSegment = currentSegment.FindIntersections(_geometry);
                if (opening.TopQ.Create)
                {
                    if (opening.ContinuousOutsideProfilesRight  > 0)
                    {
                        if (_shortTopSegment.Length() > 10)
                        {
                            // The cut point is the point on the header line nearest the stud's
                            // upper clipped end.
                            Vector3 point = DistanceSegment3.ClosestPointTo(_shortTopSegment, firstSegment.PositiveEnd);
                            currentSegment = new Segment3(currentSegment.NegativeEnd, point);
                        }
                    }
                }

                if (opening.RightProfiles.Any())
                {
                    OpeningProfileQ q = opening.RightProfiles.First();
                    Beam beam = q.Insert(currentSegment, opening.Zone);
                    _geometry.InsertFitting(_input, beam, currentSegment.PositiveEnd);
                    _geometry.InsertFitting(_input, beam, currentSegment.NegativeEnd);

                    // The TQ_DIM_NAME user property marks this stud as the right opening stud. Its
                    // centre line moved by BattenOffsets[1] along AxisX becomes a vertical batten
                    // line.
                    beam.SetUserProperty("TQ_DIM_NAME", "STA_OPENING_RIGHT");
                    List<Vector3> centerLine = beam.GetCenterLine(false).Cast<Point>().ToVector3List();
                    Segment3 segment = centerLine.ToSegment().Translate(opening.BattenOffsets[1] * _input.PickerInput.AxisX);
                    OutsideProfileCreator.AddVerticalOpeningSegment(segment);
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateFirstFullRight in OpeningCreator", exception);
            }
        }
        
        
        /// <summary>
        /// Mirror of CreateRightFullProfiles for the left side, stepping in negative AxisX. It uses
        /// edge 3 as stored, running from point 3 to point 0, unlike the flipped edge in
        /// CreateLeft.
        /// </summary>
        private void CreateLeftFullProfiles(Opening opening, List<Vector3> contour)
        {
            try
            {
                List<Segment3> segments = contour.ToLinkedSegmentList();
                Segment3 leftSegment = segments[3];
    
                opening.LeftProfiles = opening.LeftProfiles.Take(opening.NumberOfFullLeftProfiles).ToList();
    
                CreateFirstFullLeft(opening, contour);
    
                Segment3 lastSegment = leftSegment;
                lastSegment = lastSegment.Translate(opening.LeftQ.GetWidth() * -_input.PickerInput.AxisX);
                for (var i = 1; i < opening.LeftProfiles.Count; i++)
                {
                    Segment3 currentSegment = lastSegment.FindIntersections(_geometry);
                    Segment3 currentSegment2 = currentSegment;
                    OpeningProfileQ q = opening.LeftProfiles[i];
                    if (opening.TopQ.Create && i < opening.ContinuousOutsideProfilesLeft)
                    {
                        Vector3 point = DistanceSegment3.ClosestPointTo(_shortTopSegment, currentSegment.PositiveEnd);
                        currentSegment2 = new Segment3(currentSegment.NegativeEnd, point);
                    }
    
                    Beam beam = q.Insert(currentSegment2, opening.Zone);
                    _geometry.InsertFitting(_input, beam, currentSegment.PositiveEnd);
                    _geometry.InsertFitting(_input, beam, currentSegment.NegativeEnd);
                    lastSegment = currentSegment.Translate(q.GetWidth() * -_input.PickerInput.AxisX);
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateLeftFullProfiles in OpeningCreator", exception);
            }
        }
            
        /// <summary>
        /// Mirror of CreateFirstFullRight using contour edge 3 clipped once to the wall,
        /// BattenOffsets[3] in negative AxisX and the STA_OPENING_LEFT tag.
        /// </summary>
        private void CreateFirstFullLeft(Opening opening, List<Vector3> contour)
        {
            try
            {
                List<Segment3> segments = contour.ToLinkedSegmentList();
                Segment3 firstSegment = segments[3];
                Segment3 currentSegment = firstSegment;
                currentSegment = currentSegment.FindIntersections(_geometry);
                if (opening.TopQ.Create)
                {
                    if (opening.ContinuousOutsideProfilesLeft > 0)
                    {
                        if (_shortTopSegment.Length() > 10)
                        {
                            Vector3 point = DistanceSegment3.ClosestPointTo(_shortTopSegment, firstSegment.PositiveEnd);
                            currentSegment = new Segment3(currentSegment.NegativeEnd, point);
                        }
                    }
                }

                if (opening.LeftProfiles.Any())
                {
                    OpeningProfileQ q = opening.LeftProfiles.First();
                    Beam beam = q.Insert(currentSegment, opening.Zone);
                    _geometry.InsertFitting(_input, beam, currentSegment.PositiveEnd);
                    _geometry.InsertFitting(_input, beam, currentSegment.NegativeEnd);
                    
                    beam.SetUserProperty("TQ_DIM_NAME", "STA_OPENING_LEFT");
                    List<Vector3> centerLine = beam.GetCenterLine(false).Cast<Point>().ToVector3List();
                    Segment3 segment = centerLine.ToSegment().Translate(opening.BattenOffsets[3] * -_input.PickerInput.AxisX);
                    OutsideProfileCreator.AddVerticalOpeningSegment(segment);
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateFirstFullLeft in OpeningCreator", exception);
            }
        }
    }
}
