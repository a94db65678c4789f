/*
 * Builds the day side plates that line an opening. The opening contour is shifted along the picker
 * Y axis past the frame and its created inside plates, then passed through the offset creator with
 * either the adjustment frame widths or a door play. The result is split into linked segments,
 * read as bottom, right, top and left. Each side pairs its segment with a copy moved back by the
 * day side plate width, and the four corners are shifted by that side's offset and inserted as the
 * plate. The constructor picks which day side and adjustment frame settings apply, and Create then
 * calls the side methods.
 */
using System;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.DaySideCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.DaySideCreators
{
    public class DaySideContourCreator
    {
        private readonly PluginInput _input;
        private readonly Opening _opening;
        private readonly DaySide _daySide;
        /// <summary>
        /// Starts as the window frame's adjustment frame and is replaced by the opening's own when
        /// the opening overrides it.
        /// </summary>
        private readonly AdjustmentFrameCreators.Models.AdjustmentFrame _adjustmentFrame;

        public DaySideContourCreator(PluginInput input, Opening opening)
        {
            _input = input;
            _opening = opening;

            _input = input;
            _opening = opening;

            _adjustmentFrame = _opening.WindowFrame.AdjustmentFrame;

            // A missing day side is filled with the default and stored back on the window frame,
            // so later readers of that frame see it too. This runs before the override check, so
            // it happens even when the opening supplies its own day side.
            if (opening.WindowFrame.DaySide == null)
            {
                opening.WindowFrame.DaySide = DaySide.GetDefault();
            }

            _daySide = _opening.WindowFrame.DaySide;

            if (opening.OverwriteWindowDaySide)
            {
                _daySide = _opening.DaySide;
            }

            if (opening.OverwriteWindowAdjustmentFrame)
            {
                _adjustmentFrame = _opening.AdjustmentFrame;
            }
        }

        public void Create()
        {
            try
            {
                // Shifts the contour along AxisY by the full-frame move value, and the next steps
                // add the summed thickness of the created inside plates. For example, a move of 20
                // with created plates of 12 and 15 gives 20 + 27 = 47 in total.
                var contour = _opening.Contour.Translate(_input.ViewModel.General.GetMoveValueFullFrame() * _input.PickerInput.AxisY);

                // Inside plates with Create off add no thickness.
                var insidePlates = _input.ViewModel.General.Frame.InsidePlates.Where(s => s.PlateQ.Create).ToList();

                double insideThickness = insidePlates.Sum(s => s.PlateQ.GetThickness());

                contour = contour.Translate(insideThickness * _input.PickerInput.AxisY);

                var offsets = new System.Collections.Generic.List<double>();
 
                // With an adjustment frame, the offsets are its four member widths in bottom,
                // right, top, left order, matching the segment order used below. Without one, a
                // door gets a single value from its play list (0 when that list is empty), and any
                // other opening type gets an empty list.
                if (_adjustmentFrame.Create)
                {
                    offsets = new System.Collections.Generic.List<double> {_adjustmentFrame.BottomQ.GetWidth(), _adjustmentFrame.RightQ.GetWidth(), _adjustmentFrame.TopQ.GetWidth(), _adjustmentFrame.LeftQ.GetWidth()};
                }
                else 
                {
                    if (_opening.WindowType == WindowType.Door)
                    {
                        offsets.Add(_opening.WindowFrame.Play.FirstOrDefault());
                    }
                }

                contour = new OffsetCreator(contour, offsets).GetPoints();

                // Indices 0 to 3 are read as bottom, right, top and left, so the contour must
                // start with its bottom edge. A list with fewer than four segments throws partway,
                // sides already inserted stay in place, and the error is logged by the catch
                // below.
                var segments = contour.ToLinkedSegmentList();

                // The inner edges are the same segments moved by the plate width against AxisY, so
                // every plate is PlateWidth deep.
                var insideSegments = contour.Translate(_daySide.PlateWidth * -_input.PickerInput.AxisY).ToLinkedSegmentList();

                // Doors get no bottom plate; only windows do.
                if (_opening.WindowType == WindowType.Window)
                    CreateBottom(segments[0], insideSegments[0]);

                CreateRight(segments[1], insideSegments[1]);
                CreateTop(segments[2], insideSegments[2]);
                CreateLeft(segments[3], insideSegments[3]);
            }
            catch (Exception e)
            {
                // Each side method catches its own errors, so one failing side does not stop the
                // others; this catch covers the contour and segment steps.
                ExtendIHost.LogError(this, "Error in Create in DaySideContourCreator", e);
            }
        }

        private void CreateBottom(Segment3 segment, Segment3 insideSegment)
        {
            try
            {
                // Outer ends in order followed by inner ends in reverse give a closed four-corner
                // outline whose edges do not cross.
                var points = new System.Collections.Generic.List<Vector3>
                {
                    segment.NegativeEnd,
                    segment.PositiveEnd,
                    insideSegment.PositiveEnd,
                    insideSegment.NegativeEnd
                };

                // Each side has its own offset along AxisY, applied to all four corners, so the
                // plate moves without changing shape.
                var offset = _daySide.GetOffsetBottom();

                points = points.Translate(offset * _input.PickerInput.AxisY);

                _daySide.BottomPlateQ.Insert(points.Select(s => new PolyPointQ(s)), _daySide.Zone);
            }
            catch (Exception e)
            {
                ExtendIHost.LogError(this, "Error in CreateBottom in DaySideContourCreator", e);
            }
        }

        private void CreateRight(Segment3 segment, Segment3 insideSegment)
        {
            try
            {
                // Side plates are shortened by the top and bottom member widths so they sit
                // between those plates rather than overlapping them; the right side runs upward.
                var resizedSegment = segment.ResizeFromBothSides(_daySide.BottomQ.GetWidth(), _daySide.TopQ.GetWidth());
                var resizedInsideSegment = insideSegment.ResizeFromBothSides(_daySide.BottomQ.GetWidth(), _daySide.TopQ.GetWidth());

                var points = new System.Collections.Generic.List<Vector3>
                {
                    resizedSegment.NegativeEnd,
                    resizedSegment.PositiveEnd,
                    resizedInsideSegment.PositiveEnd,
                    resizedInsideSegment.NegativeEnd
                };

                var offset = _daySide.GetOffsetRight();

                points = points.Translate(offset * _input.PickerInput.AxisY);

                _daySide.RightPlateQ.Insert(points.Select(s => new PolyPointQ(s)), _daySide.Zone);
            }
            catch (Exception e)
            {
                ExtendIHost.LogError(this, "Error in CreateRight in DaySideContourCreator", e);
            }
        }

        private void CreateTop(Segment3 segment, Segment3 insideSegment)
        {
            try
            {
                var points = new System.Collections.Generic.List<Vector3>
                {
                    segment.NegativeEnd,
                    segment.PositiveEnd,
                    insideSegment.PositiveEnd,
                    insideSegment.NegativeEnd
                };

                var offset = _daySide.GetOffsetTop();

                points = points.Translate(offset * _input.PickerInput.AxisY);

                _daySide.TopPlateQ.Insert(points.Select(s => new PolyPointQ(s)), _daySide.Zone);
            }
            catch (Exception e)
            {
                ExtendIHost.LogError(this, "Error in CreateTop in DaySideContourCreator", e);
            }
        }

        private void CreateLeft(Segment3 segment, Segment3 insideSegment)
        {
            try
            {
                // The resize arguments are the reverse of the right side's because, in the contour
                // loop, the left segment runs from top to bottom, so its first end lies at the top
                // plate.
                var resizedSegment = segment.ResizeFromBothSides(_daySide.TopQ.GetWidth(), _daySide.BottomQ.GetWidth());
                var resizedInsideSegment = insideSegment.ResizeFromBothSides(_daySide.TopQ.GetWidth(), _daySide.BottomQ.GetWidth());

                var points = new System.Collections.Generic.List<Vector3>
                {
                    resizedSegment.NegativeEnd,
                    resizedSegment.PositiveEnd,
                    resizedInsideSegment.PositiveEnd,
                    resizedInsideSegment.NegativeEnd
                };

                var offset = _daySide.GetOffsetLeft();

                points = points.Translate(offset * _input.PickerInput.AxisY);

                _daySide.LeftPlateQ.Insert(points.Select(s => new PolyPointQ(s)), _daySide.Zone);
            }
            catch (Exception e)
            {
                ExtendIHost.LogError(this, "Error in CreateLeft in DaySideContourCreator", e);
            }
        }
    }
}
