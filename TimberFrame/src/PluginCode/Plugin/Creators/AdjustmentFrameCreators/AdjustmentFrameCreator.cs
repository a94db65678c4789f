/*
 * Builds the four members of an adjustment frame around an opening and inserts them into the
 * model. The constructor chooses which AdjustmentFrame settings to use. Create then copies default
 * profile data onto each side beam not changed by hand, shifts the opening contour, splits it into
 * linked segments and hands segments 0 to 3 to the bottom, right, top and left builders. Each
 * builder resizes its segment by neighbouring beam widths, translates it by that side's offset
 * along the picker Y axis and inserts it into the frame's zone. Every step catches and logs its
 * own exceptions.
 */
using System;
using System.Collections.Generic;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Creators.AdjustmentFrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.AdjustmentFrameCreators {
    public class AdjustmentFrameCreator
    {
        private readonly PluginInput _input;
        private readonly Opening _opening;
        /// <summary>
        /// These are the settings used for every side. The object is shared with the opening, so
        /// the profile values written in SetProfiles end up on the opening's data.
        /// </summary>
        private readonly AdjustmentFrame _adjustmentFrame;

        public AdjustmentFrameCreator(PluginInput input, Opening opening) {
            _input = input;
            _opening = opening;

            // A missing window-frame adjustment frame is replaced by a default and stored on the
            // opening's window frame, so later readers of that window frame see it too.
            if (opening.WindowFrame.AdjustmentFrame == null)
            {
                opening.WindowFrame.AdjustmentFrame = AdjustmentFrame.GetDefault();
            }

            _adjustmentFrame = _opening.WindowFrame.AdjustmentFrame;

            // When the opening overrides its window, the opening's own AdjustmentFrame is used
            // instead, even though the window-frame default was created above.
            if (opening.OverwriteWindowAdjustmentFrame) {
                _adjustmentFrame = _opening.AdjustmentFrame;
            }
        }

        public void Create() {
            try {
                SetProfiles();

                // The whole contour moves along the picker Y axis by the general full-frame move
                // value before it is split. The indexing below treats segment 0 as bottom, 1 as
                // right, 2 as top and 3 as left. A contour with fewer than four segments throws,
                // the error is logged here, and the remaining sides are not created.
                List<Vector3> points =
                    _opening.Contour.Translate(_input.ViewModel.General.GetMoveValueFullFrame() * _input.PickerInput.AxisY);
                List<Segment3> segments = points.ToLinkedSegmentList();
                
                // Only windows get a bottom member; for any other type, segment 0 is skipped.
                if (_opening.WindowType == WindowType.Window) {
                    CreateBottom(segments[0]);
                }
                
                CreateRight(segments[1]);
                CreateTop(segments[2]);
                CreateLeft(segments[3]);
            } catch (System.Exception e) {
                this.LogError("Error in Create in AdjustmentFrameCreator", e);
            }
        }

        private void SetProfiles() {
            try {
                UpdateProfile(_adjustmentFrame.BottomQ);
                UpdateProfile(_adjustmentFrame.RightQ);
                UpdateProfile(_adjustmentFrame.TopQ);
                UpdateProfile(_adjustmentFrame.LeftQ);
            } catch (System.Exception e) {
                this.LogError("Error in SetProfiles in AdjustmentFrameCreator", e);
            }
        }

        
        private void UpdateProfile(FrameBeamQ frameBeamQ) {
            try {
                // Beams flagged as changed by hand keep their values. Only width, height, name,
                // finish, class and material are copied from DefaultQ; the profile string, depth,
                // rotation, plane and prefixes stay as they are.
                if (!frameBeamQ.IsManuallyChanged) {
                    frameBeamQ.Width = _adjustmentFrame.DefaultQ.Width;
                    frameBeamQ.Height = _adjustmentFrame.DefaultQ.Height;
                    frameBeamQ.Name = _adjustmentFrame.DefaultQ.Name;
                    frameBeamQ.Finish = _adjustmentFrame.DefaultQ.Finish;
                    frameBeamQ.Class = _adjustmentFrame.DefaultQ.Class;
                    frameBeamQ.Material = _adjustmentFrame.DefaultQ.Material;
                }
            } catch (System.Exception e) {
                this.LogError("Error in UpdateProfile in AdjustmentFrameCreator", e);
            }
        }

        private void CreateBottom(Segment3 segment) {
            try {
                double bottomOffset = _adjustmentFrame.GetOffsetBottom();
                
                Segment3 movedSegment = segment.Translate(bottomOffset * _input.PickerInput.AxisY);
                
                _adjustmentFrame.BottomQ.Insert(movedSegment, _adjustmentFrame.Zone);
            } catch (System.Exception e) {
                this.LogError("Error in CreateBottom in AdjustmentFrameCreator", e);
            }
        }

        private void CreateLeft(Segment3 segment) {
            try {
                // The top width is passed as the first argument and the bottom width as the
                // second. CreateRight passes the same widths in the opposite order, so each bottom
                // width lands on the side where that segment meets the bottom member.
                segment = segment.ResizeFromBothSides(_adjustmentFrame.TopQ.GetWidth(),
                    _adjustmentFrame.BottomQ.GetWidth());

                // For doors with a kept or removed sill, a second resize passes the negated bottom
                // width on the bottom side. This offsets the bottom-width change from the first
                // resize, since doors get no bottom member.
                if (_opening.WindowType == WindowType.Door) {
                    if (_opening.SillType == SillType.Keep) {
                        segment = segment.ResizeFromBothSides(0, -_adjustmentFrame.BottomQ.GetWidth());
                    }

                    if (_opening.SillType == SillType.Remove) {
                        segment = segment.ResizeFromBothSides(0, -_adjustmentFrame.BottomQ.GetWidth());
                    }
                }

                double leftOffset = _adjustmentFrame.GetOffsetLeft();
                
                Segment3 movedSegment = segment.Translate(leftOffset * _input.PickerInput.AxisY);
                
                _adjustmentFrame.LeftQ.Insert(movedSegment, _adjustmentFrame.Zone);
            } catch (System.Exception e) {
                this.LogError("Error in CreateLeft in AdjustmentFrameCreator", e);
            }
        }

        private void CreateTop(Segment3 segment) {
            try {
                double topOffset = _adjustmentFrame.GetOffsetTop();
                
                Segment3 movedSegment = segment.Translate(topOffset * _input.PickerInput.AxisY);
                
                _adjustmentFrame.TopQ.Insert(movedSegment, _adjustmentFrame.Zone);
            } catch (System.Exception e) {
                this.LogError("Error in CreateTop in AdjustmentFrameCreator", e);
            }
        }

        private void CreateRight(Segment3 segment) {
            try {
                segment = segment.ResizeFromBothSides(_adjustmentFrame.BottomQ.GetWidth(),
                    _adjustmentFrame.TopQ.GetWidth());

                // This is the same door handling as in CreateLeft, with the negated bottom width
                // in the first argument to match the reversed order above.
                if (_opening.WindowType == WindowType.Door) {
                    if (_opening.SillType == SillType.Keep) {
                        segment = segment.ResizeFromBothSides(-_adjustmentFrame.BottomQ.GetWidth(), 0);
                    }

                    if (_opening.SillType == SillType.Remove) {
                        segment = segment.ResizeFromBothSides(-_adjustmentFrame.BottomQ.GetWidth(), 0);
                    }
                }

                double rightOffset = _adjustmentFrame.GetOffsetRight();
                
                Segment3 movedSegment = segment.Translate(rightOffset * _input.PickerInput.AxisY);
                
                _adjustmentFrame.RightQ.Insert(movedSegment, _adjustmentFrame.Zone);
            } catch (System.Exception e) {
                this.LogError("Error in CreateRight in AdjustmentFrameCreator", e);
            }
        }
    }
}
