/*
 * Gives each horizontal split line of a plate a draggable segment handle, converting its local
 * ends to global coordinates. Each handle carries its split line in Tag and is confined to the
 * face formed by the plate contour. A completed drag writes the moved ends back to that split line
 * in local coordinates. A delete request removes the split line. Both actions trigger a plugin
 * update. Plates without a contour get no handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.PlateManipulators
{
    /// <summary>
    /// Manipulator handles for plates
    /// </summary>
    public class HorizontalPlateManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;
        private readonly Plate _plate;


        public HorizontalPlateManipulator(ViewModelSetup input, Plate plate)
        {
            _input = input;
            _plate = plate;
        }

        /// <summary>
        /// Initialize a manipulator.
        /// </summary>
        protected override void OnInitialize()
        {
   

            try
            {
                if (_plate.Contour == null) return;
                // Despite the variable name, these are global points; they outline the face that
                // limits dragging.
                var localPoints = _plate.Contour.Select(s => _input.MatrixToGlobal.Transform(s)).ToList();

                foreach (var stanchionSegment in _plate.HorizontalSplitLines)
                {

                    var negative = _input.MatrixToGlobal.Transform(stanchionSegment.NegativeEnd);
                    var positive = _input.MatrixToGlobal.Transform(stanchionSegment.PositiveEnd);
                    var segment = new Segment3(negative, positive);

                    // One handle per horizontal split line; the list itself is changed only by the
                    // event handlers below.
                    CreateSegmentHandle(stanchionSegment, segment, localPoints);
                }
            }
            catch (Exception error)
            {
                this.LogError("Error in OnInitialize in HorizontalPlateManipulator", error);
            }
        }

        /// <summary>
        /// Configures a handle with end-point grips on the reference line, no snapping and a drawn
        /// drag distance. The split line is stored in Tag, which is the only link both event
        /// handlers use to find the model object.
        /// </summary>
        private void CreateSegmentHandle(StanchionSegment stanchionSegment, Segment3 segment, List<Vector3> globalPoints)
        {
            try
            {
                var handle = HandleInteractor.CreateSegmentHandle(
                segment,
                HandleLocationType.EndPoints,
                HandleTargetType.ReferenceLine,
                false,
                HandleCursorType.MoveThreeWayArrow);

                handle.Type.Color = HandleColor.Light;
                handle.Tag = stanchionSegment;
                handle.Snappable = false;
                handle.DragConfiguration.Snapping.SnapStep = SnapStepType.Hide;
                handle.DragConfiguration.DrawDragDistance = true;
                handle.DragConfiguration.DrawTolerationBehavior = true;
                // With KeepsSelection off, the handle does not hold on to the selection when it is
                // used.
                handle.KeepsSelection = false;
                handle.Events.DragEnded += OnDragEnded;
                // The face built from the plate contour keeps the dragged segment within the
                // plate's outline.
                handle.DragConfiguration.Snapping.Limiter =
                    new FaceTolerationLimiter(new Face3(globalPoints));
                handle.Events.DeleteRequested += OnDeleteRequested;
            }
            catch (Exception error)
            {
                this.LogError("Error in CreateSegmentHandle in HorizontalPlateManipulator", error);
            }
        }

        /// <summary>
        /// Removes the tagged split line from the plate and updates the plugin; handles of any
        /// other kind, or without a tagged line, are ignored.
        /// </summary>
        private bool OnDeleteRequested(IHandle sender, HandleEventArgs eventargs)
        {
            try
            {
                if (sender is ISegmentHandle handle)
                {
                    if (handle.Tag is StanchionSegment stanchionSegment)
                    {
                        _plate.HorizontalSplitLines.Remove(stanchionSegment);
                        _input.UpdatePlugin();
                    }
                }
            }
            catch (Exception error)
            {
                this.LogError("Error in OnDeleteRequested in HorizontalPlateManipulator", error);
            }

            // False is returned on every path, whether or not a line was removed.
            return false;
        }

        private void OnDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventArgs)
        {
            try
            {
                // Cancelled drags, and moves of 0.5 units or less, are ignored so a click or tiny
                // jitter does not rebuild the plugin; for example, a translation of 0.4 changes
                // nothing.
                if (eventArgs.Interrupted || eventArgs.Translation.Length <= 0.5) return;

                if (sender is ISegmentHandle segmentHandle)
                {

                    if (segmentHandle.Tag is StanchionSegment stanchionSegment)
                    {
                        // The tagged line is found by its position in the list, and its ends are
                        // replaced with the handle's new ends converted back to local coordinates,
                        // the same space the split lines are stored in.
                        var index = _plate.HorizontalSplitLines.IndexOf(stanchionSegment);

                        _plate.HorizontalSplitLines[index].NegativeEnd = _input.MatrixToLocal.Transform(segmentHandle.Segment.NegativeEnd);
                        _plate.HorizontalSplitLines[index].PositiveEnd = _input.MatrixToLocal.Transform(segmentHandle.Segment.PositiveEnd);

                        _input.UpdatePlugin();
                    }
                }
            }
            catch (Exception error)
            {
                this.LogError("Error in OnDragEnded in HorizontalPlateManipulator", error);
            }
        }
    }
}
