/*
 * Builds the timber frame in the Tekla model from the picked polygon. It inserts perimeter members
 * for the bottom, end, top and start sides and for the skewed sides between them, then the edge
 * members along those sides, then hands the same PluginInput to the opening, stanchion, plate,
 * slot, frame-edge and split creators. Each Insert method reads the shared PolygonGeometry
 * segments and the member settings on Frame, inserts one or more beams, and cuts them with
 * fittings. Which fittings it makes depends on which neighbouring segments are longer than the
 * minimum length and which skews exist. Beams are recorded in PartTracker, their GUIDs go into the
 * view model's connection model, and CreateOperation then applies each member's stored cut
 * operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using Tekla.BIM.Geometry;
using Tekla.Structures.Geometry3d;

using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums;
using TimberFrame.PluginCode.Plugin.Statics;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators;
using TimberFrame.PluginCode.Plugin.Creators.PolygonGeometyCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators;
using TimberFrame.PluginCode.Plugin.Creators.StanchionHorizontalCreators;
using TimberFrame.PluginCode.Plugin.Creators.SlotCreators;
using TimberFrame.PluginCode.Plugin.Creators.FrameEdgeCreators;
using TimberFrame.PluginCode.Plugin.Creators.FrameSplitCreators;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.OutsidePlateCreators;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.InsidePlateCreators;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators;
using Plane = TimberFrame.Framework.BaseObjects.Parts.Plane;

namespace TimberFrame.PluginCode.Plugin.Creators.FrameCreators
{
    /// <summary>
    /// Turns one PluginInput into frame members; the instance is used once through Create, and the
    /// private methods share state only through the fields below, the view model and PartTracker.
    /// </summary>
    public class FrameCreator
    {
        /// <summary>
        /// Kept whole because the later creators in Create are constructed with the same input,
        /// after this class has written GUIDs and flags into its view model.
        /// </summary>
        private readonly PluginInput _input;
        /// <summary>
        /// Member settings for every side; the methods below read profiles and widths from it and
        /// also write MaxLength, the edge Create flags, the edge planes and BottomSecondEdgeQ.
        /// </summary>
        private readonly Frame _frame;
        /// <summary>
        /// Side segments and optional skew segments of the picked outline; every decision about
        /// which member exists and where it is fitted is made from their lengths and HasValue.
        /// </summary>
        private readonly PolygonGeometry _geometry;
        /// <summary>
        /// A side shorter than this gets no member of its own and the neighbouring members are
        /// fitted past it. Checks use both &lt; and &gt;, so a segment of exactly 75 still gets a
        /// member from InsertBottom/InsertTop/InsertStart/InsertEnd, while the skew methods treat
        /// it as short because 75 &gt; 75 is false.
        /// </summary>
        private readonly double _minLength;

        /// <summary>
        /// Caches the frame settings and polygon geometry from the view model once, so every Insert
        /// method works on the same geometry.
        /// </summary>
        public FrameCreator(PluginInput input)
        {
            _input = input;
            _frame = input.ViewModel.General.Frame;
            _geometry = input.ViewModel.General.PolygonGeometry;
            _minLength = 75;
        }

        public void Create()
        {
            // An exception escaping one of the member creators at the end stops the creators after
            // it, since they share this single try block; the private Insert methods catch their
            // own errors.
            try
            {
                // A MaxLength below 1 counts as unset and is replaced by 7700 on the shared Frame,
                // so the split logic here and in the later creators sees a usable piece length.
                if (_frame.MaxLength < 1)
                {
                    _frame.MaxLength = 7700;
                }
                // Perimeter members are inserted bottom-start skew, bottom, bottom-end skew, end,
                // end skew, top, start skew, start. InsertBottom reads PartTracker entries it has
                // just added, and the edge members follow only after the short sides have had
                // their edge Create flags cleared.
                InsertBottomStartSkew();
                InsertBottom();
                InsertBottomEndSkew();
                InsertEnd();
                InsertEndSkew();
                InsertTop();
                InsertStartSkew();
                InsertStart();
                // Edge members are built after all perimeter members, reusing the same segment
                // lengths and skew checks to size and place them.
                FrameEdgeCreators();

                // These creators run in this fixed order after the frame, each receiving the same
                // PluginInput, which now carries the main-part and connection GUIDs and the edge
                // flags set above.
                new OpeningCreator(_input).Create();
                new StanchionCreator(_input).Create();
                new StanchionHorizontalCreator(_input).Create();
                new OutsidePlateCreator(_input).Create();
                new InsidePlateCreator(_input).Create();
                new SlotCreator(_input).Create();
                new FrameEdgeCreator(_input).Create();
                new FrameSplitCreator(_input).Create();
            }
            catch (Exception ex)
            {
                this.LogError("Error in Create in FrameCreator", ex);
            }
        }

        #region Inserts
        #region BottomPart
        #region BottomStartSkew
        private void InsertBottomStartSkew()
        {
            try
            {
                // Nothing to do when the outline has no skewed segment at the bottom start.
                if (!_geometry.StartSkewBottom.HasValue) return;
                var zone = _frame.Zone;
                // When the bottom side is too short for its own beam, this skew takes
                // Zone.MainPart in its place, as InsertBottom would otherwise give that zone to
                // the bottom beam.
                if (_geometry.BottomSegment.Length() < _minLength) zone = Zone.MainPart;
                var firstSkew = _geometry.StartSkewBottom.Value;
                // Insert can return null (checked next); later FittingHelper and CreateOperation
                // calls still receive that value, and CreateOperation returns early on null.
                var tekla = _frame.StartSkewBottomQ.Insert(firstSkew, zone);
                if (tekla != null) _input.ViewModel.General.ConnectionModel.BottomStartGuid = tekla.Identifier.GUID;

                // With a real bottom beam, the skew's lower end is fitted against the bottom
                // segment moved one bottom-member width along AxisZ, so it stops at the beam's
                // offset line, not at the outline.
                if (_geometry.BottomSegment.Length() > _minLength)
                {
                    var bottomSegment = _geometry.BottomSegment.Translate(_frame.BottomQ.GetWidth() * _input.PickerInput.AxisZ);
                    FittingHelper.CreateFitting(tekla, bottomSegment.NegativeEnd, bottomSegment.Direction, _input.PickerInput.AxisY);
                }
                else
                {
                    // Without a bottom beam the skew's lower end meets the start and end sides
                    // directly, so it is fitted at the start segment's PositiveEnd and the end
                    // segment's NegativeEnd where those sides are long enough.
                    if (_geometry.StartSegment.Length() > _minLength)
                    {
                        FittingHelper.CreateFitting(tekla, _geometry.StartSegment.PositiveEnd, _geometry.StartSegment.Direction, _input.PickerInput.AxisY);
                    }

                    if (_geometry.EndSegment.Length() > _minLength)
                    {
                        FittingHelper.CreateFitting(tekla, _geometry.EndSegment.NegativeEnd, _geometry.EndSegment.Direction, _input.PickerInput.AxisY);
                    }
                }

                // The upper end is fitted against the start side, moved one top-member width along
                // -AxisZ, when that side is long enough.
                if (_geometry.StartSegment.Length() > _minLength)
                {
                    var topSegment = _geometry.StartSegment.Translate(_frame.TopQ.GetWidth() * -_input.PickerInput.AxisZ);
                    FittingHelper.CreateFitting(tekla, topSegment.PositiveEnd, topSegment.Direction, _input.PickerInput.AxisY);
                }
                else
                {
                    // Fallback chain for a short start side: start skew, then top segment, then
                    // end skew, taking the first that exists or is long enough.
                    if (_geometry.StartSkew.HasValue)
                    {
                        var topSegment = _geometry.StartSkew.Value;
                        // The cross product of the skew direction with AxisY gives a unit vector
                        // across the skew inside the frame plane; moving the skew by its member
                        // width along it yields the line the fitting follows.
                        var offSet = topSegment.Direction.UnitCross(_input.PickerInput.AxisY);
                        topSegment = topSegment.Translate(offSet * _frame.StartSkewQ.GetWidth());
                        FittingHelper.CreateFitting(tekla, topSegment.PositiveEnd, topSegment.Direction, _input.PickerInput.AxisY);
                    }
                    else if(_geometry.TopSegment.Length() > _minLength)
                    {
                        var topSegment = _geometry.TopSegment.Translate(_frame.TopQ.GetWidth() * -_input.PickerInput.AxisZ);
                        FittingHelper.CreateFitting(tekla, topSegment.PositiveEnd, topSegment.Direction, _input.PickerInput.AxisY);
                    }else if (_geometry.EndSkew.HasValue)
                    {
                        var topSegment = _geometry.EndSkew.Value;
                        var offSet = topSegment.Direction.UnitCross(_input.PickerInput.AxisY);
                        topSegment = topSegment.Translate(_frame.EndSkewQ.GetWidth() * offSet);
                        FittingHelper.CreateFitting(tekla, topSegment.PositiveEnd, topSegment.Direction, _input.PickerInput.AxisY);
                    }
                }

                // Applies the cut operations stored on StartSkewBottomQ to this beam; a null beam
                // is ignored inside CreateOperation.
                CreateOperation(_frame.StartSkewBottomQ, tekla);
            }
            catch (Exception ex)
            {
                this.LogError("Error in InsertBottomStartSkew in FrameCreator", ex);
            }
        }
        #endregion

        #region InsertBottom
        private void InsertBottom()
        {
            try
            {
                // A bottom side under the minimum gets no beam; clearing the bottom edge Create
                // flag records that for code that reads it, while CreateBottomEdge repeats the
                // length check itself.
                if (_geometry.BottomSegment.Length() < _minLength)
                {
                    _frame.BottomEdgeQ.Create = false;
                    return;
                }

                var length = _geometry.BottomSegment.Length();
                // Both stay null until inserted; bottomSplit is set only when the bottom is cut
                // into two pieces, and the fittings below prefer it for the end side.
                Beam bottom = null;
                Beam bottomSplit = null;
                // Example: a 9000 bottom with MaxLength 7700 becomes a 7700 piece starting at the
                // segment's NegativeEnd and a 1300 piece running on to its PositiveEnd.
                if (length > _frame.MaxLength)
                {
                    var startSegment = new Segment3(_geometry.BottomSegment.NegativeEnd,
                        _geometry.BottomSegment.NegativeEnd + _frame.MaxLength *
                        _geometry.BottomSegment.Direction);
                    var endSegment = new Segment3(startSegment.PositiveEnd, _geometry.BottomSegment.PositiveEnd);

                    // Only the first piece gets Zone.MainPart; the remainder uses the frame's zone
                    // and is also registered as the split part in PartTracker.
                    bottom = _frame.BottomQ.Insert(startSegment, Zone.MainPart);
                    var teklaEnd = _frame.BottomSplitPartQ.Insert(endSegment, _frame.Zone);
                    bottomSplit = teklaEnd;
                    PartTracker.SetBottomSplitPart(teklaEnd);
                    PartTracker.AddBottomParts(bottom);
                    PartTracker.AddBottomParts(teklaEnd);
                    // Both pieces receive the cut operations stored on BottomQ, not on
                    // BottomSplitPartQ.
                    CreateOperation(_frame.BottomQ, bottom);
                    CreateOperation(_frame.BottomQ, teklaEnd);

                    // The second bottom layer is split at the same point, each half with its own
                    // member settings, so its joints line up with the first layer.
                    if (_frame.SecondBottomQ.Create)
                    {
                        InsertSecondBottom(startSegment, _frame.SecondBottomQ);
                        InsertSecondBottom(endSegment, _frame.SecondBottomSplitPartQ);
                    }
                }
                else
                {
                    bottom = _frame.BottomQ.Insert(_geometry.BottomSegment, Zone.MainPart);
                    PartTracker.AddBottomParts(bottom);
                    CreateOperation(_frame.BottomQ, bottom);

                    if (_frame.SecondBottomQ.Create)
                    {
                        InsertSecondBottom(_geometry.BottomSegment, _frame.SecondBottomQ);
                    }
                }

                // The first bottom piece, when inserted, is the frame's main part; its GUID also
                // becomes the bottom connection GUID.
                if (bottom != null)
                {
                    _input.ViewModel.General.MainPartGuid = bottom.Identifier.GUID;
                    _input.ViewModel.General.ConnectionModel.BottomGuid = bottom.Identifier.GUID;
                }

                #region InsertCutPlanesOrFittings

                // End side of the bottom: a bottom end skew wins, and the fitting goes on the
                // split piece if there is one, because that piece reaches the segment's
                // PositiveEnd.
                if (_geometry.EndSkewBottom.HasValue) //Skew End Bottom
                {
                    var offCut = _geometry.EndSkewBottom.Value;
                    FittingHelper.CreateFitting(bottomSplit ?? bottom, _geometry.EndSkewBottom.Value.NegativeEnd, offCut.Direction, _input.PickerInput.AxisY);
                }
                else
                {
                    // A long end side leaves the bottom's end untouched here; the end member is
                    // shortened to fit between bottom and top instead.
                    if (_geometry.EndSegment.Length() > _minLength)
                    {
                    }
                    else
                    {
                        if (_geometry.EndSkew.HasValue)
                        {
                            // When FitStartSkewBecauseOfShortEnd is set this fitting is skipped;
                            // InsertStartSkew reads the same flag and adds a cut plane to the
                            // start skew instead.
                            if(_geometry.FitStartSkewBecauseOfShortEnd == false)
                            {
                                // When the bottom was split, the fitting at PositiveEnd goes on
                                // the split piece, not on the main piece.
                                if (bottomSplit != null)
                                {
                                    var offCut = _geometry.EndSkew.Value;
                                    FittingHelper.CreateFitting(bottomSplit, _geometry.BottomSegment.PositiveEnd, offCut.Direction, _input.PickerInput.AxisY);
                                }
                                else
                                {
                                    var offCut = _geometry.EndSkew.Value;
                                    FittingHelper.CreateFitting(bottom, _geometry.BottomSegment.PositiveEnd, offCut.Direction, _input.PickerInput.AxisY);
                                }
                            }
                        }
                    }
                }

                // Start side of the bottom mirrors the end side, using the bottom start skew when
                // it exists and always fitting the first piece, which starts at the segment's
                // NegativeEnd.
                if (_geometry.StartSkewBottom.HasValue) //Skew Start Bottom
                {
                    var offCut = _geometry.StartSkewBottom.Value;
                    FittingHelper.CreateFitting(bottom, _geometry.BottomSegment.NegativeEnd, offCut.Direction, _input.PickerInput.AxisY);
                }
                else
                {
                    if (_geometry.StartSegment.Length() > _minLength)
                    {
                    }
                    else
                    {
                        if (_geometry.StartSkew.HasValue)
                        {
                            // Skipped when FitEndSkewBecauseOfShortStart is set; InsertEndSkew
                            // then puts a cut plane on the end skew at the bottom's PositiveEnd.
                            if(_geometry.FitEndSkewBecauseOfShortStart == false)
                            {
                                var allParts = PartTracker.GetBottomTracks();
                                // With exactly two tracked bottom parts the first one returned by
                                // the tracker is fitted; any other count fits the first bottom
                                // piece.
                                if (allParts.Count == 2)
                                {
                                    var offCut = _geometry.StartSkew.Value;
                                    FittingHelper.CreateFitting(allParts.First(), _geometry.BottomSegment.NegativeEnd, offCut.Direction, _input.PickerInput.AxisY);
                                }
                                else
                                {
                                    var offCut = _geometry.StartSkew.Value;
                                    FittingHelper.CreateFitting(bottom, _geometry.BottomSegment.NegativeEnd, offCut.Direction, _input.PickerInput.AxisY);
                                }
                            }
                        }
                    }
                }

                // Recorded last, after all fittings on the bottom have been made.
                if (bottom != null) PartTracker.SetBottomPart(bottom);

                #endregion
            }
            catch (Exception ex)
            {
                this.LogError("Error in InsertBottom in FrameCreator", ex);
            }
        }


        /// <summary>
        /// Inserts a second bottom layer along the given segment in Zone.Zero, tracked with the
        /// bottom parts and given the cut operations of the member settings passed in.
        /// </summary>
        private void InsertSecondBottom(Segment3 firstSegment, FrameBeamQ beamQ)
        {
            try
            {
                // The layer sits one bottom-member width along AxisZ from the first layer, using
                // BottomQ's width and not the width of beamQ.
                var segment = firstSegment.Translate(_frame.BottomQ.GetWidth() * _input.PickerInput.AxisZ);
                var beam = beamQ.Insert(segment, Zone.Zero);
                PartTracker.AddBottomParts(beam);
                CreateOperation(beamQ, beam);
            }
            catch (Exception ex)
            {
                this.LogError("Error in InsertSecondBottom in FrameCreator", ex);
            }
        }
        #endregion

        #region BottomEndSkew
        private void InsertBottomEndSkew()
        {
            try
            {
                // Mirror of InsertBottomStartSkew for the skew at the bottom end.
                if (!_geometry.EndSkewBottom.HasValue) return;
                var zone = _frame.Zone;
                // Takes Zone.MainPart only when the bottom is short and there is no bottom start
                // skew, since that skew has already taken the main zone in the same situation.
                if (_geometry.BottomSegment.Length() < _minLength && _geometry.StartSkewBottom.HasValue == false) zone = Zone.MainPart;
                var secondSkew = _geometry.EndSkewBottom.Value;
                var tekla = _frame.EndSkewBottomQ.Insert(secondSkew, zone);
                // The GUID of this skew becomes the bottom-end connection GUID when it is
                // inserted.
                if (tekla != null) _input.ViewModel.General.ConnectionModel.BottomEndGuid = tekla.Identifier.GUID;

                // Lower end fitted against the bottom member's offset line at its PositiveEnd, or
                // against the start and end sides when the bottom is too short.
                if (_geometry.BottomSegment.Length() > _minLength)
                {
                    var bottomSegment = _geometry.BottomSegment.Translate(_frame.BottomQ.GetWidth() * _input.PickerInput.AxisZ);
                    FittingHelper.CreateFitting(tekla, bottomSegment.PositiveEnd, bottomSegment.Direction, _input.PickerInput.AxisY);
                }
                else
                {
                    if (_geometry.StartSegment.Length() > _minLength)
                    {
                        FittingHelper.CreateFitting(tekla, _geometry.StartSegment.PositiveEnd, _geometry.StartSegment.Direction, _input.PickerInput.AxisY);
                    }

                    if (_geometry.EndSegment.Length() > _minLength)
                    {
                        FittingHelper.CreateFitting(tekla, _geometry.EndSegment.NegativeEnd, _geometry.EndSegment.Direction, _input.PickerInput.AxisY);
                    }
                }

                // Upper end: the end side when long enough; otherwise the top's offset line (only
                // when a start skew exists), then the start skew moved by its width, then the
                // top's offset line on its own.
                if (_geometry.EndSegment.Length() > _minLength)
                {
                    FittingHelper.CreateFitting(tekla, _geometry.EndSegment.NegativeEnd, _geometry.EndSegment.Direction, _input.PickerInput.AxisY);
                }
                else
                {
                    if (_geometry.TopSegment.Length() > _minLength && _geometry.StartSkew.HasValue)
                    {
                        var offCut = _geometry.TopSegment.Translate(_frame.TopQ.GetWidth() * -_input.PickerInput.AxisZ);
                        FittingHelper.CreateFitting(tekla, offCut.NegativeEnd, offCut.Direction, _input.PickerInput.AxisY);
                    }
                    else if(_geometry.StartSkew.HasValue)
                    {
                        var offCut = _geometry.StartSkew.Value;
                        var offSet = offCut.Direction.UnitCross(_input.PickerInput.AxisY);
                        offCut = offCut.Translate(offSet * _frame.StartSkewQ.GetWidth());
                        FittingHelper.CreateFitting(tekla, offCut.NegativeEnd, offCut.Direction, _input.PickerInput.AxisY);
                    }else if (_geometry.TopSegment.Length() > _minLength)
                    {
                        var offCut = _geometry.TopSegment.Translate(_frame.TopQ.GetWidth() * -_input.PickerInput.AxisZ);
                        FittingHelper.CreateFitting(tekla, offCut.NegativeEnd, offCut.Direction, _input.PickerInput.AxisY);
                    }
                }

                // Applies the cut operations stored on EndSkewBottomQ to this beam.
                CreateOperation(_frame.EndSkewBottomQ, tekla);
            }
            catch (Exception ex)
            {
                this.LogError("Error in InsertBottomEndSkew in FrameCreator", ex);
            }
        }
        #endregion
        #endregion

        #region InsertEnd

        private void InsertEnd()
        {
            try
            {
                // A short end side gets no members and clears the end edge Create flag;
                // CreateEndEdge repeats the same check.
                if (_geometry.EndSegment.Length() < _minLength)
                {
                    _frame.EndEdgeQ.Create = false;
                    return;
                }


                // This copy is only used to find the trimmed fitting points; the members
                // themselves are placed on the untrimmed segment below.
                var endSegment = _geometry.EndSegment;

                Segment3? skewSegment = null;
                // The upper end is trimmed where the end skew, moved by its member width, crosses
                // the end side; the start skew is used only when there is no end skew.
                if (_geometry.EndSkew.HasValue)
                {
                    var endSkew = _geometry.EndSkew.Value;
                    var offSet = endSkew.Direction.UnitCross(_input.PickerInput.AxisY);
                    endSkew = endSkew.Translate(_frame.EndSkewQ.GetWidth() * offSet);
                    // The skew line is lengthened by 10000 before intersecting so it still meets
                    // the end side. With no intersection the segment stays full length and no
                    // fitting is made at that end.
                    var intersect = endSkew.Extend(10000).IntersectionWith(endSegment);
                    if (intersect.HasValue)
                    {
                        endSegment = new Segment3(endSegment.NegativeEnd, intersect.Value);
                        skewSegment = endSkew;
                    }
                }else if (_geometry.StartSkew.HasValue)
                {
                    var startSkew = _geometry.StartSkew.Value;
                    var offSet = startSkew.Direction.UnitCross(_input.PickerInput.AxisY);
                    startSkew = startSkew.Translate(_frame.StartSkewQ.GetWidth() * offSet);
                    var intersect = startSkew.Extend(10000).IntersectionWith(endSegment);
                    if (intersect.HasValue)
                    {
                        endSegment = new Segment3(endSegment.NegativeEnd, intersect.Value);
                        skewSegment = startSkew;
                    }
                }

                // Same trimming for the lower end against a bottom skew; it intersects the segment
                // already trimmed above, so both ends end up on the skew offset lines.
                Segment3? skewBottomSegment = null;
                if (_geometry.EndSkewBottom.HasValue)
                {
                    var endSkewBottom = _geometry.EndSkewBottom.Value;
                    var offSet = endSkewBottom.Direction.UnitCross(_input.PickerInput.AxisY);
                    endSkewBottom = endSkewBottom.Translate(_frame.EndSkewBottomQ.GetWidth() * offSet);
                    var intersect = endSkewBottom.Extend(10000).IntersectionWith(endSegment);
                    if (intersect.HasValue)
                    {
                        endSegment = new Segment3(intersect.Value, endSegment.PositiveEnd);
                        skewBottomSegment = endSkewBottom;
                    }
                }else if (_geometry.StartSkewBottom.HasValue)
                {
                    var startSkewBottom = _geometry.StartSkewBottom.Value;
                    var offSet = startSkewBottom.Direction.UnitCross(_input.PickerInput.AxisY);
                    startSkewBottom = startSkewBottom.Translate(_frame.StartSkewBottomQ.GetWidth() * offSet);
                    var intersect = startSkewBottom.Extend(10000).IntersectionWith(endSegment);
                    if (intersect.HasValue)
                    {
                        endSegment = new Segment3(intersect.Value, endSegment.PositiveEnd);
                        skewBottomSegment = startSkewBottom;
                    }
                }

                // The end member is shortened or lengthened at both ends by the bottom and top
                // widths and then by the second-layer widths, so it fits between the horizontal
                // members and their second layers.
                var newEndSegment = _geometry.EndSegment.ResizeFromBothSides(_frame.BottomQ.GetWidth(), _frame.TopQ.GetWidth());
                newEndSegment = newEndSegment.ResizeFromBothSides(_frame.SecondBottomQ.GetWidth(), _frame.SecondTopQ.GetWidth());
                var tekla = _frame.EndQ.Insert(newEndSegment, _frame.Zone);
                // Tags the member with this user property value so it can be identified as the end
                // stanchion in the model.
                tekla.SetUserProperty("TQ_DIM_NAME", "STA_END");
                // The second end member is the same segment moved one end-member width along
                // -AxisX, resized the same way, so the two sit side by side.
                var offsetSegment = _geometry.EndSegment.Translate(_frame.EndQ.GetWidth() * -_input.PickerInput.AxisX);
                offsetSegment = offsetSegment.ResizeFromBothSides(_frame.BottomQ.GetWidth(), _frame.TopQ.GetWidth()); 
                offsetSegment = offsetSegment.ResizeFromBothSides(_frame.SecondBottomQ.GetWidth(), _frame.SecondTopQ.GetWidth());
                var teklaOut = _frame.SecondEndQ.Insert(offsetSegment, _frame.Zone);

                #region OutsidePlateSegments

                // Only the first end member is registered with OutsideProfileCreator, not the
                // second one.
                OutsideProfileCreator.AddSegment(tekla);

                #endregion

                #region InsertCutPlanesOrFittings

                // Both end members are fitted at the same trimmed points along the skew
                // directions, so their ends match.
                if (skewSegment.HasValue)
                {
                    var offCut = skewSegment.Value;
                    FittingHelper.CreateFitting(tekla, endSegment.PositiveEnd, offCut.Direction, _input.PickerInput.AxisY);
                    FittingHelper.CreateFitting(teklaOut, endSegment.PositiveEnd, offCut.Direction, _input.PickerInput.AxisY);
                }

                if (skewBottomSegment.HasValue)
                {
                    var offCut = skewBottomSegment.Value;
                    FittingHelper.CreateFitting(tekla, endSegment.NegativeEnd, offCut.Direction, _input.PickerInput.AxisY);
                    FittingHelper.CreateFitting(teklaOut, endSegment.NegativeEnd, offCut.Direction, _input.PickerInput.AxisY);
                }

                #endregion

                // Each member gets its own stored cut operations, EndQ for the first and
                // SecondEndQ for the second.
                CreateOperation(_frame.EndQ, tekla);
                CreateOperation(_frame.SecondEndQ, teklaOut);
            }
            catch (Exception ex)
            {
                this.LogError("Error in InsertEnd in FrameCreator", ex);
            }
        }


        #endregion

        #region EndSkew

        private void InsertEndSkew()
        {
            try
            {
                // Only runs when the outline has an end skew; the whole skew becomes one beam with
                // no MaxLength split.
                if (!_geometry.EndSkew.HasValue) return;
                var endSkew = _geometry.EndSkew.Value;
                var tekla = _frame.EndSkewQ.Insert(endSkew, _frame.Zone);
                // The end skew's GUID is stored as TopStartGuid in the connection model.
                if (tekla != null) _input.ViewModel.General.ConnectionModel.TopStartGuid = tekla.Identifier.GUID;

                // Lower end: against the end side when it is long enough, otherwise against the
                // bottom's offset line at its NegativeEnd when the bottom is long enough.
                if (_geometry.EndSegment.Length() > _minLength)
                {
                    FittingHelper.CreateFitting(tekla, _geometry.EndSegment.PositiveEnd, _geometry.EndSegment.Direction, _input.PickerInput.AxisY);
                }
                else
                {
                    if (_geometry.BottomSegment.Length() > _minLength)
                    {
                        var offCut = _geometry.BottomSegment;
                        offCut = offCut.Translate(_frame.BottomQ.GetWidth() * _input.PickerInput.AxisZ);
                        FittingHelper.CreateFitting(tekla, offCut.NegativeEnd,offCut.Direction, _input.PickerInput.AxisY);
                    }
                }

                // Upper end against the top's offset line; a short top falls back to the start
                // side, but only when there is no start skew.
                if (_geometry.TopSegment.Length() > _minLength)
                {
                    var topSegment = _geometry.TopSegment.Translate(_frame.TopQ.GetWidth() * -_input.PickerInput.AxisZ);
                    FittingHelper.CreateFitting(tekla, topSegment.NegativeEnd, topSegment.Direction, _input.PickerInput.AxisY);
                }
                else
                {
                    if (_geometry.StartSegment.Length() > _minLength && !_geometry.StartSkew.HasValue)
                    {
                        FittingHelper.CreateFitting(tekla, _geometry.StartSegment.NegativeEnd, _geometry.StartSegment.Direction, _input.PickerInput.AxisY);
                    }
                    else
                    {
                        // When the start skew must also meet this skew because the top is short,
                        // the upper end is cut along AxisZ at the skew's PositiveEnd; with a long
                        // bottom and a short end side it is instead fitted to the bottom's offset
                        // line.
                        if (_geometry.TopSegment.Length() < _minLength && _geometry.StartSkew.HasValue)
                        {
                            FittingHelper.CreateFitting(tekla, endSkew.PositiveEnd, _input.PickerInput.AxisZ, _input.PickerInput.AxisY);
                        }else if (_geometry.BottomSegment.Length() > _minLength && _geometry.EndSegment.Length() < _minLength)
                        {
                            var bottom = _geometry.BottomSegment;
                            bottom = bottom.Translate(_frame.BottomQ.GetWidth() * _input.PickerInput.AxisZ);
                            FittingHelper.CreateFitting(tekla, bottom.PositiveEnd, bottom.Direction, _input.PickerInput.AxisY);
                        }
                        else if (_geometry.StartSkew.HasValue)
                        {
                            FittingHelper.CreateFitting(tekla, endSkew.PositiveEnd, _input.PickerInput.AxisZ, _input.PickerInput.AxisY);
                        } 
                    }
                }

            

                // With a bottom start skew while both end and top sides are short, this skew also
                // reaches the bottom start skew and is fitted along its direction.
                if(_geometry.StartSkewBottom.HasValue && _geometry.EndSegment.Length() < _minLength && _geometry.TopSegment.Length() < _minLength)
                {
                    FittingHelper.CreateFitting(tekla, _geometry.StartSkewBottom.Value.NegativeEnd, _geometry.StartSkewBottom.Value.Direction, _input.PickerInput.AxisY);
                }

                // Pairs with the skipped start-side bottom fitting in InsertBottom: a cut plane
                // along AxisZ at the bottom's PositiveEnd.
                if (_geometry.FitEndSkewBecauseOfShortStart)
                {
                    FittingHelper.CreateCutPlane(tekla, _geometry.BottomSegment.PositiveEnd, _input.PickerInput.AxisZ, _input.PickerInput.AxisY);
                }

                CreateOperation(_frame.EndSkewQ, tekla);
            }
            catch (Exception ex)
            {
                this.LogError("Error in InsertEndSkew in FrameCreator", ex);
            }
        }
        #endregion

        #region InsertTop
        private void InsertTop()
        {
            try
            {
                // A short top side gets no beam and clears the top edge Create flag.
                if (_geometry.TopSegment.Length() < _minLength)
                {
                    _frame.TopEdgeQ.Create = false;
                    return;
                }

                Beam top;
                Beam topEnd = null;
                var length = _geometry.TopSegment.Length();
                // The split is measured from the top segment's PositiveEnd: the segment is
                // flipped, a MaxLength piece is cut from its new start, and both pieces are
                // flipped back to the original direction.
                if (length > _frame.MaxLength)
                {
                    var reversedToSegment = _geometry.TopSegment.Flip();
                    // Example: a 9000 top with MaxLength 7700 gives a 7700 piece ending at the
                    // original PositiveEnd and a 1300 piece from the original NegativeEnd.
                    var startSegment = new Segment3(reversedToSegment.NegativeEnd, reversedToSegment.NegativeEnd + _frame.MaxLength * reversedToSegment.Direction);
                    var endSegment = new Segment3(startSegment.PositiveEnd, reversedToSegment.PositiveEnd);

                    top = _frame.TopQ.Insert(startSegment.Flip(), _frame.Zone);
                    var teklaEnd = _frame.TopSplitPartQ.Insert(endSegment.Flip(), _frame.Zone);
                    topEnd = teklaEnd;
                    PartTracker.AddTopParts(top);
                    PartTracker.AddTopParts(teklaEnd);
                    // Both pieces get the cut operations stored on TopQ.
                    CreateOperation(_frame.TopQ, top);
                    CreateOperation(_frame.TopQ, teklaEnd);

                    // The second top layer is split at the same point, with separate settings for
                    // its remainder piece.
                    if (_frame.SecondTopQ.Create)
                    {
                        InsertSecondTop(startSegment.Flip(), _frame.SecondTopQ);
                        InsertSecondTop(endSegment.Flip(), _frame.SecondTopSplitPartQ);
                    }
                }
                else
                {
                    top = _frame.TopQ.Insert(_geometry.TopSegment, _frame.Zone);
                    PartTracker.AddTopParts(top);
                    CreateOperation(_frame.TopQ, top);

                    if (_frame.SecondTopQ.Create)
                    {
                        InsertSecondTop(_geometry.TopSegment, _frame.SecondTopQ);
                    }
                }

                // The first top piece's GUID becomes the top connection GUID.
                if (top != null) _input.ViewModel.General.ConnectionModel.TopGuid = top.Identifier.GUID;

                // End-side fittings go on the remainder piece when the top was split, because that
                // piece reaches the original NegativeEnd. A long end side fits to the end skew
                // only; a short one prefers the bottom end skew.
                if (_geometry.EndSegment.Length() > _minLength) //LongEnd
                {
                    if (_geometry.EndSkew.HasValue)
                    {
                        FittingHelper.CreateFitting(topEnd ?? top, _geometry.EndSkew.Value.PositiveEnd, _geometry.EndSkew.Value.Direction, _input.PickerInput.AxisY);
                    }
                }
                else
                {
                    if (_geometry.EndSkewBottom.HasValue)
                    {
                        FittingHelper.CreateFitting(topEnd ?? top, _geometry.EndSkewBottom.Value.PositiveEnd, _geometry.EndSkewBottom.Value.Direction, _input.PickerInput.AxisY);
                    }
                    else
                    {
                        if (_geometry.EndSkew.HasValue)
                        {
                            FittingHelper.CreateFitting(topEnd ?? top, _geometry.EndSkew.Value.PositiveEnd, _geometry.EndSkew.Value.Direction, _input.PickerInput.AxisY);
                        }
                    }
                }

                // Start-side fittings always go on the first piece: the start skew when the start
                // side is long, otherwise the bottom start skew, then the start skew.
                if (_geometry.StartSegment.Length() > _minLength) //LongStart
                {
                    if (_geometry.StartSkew.HasValue)
                    {
                        FittingHelper.CreateFitting(top, _geometry.StartSkew.Value.NegativeEnd, _geometry.StartSkew.Value.Direction, _input.PickerInput.AxisY);
                    }
                }
                else
                {
                    if (_geometry.StartSkewBottom.HasValue)
                    {
                        FittingHelper.CreateFitting(top, _geometry.StartSkewBottom.Value.NegativeEnd, _geometry.StartSkewBottom.Value.Direction, _input.PickerInput.AxisY);
                    }
                    else
                    {
                        if (_geometry.StartSkew.HasValue)
                        {
                            FittingHelper.CreateFitting(top, _geometry.StartSkew.Value.NegativeEnd, _geometry.StartSkew.Value.Direction, _input.PickerInput.AxisY);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in InsertTop in FrameCreator", ex);
            }
        }

        /// <summary>
        /// Second top layer, one top-member width along -AxisZ from the given segment, in Zone.Zero
        /// with the cut operations of the settings passed in.
        /// </summary>
        private void InsertSecondTop(Segment3 firstSegment, FrameBeamQ beamQ)
        {
            try
            {
                var segment = firstSegment.Translate(_frame.TopQ.GetWidth() * -_input.PickerInput.AxisZ);
                var beam = beamQ.Insert(segment, Zone.Zero);
                PartTracker.AddBottomParts(beam);
                CreateOperation(beamQ, beam);
            }
            catch (Exception ex)
            {
                this.LogError("Error in InsertSecondTop in FrameCreator", ex);
            }
        }
        #endregion

        #region InsertStartSkew

        /// <summary>
        /// Places the start slope, split over MaxLength like the bottom. The first piece holds the
        /// connection GUID and the fittings at its upper end. The fittings and cut plane at its
        /// lower end go on the second piece when there is one.
        /// </summary>
        private void InsertStartSkew()
        {
            // Example: a 9000 start skew with MaxLength 7700 splits into 7700 from its NegativeEnd
            // and 1300 to its PositiveEnd; both pieces use StartSkewQ and are tracked as top
            // parts.
            try
            {
                if (!_geometry.StartSkew.HasValue) return;
                Beam tekla1 = null;
                Beam tekla2 = null;
                var startSkew = _geometry.StartSkew.Value;
                var length = startSkew.Length();
                if (length > _frame.MaxLength)
                {
                    var newStartSkew = new Segment3(startSkew.NegativeEnd,
                        startSkew.NegativeEnd + _frame.MaxLength * startSkew.Direction);
                    var newEndSkew = new Segment3(newStartSkew.PositiveEnd, startSkew.PositiveEnd);

                    tekla1 = _frame.StartSkewQ.Insert(newStartSkew, _frame.Zone);
                    tekla2 = _frame.StartSkewQ.Insert(newEndSkew, _frame.Zone);
                    PartTracker.AddTopParts(tekla1);
                    PartTracker.AddTopParts(tekla2);
                }
                else
                {
                    tekla1 = _frame.StartSkewQ.Insert(startSkew, _frame.Zone);
                }

                if (tekla1 != null) _input.ViewModel.General.ConnectionModel.TopEndGuid = tekla1.Identifier.GUID;

                // Upper end of the first piece: the top's offset line, else the bottom end skew,
                // else the end side when it is long and has no skew, else an AxisZ cut at the
                // skew's NegativeEnd.
                if (_geometry.TopSegment.Length() > _minLength)
                {
                    var topSegment = _geometry.TopSegment.Translate(_frame.TopQ.GetWidth() * -_input.PickerInput.AxisZ);
                    FittingHelper.CreateFitting(tekla1, topSegment.NegativeEnd, topSegment.Direction, _input.PickerInput.AxisY);
                }
                else
                {
                    if (_geometry.EndSkewBottom.HasValue)
                    {
                        FittingHelper.CreateFitting(tekla1, _geometry.EndSkewBottom.Value.PositiveEnd, _geometry.EndSkewBottom.Value.Direction, _input.PickerInput.AxisY);
                    }
                    else
                    {
                        if (_geometry.EndSegment.Length() > _minLength && !_geometry.EndSkew.HasValue)
                        {
                            FittingHelper.CreateFitting(tekla1, _geometry.EndSegment.PositiveEnd, _geometry.EndSegment.Direction, _input.PickerInput.AxisY);
                        }
                        else
                        {
                            if (_geometry.EndSkew.HasValue)
                            {
                                FittingHelper.CreateFitting(tekla1, startSkew.NegativeEnd, _input.PickerInput.AxisZ, _input.PickerInput.AxisY);
                            }
                        }
                    }
                }

                // Lower end goes on the second piece when there is one: the start side when it is
                // long, otherwise the bottom start skew or the bottom's offset line.
                if (_geometry.StartSegment.Length() > _minLength)
                {
                    if (tekla2 != null)
                    {
                        FittingHelper.CreateFitting(tekla2, _geometry.StartSegment.NegativeEnd, _geometry.StartSegment.Direction, _input.PickerInput.AxisY);
                    }
                    else
                    {
                        FittingHelper.CreateFitting(tekla1, _geometry.StartSegment.NegativeEnd, _geometry.StartSegment.Direction, _input.PickerInput.AxisY);
                    }
                }
                else
                {
                    if (_geometry.StartSkewBottom.HasValue)
                    {
                        FittingHelper.CreateFitting(tekla2 ?? tekla1, _geometry.StartSkewBottom.Value.NegativeEnd, _geometry.StartSkewBottom.Value.Direction, _input.PickerInput.AxisY);
                    }
                    else
                    {
                        if (_geometry.BottomSegment.Length() > _minLength && !_geometry.StartSkewBottom.HasValue)
                        {
                            var bottomSegment = _geometry.BottomSegment.Translate(_frame.BottomQ.GetWidth() * _input.PickerInput.AxisZ);
                            FittingHelper.CreateFitting(tekla2 ?? tekla1, bottomSegment.NegativeEnd, bottomSegment.Direction, _input.PickerInput.AxisY);
                        }
                    }
                }

                // Pairs with the skipped end-side fitting in InsertBottom: a cut plane along
                // -AxisZ at the bottom's NegativeEnd.
                if (_geometry.FitStartSkewBecauseOfShortEnd)
                {
                    FittingHelper.CreateCutPlane(tekla2 ?? tekla1, _geometry.BottomSegment.NegativeEnd, -_input.PickerInput.AxisZ, _input.PickerInput.AxisY);
                }

                // Stored cut operations are applied to the first piece only.
                CreateOperation(_frame.StartSkewQ, tekla1);
            }
            catch (Exception ex)
            {
                this.LogError("Error in InsertStartSkew in FrameCreator", ex);
            }
        }

        #endregion

        #region InsertStart

        private void InsertStart()
        {
            try
            {
                // Mirror of InsertEnd for the start side; a short side clears the start edge
                // Create flag and gets no members.
                if (_geometry.StartSegment.Length() < _minLength)
                {
                    _frame.StartEdgeQ.Create = false;
                    return;
                }

                var startSegment = _geometry.StartSegment;

                Segment3? skewSegment = null;
                // The start skew trims the segment's NegativeEnd; the end skew is tried only when
                // there is no start skew. The bottom skew below trims its PositiveEnd.
                if (_geometry.StartSkew.HasValue)
                {
                    var startSkew = _geometry.StartSkew.Value;
                    var offSet = startSkew.Direction.UnitCross(_input.PickerInput.AxisY);
                    startSkew = startSkew.Translate(_frame.StartSkewQ.GetWidth() * offSet);
                    // Lengthened by 10000 so the offset skew line meets the start side; with no
                    // intersection that end keeps its full length and gets no fitting.
                    var intersect = startSkew.Extend(10000).IntersectionWith(startSegment);
                    if (intersect.HasValue)
                    {
                        startSegment = new Segment3(intersect.Value, startSegment.PositiveEnd);
                        skewSegment = startSkew;
                    }
                }else if (_geometry.EndSkew.HasValue)
                {
                    var endSkew = _geometry.EndSkew.Value;
                    var offSet = endSkew.Direction.UnitCross(_input.PickerInput.AxisY);
                    endSkew = endSkew.Translate(_frame.EndSkewQ.GetWidth() * offSet);
                    var intersect = endSkew.Extend(10000).IntersectionWith(startSegment);
                    if (intersect.HasValue)
                    {
                        startSegment = new Segment3(intersect.Value, startSegment.PositiveEnd);
                        skewSegment = endSkew;
                    }
                }

                Segment3? skewBottomSegment = null;
                if (_geometry.StartSkewBottom.HasValue)
                {
                    var startSkewBottom = _geometry.StartSkewBottom.Value;
                    var offSet = startSkewBottom.Direction.UnitCross(_input.PickerInput.AxisY);
                    startSkewBottom = startSkewBottom.Translate(_frame.StartSkewBottomQ.GetWidth() * offSet);
                    var intersect = startSkewBottom.Extend(10000).IntersectionWith(startSegment);
                    if (intersect.HasValue)
                    {
                        startSegment = new Segment3(startSegment.NegativeEnd, intersect.Value);
                        skewBottomSegment = startSkewBottom;
                    }
                }else if (_geometry.EndSkewBottom.HasValue)
                {
                    var endSkewBottom = _geometry.EndSkewBottom.Value;
                    var offSet = endSkewBottom.Direction.UnitCross(_input.PickerInput.AxisY);
                    endSkewBottom = endSkewBottom.Translate(_frame.EndSkewBottomQ.GetWidth() * offSet);
                    var intersect = endSkewBottom.Extend(10000).IntersectionWith(startSegment);
                    if (intersect.HasValue)
                    {
                        startSegment = new Segment3(startSegment.NegativeEnd, intersect.Value);
                        skewBottomSegment = endSkewBottom;
                    }
                }

                // The top width is passed first here and the bottom width first in InsertEnd,
                // matching which end of each segment the top and bottom trims moved.
                var newStartSegment = _geometry.StartSegment.ResizeFromBothSides(_frame.TopQ.GetWidth(), _frame.BottomQ.GetWidth());
                newStartSegment = newStartSegment.ResizeFromBothSides(_frame.SecondTopQ.GetWidth(), _frame.SecondBottomQ.GetWidth());
                var tekla = _frame.StartQ.Insert(newStartSegment, _frame.Zone);
                // Tags the member with this user property value so it can be identified as the
                // start stanchion.
                tekla.SetUserProperty("TQ_DIM_NAME", "STA_START");
                // The second start member is moved along +AxisX, opposite to the -AxisX used on
                // the end side, so both doubled side members move the same way relative to their
                // own side.
                var offsetSegment = _geometry.StartSegment.Translate(_frame.StartQ.GetWidth() * _input.PickerInput.AxisX);
                offsetSegment = offsetSegment.ResizeFromBothSides(_frame.TopQ.GetWidth(), _frame.BottomQ.GetWidth());
                offsetSegment = offsetSegment.ResizeFromBothSides(_frame.SecondTopQ.GetWidth(), _frame.SecondBottomQ.GetWidth());
                var teklaOut = _frame.SecondStartQ.Insert(offsetSegment, _frame.Zone);

                #region OutsidePlateSegments

                OutsideProfileCreator.AddSegment(tekla);

                #endregion

                #region InsertCutPlanesOrFittings

                // Both start members are fitted at the same trimmed points, the top-side skew at
                // NegativeEnd and the bottom-side skew at PositiveEnd.
                if (skewSegment.HasValue)
                {
                    var offCut = skewSegment.Value;
                    FittingHelper.CreateFitting(tekla, startSegment.NegativeEnd, offCut.Direction, _input.PickerInput.AxisY);
                    FittingHelper.CreateFitting(teklaOut, startSegment.NegativeEnd, offCut.Direction, _input.PickerInput.AxisY);
                }

                if (skewBottomSegment.HasValue)
                {
                    var offCut = skewBottomSegment.Value;
                    FittingHelper.CreateFitting(tekla, startSegment.PositiveEnd, offCut.Direction, _input.PickerInput.AxisY);
                    FittingHelper.CreateFitting(teklaOut, startSegment.PositiveEnd, offCut.Direction, _input.PickerInput.AxisY);
                }

                #endregion

                CreateOperation(_frame.StartQ, tekla);
                CreateOperation(_frame.SecondStartQ, teklaOut);
            }
            catch (Exception ex)
            {
                this.LogError("Error in InsertStart in FrameCreator", ex);
            }
        }

        #endregion
        #endregion

        #region FrameEdgeCreators

        /// <summary>
        /// Builds the edge members along the four sides; each method skips a side shorter than the
        /// minimum length.
        /// </summary>
        private void FrameEdgeCreators()
        {
            try
            {
                CreateBottomEdge();
                CreateEndEdge();
                CreateTopEdge();
                CreateStartEdge();
            }
            catch (Exception ex)
            {
                this.LogError("Error in FrameEdgeCreators in FrameCreator", ex);
            }
        }

        private void CreateBottomEdge()
        {
            try
            {
                if (_geometry.BottomSegment.Length() < _minLength) return;
                var bottomSegment = _geometry.BottomSegment;
                // The bottom edge is shortened at each end by the width of the start and end edge
                // members, so those edges run past it. No shortening at an end with a bottom skew
                // or where that side's edge sits on the other location.
                var startFlangeOffset = _frame.StartEdgeQ.GetWidth();
                var endFlangeOffset = _frame.EndEdgeQ.GetWidth();
                if (_geometry.StartSkewBottom.HasValue) startFlangeOffset = 0;
                if (_geometry.EndSkewBottom.HasValue) endFlangeOffset = 0;

                // A Back edge lies on the right plane and is moved DefaultProfileHeight along
                // AxisY to the far face; otherwise it stays on the left plane at the picked
                // position.
                if (_frame.BottomEdgeQ.EdgeQLocation == EdgeQLocation.Back)
                {
                    _frame.BottomEdgeQ.Plane = Plane.Right;
                    bottomSegment = bottomSegment.Translate(_frame.DefaultProfileHeight * _input.PickerInput.AxisY);
                }
                else
                {
                    _frame.BottomEdgeQ.Plane = Plane.Left;
                }

                if (_frame.BottomEdgeQ.EdgeQLocation != _frame.StartEdgeQ.EdgeQLocation) startFlangeOffset = 0;
                if (_frame.BottomEdgeQ.EdgeQLocation != _frame.EndEdgeQ.EdgeQLocation) endFlangeOffset = 0;

                // Offsets are negated for ResizeFromBothSides. Example: start and end edge widths
                // 45 and 45, with no skews and matching locations, move both ends by 45.
                bottomSegment = bottomSegment.ResizeFromBothSides(-startFlangeOffset, -endFlangeOffset);
                var length = bottomSegment.Length();
                // Split from the PositiveEnd back by MaxLength and flipped, so the full-length
                // piece sits at the PositiveEnd and the remainder at the NegativeEnd, both in the
                // original direction.
                if (length > _frame.MaxLength)
                {
                    var start = new Segment3(bottomSegment.PositiveEnd, bottomSegment.PositiveEnd - _frame.MaxLength * bottomSegment.Direction);
                    var end = new Segment3(start.PositiveEnd, bottomSegment.NegativeEnd);

                    var tekla = _frame.BottomEdgeQ.Insert(start.Flip(), _frame.Zone);
                    // The second piece is a copy of the first member's settings.
                    _frame.BottomSecondEdgeQ = _frame.BottomEdgeQ.Clone();
                    // The clone carries the first member's settings, so both pieces are cut by the
                    // same stored operations.
                    var tekla2 = _frame.BottomSecondEdgeQ.Insert(end.Flip(), _frame.Zone);
                    CreateOperation(_frame.BottomEdgeQ, tekla);
                    CreateOperation(_frame.BottomSecondEdgeQ, tekla2);
                }
                else
                {
                    var tekla = _frame.BottomEdgeQ.Insert(bottomSegment, _frame.Zone);
                    CreateOperation(_frame.BottomEdgeQ, tekla);
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in CreateBottomEdge in FrameCreator", ex);
            }
        }

        private void CreateEndEdge()
        {
            try
            {
                if (_geometry.EndSegment.Length() < _minLength) return;
                var endSegment = _geometry.EndSegment;
                // End edge placement follows the same Back/Front rule as the bottom edge, without
                // any flange shortening.
                if (_frame.EndEdgeQ.EdgeQLocation == EdgeQLocation.Back)
                {
                    _frame.EndEdgeQ.Plane = Plane.Right;
                    endSegment = _geometry.EndSegment.Translate(_frame.DefaultProfileHeight * _input.PickerInput.AxisY);
                }
                else
                {
                    _frame.EndEdgeQ.Plane = Plane.Left;
                }

                // With a frame edge enabled, a Back end edge is resized by the frame edge height
                // at its second end only.
                if (_input.ViewModel.General.Frame.FrameEdge.Create)
                {
                    if(_frame.EndEdgeQ.EdgeQLocation == EdgeQLocation.Back)
                    {
                        var height = _input.ViewModel.General.Frame.FrameEdge.Height;
                        endSegment = endSegment.ResizeFromBothSides(0, height);
                    }
                }

                var tekla = _frame.EndEdgeQ.Insert(endSegment, _frame.Zone);
                CreateOperation(_frame.EndEdgeQ, tekla);

            }
            catch (Exception ex)
            {
                this.LogError("Error in CreateEndEdge in FrameCreator", ex);
            }
        }

        private void CreateTopEdge()
        {
            try
            {
                if (_geometry.TopSegment.Length() < _minLength) return;
                var topSegment = _geometry.TopSegment;
                // The top edge uses the opposite planes: Left for Back and Right otherwise.
                if (_frame.TopEdgeQ.EdgeQLocation == EdgeQLocation.Back)
                {
                    _frame.TopEdgeQ.Plane = Plane.Left;
                    topSegment = _geometry.TopSegment.Translate(_frame.DefaultProfileHeight * _input.PickerInput.AxisY);
                }
                else
                {
                    _frame.TopEdgeQ.Plane = Plane.Right;
                }

                // Shortened by the end and start edge widths the same way as the bottom edge; the
                // end width is passed first because the top segment runs the other way.
                var endFlangeOffset = _frame.EndEdgeQ.GetWidth();
                var startFlangeOffset = _frame.StartEdgeQ.GetWidth();
                if (_geometry.StartSkew.HasValue) startFlangeOffset = 0;
                if (_geometry.EndSkew.HasValue) endFlangeOffset = 0;
                if (_frame.TopEdgeQ.EdgeQLocation != _frame.StartEdgeQ.EdgeQLocation) startFlangeOffset = 0;
                if (_frame.TopEdgeQ.EdgeQLocation != _frame.EndEdgeQ.EdgeQLocation) endFlangeOffset = 0;

                topSegment = topSegment.ResizeFromBothSides(-endFlangeOffset, -startFlangeOffset);
                var length = topSegment.Length();
                // Split like the bottom edge, but both pieces are inserted from TopEdgeQ itself,
                // so they share its settings and stored cut operations.
                if (length > _frame.MaxLength)
                {
                    var start = new Segment3(topSegment.PositiveEnd, topSegment.PositiveEnd - _frame.MaxLength * topSegment.Direction);
                    var end = new Segment3(start.PositiveEnd, topSegment.NegativeEnd);

                    var tekla = _frame.TopEdgeQ.Insert(start.Flip() , _frame.Zone);
                    var tekla2 = _frame.TopEdgeQ.Insert(end.Flip(), _frame.Zone);
                    CreateOperation(_frame.TopEdgeQ, tekla);
                    CreateOperation(_frame.TopEdgeQ, tekla2);
                }
                else
                {
                    var tekla = _frame.TopEdgeQ.Insert(topSegment, _frame.Zone);
                    CreateOperation(_frame.TopEdgeQ, tekla);
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in CreateTopEdge in FrameCreator", ex);
            }
        }

        private void CreateStartEdge()
        {
            try
            {
                if (_geometry.StartSegment.Length() < _minLength) return;
                var startSegment = _geometry.StartSegment;
                if (_frame.StartEdgeQ.EdgeQLocation == EdgeQLocation.Back)
                {
                    _frame.StartEdgeQ.Plane = Plane.Right;
                    startSegment = _geometry.StartSegment.Translate(_frame.DefaultProfileHeight * _input.PickerInput.AxisY);
                }
                else
                {
                    _frame.StartEdgeQ.Plane = Plane.Left;
                }

                // With a frame edge enabled, a Back start edge is resized by the frame edge height
                // at its first end only, the opposite end to the end edge.
                if (_input.ViewModel.General.Frame.FrameEdge.Create)
                {
                    if(_frame.StartEdgeQ.EdgeQLocation == EdgeQLocation.Back)
                    {
                        var height = _input.ViewModel.General.Frame.FrameEdge.Height;
                        startSegment = startSegment.ResizeFromBothSides(height, 0);
                    }
                }

                var tekla = _frame.StartEdgeQ.Insert(startSegment, _frame.Zone);
                CreateOperation(_frame.StartEdgeQ, tekla);
            }
            catch (Exception ex)
            {
                this.LogError("Error in CreateStartEdge in FrameCreator", ex);
            }
        }
        #endregion

        /// <summary>
        /// Applies the cut operations stored on a member's settings to one inserted part, one Tekla
        /// Fitting or CutPlane for each.
        /// </summary>
        private void CreateOperation(FrameBeamQ frameBeam, Part teklaBeam)
        {
            try
            {
                // A part that failed to insert is skipped. A null list is replaced on the settings
                // object by an empty one, so later calls see an empty list instead of null.
                if (teklaBeam == null) return;
                if (frameBeam.CutOperations == null) frameBeam.CutOperations = new List<CutOperation>();
                foreach (var cuts in frameBeam.CutOperations)
                {
                    var p1 = cuts.StartPoint;
                    var p2 = cuts.EndPoint;
                    // The three stored points define the plane: its origin at StartPoint, X along
                    // StartPoint to EndPoint and Y along EndPoint to ThirdPoint. Example: (0,0,0),
                    // (100,0,0), (100,50,0) give an origin at zero with X along +X and Y along +Y.
                    var segment1 = new Segment3(p1, p2);
                    var segment2 = new Segment3(p2, cuts.ThirdPoint);

                    var systemPlane = new Tekla.Structures.Model.Plane();
                    systemPlane.Origin = VectorConversions.ToPoint(p1);
                    systemPlane.AxisX = VectorConversions.ToVector(segment1.Direction);
                    systemPlane.AxisY = VectorConversions.ToVector(segment2.Direction);

                    // A Fitting takes the plane as given. Any CutType other than Fitting or
                    // TrimLine inserts nothing.
                    if (cuts.CutType == CutType.Fitting)
                    {
                        var fitting = new Fitting { Plane = systemPlane, Father = teklaBeam }; 
                        fitting.Insert();
                    }

                    if (cuts.CutType == CutType.TrimLine)
                    {
                        // For a trim line, SwitchSide reverses the plane's Y axis, which sets the
                        // side of the plane the cut keeps.
                        if(cuts.SwitchSide) systemPlane.AxisY *= -1;
                        var cutPlane = new CutPlane { Plane = systemPlane, Father = teklaBeam };
                        cutPlane.Insert();
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in CreateOperation in FrameCreator", ex);
            }
        }
    }
}
