/*
 * Gives a plate's split lines draggable segment handles, skipping lines whose stanchion position
 * is Middle or OpeningMiddle. Each handle stores its split line in Tag and is limited to the face
 * outlined by the plate contour. A finished drag moves the line's ends back in local coordinates;
 * a delete request removes the line. Both paths set ManualSplitLines to true and update the
 * plugin. Plates without a contour get no handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Enums;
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
    public class PlateManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;
        private readonly Plate _plate;


        public PlateManipulator(ViewModelSetup input, Plate plate)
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
                // These points are global despite the name; they form the face that bounds
                // dragging.
                var localPoints = _plate.Contour.Select(s => _input.MatrixToGlobal.Transform(s)).ToList();

                foreach (var stanchionSegment in _plate.SplitLines)
                {
                    // Middle and OpeningMiddle lines get no handle, so they cannot be dragged or
                    // deleted from here.
                    if (stanchionSegment.StanchionPosition is StanchionPosition.Middle or StanchionPosition.OpeningMiddle)
                        continue;

                    var negative = _input.MatrixToGlobal.Transform(stanchionSegment.NegativeEnd);
                    var positive = _input.MatrixToGlobal.Transform(stanchionSegment.PositiveEnd);
                    var segment = new Segment3(negative, positive);

                    // One handle per remaining split line; the split-line list changes only in the
                    // event handlers.
                    CreateSegmentHandle(stanchionSegment, segment, localPoints);
                }
            }
            catch (Exception error)
            {
                this.LogError("Error in OnInitialize in PlateManipulator", error);
            }
        }

        /// <summary>
        /// Creates an end-point segment handle on the reference line, with snapping off and the
        /// drag distance drawn. The split line goes into Tag so the drag and delete handlers can
        /// reach the model object from the handle alone.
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
                // A limiter built from the plate outline keeps the segment inside the plate while
                // it is dragged.
                handle.DragConfiguration.Snapping.Limiter =
                    new FaceTolerationLimiter(new Face3(globalPoints));
                handle.Events.DeleteRequested += OnDeleteRequested;
            }
            catch (Exception error)
            {
                this.LogError("Error in CreateSegmentHandle in PlateManipulator", error);
            }
        }

        /// <summary>
        /// Deletes the tagged split line; senders that are not segment handles, or that carry no
        /// split line, leave the plate unchanged.
        /// </summary>
        private bool OnDeleteRequested(IHandle sender, HandleEventArgs eventargs)
        {
            try
            {
                if (sender is ISegmentHandle handle)
                {
                    if (handle.Tag is StanchionSegment stanchionSegment)
                    {
                        _plate.SplitLines.Remove(stanchionSegment);
                        // This flag marks the split lines as edited by hand after a deletion.
                        _plate.ManualSplitLines = true;
                        _input.UpdatePlugin();
                    }
                }
            }
            catch (Exception error)
            {
                this.LogError("Error in OnDeleteRequested in PlateManipulator", error);
            }

            // The handler returns false whether or not anything was deleted.
            return false;
        }

        private void OnDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventArgs)
        {
            try
            {
                // Interrupted drags and translations of 0.5 units or less are dropped; for
                // example, a 0.3 nudge leaves the line and the plugin untouched.
                if (eventArgs.Interrupted || eventArgs.Translation.Length <= 0.5) return;

                if (sender is ISegmentHandle segmentHandle)
                {

                    if (segmentHandle.Tag is StanchionSegment stanchionSegment)
                    {
                        // The tagged line is located by index, and its ends are overwritten with
                        // the handle's new ends converted to local coordinates, matching how split
                        // lines are stored.
                        var index = _plate.SplitLines.IndexOf(stanchionSegment);

                        _plate.SplitLines[index].NegativeEnd = _input.MatrixToLocal.Transform(segmentHandle.Segment.NegativeEnd);
                        _plate.SplitLines[index].PositiveEnd = _input.MatrixToLocal.Transform(segmentHandle.Segment.PositiveEnd);
                        // A moved line also counts as a manual edit, the same as a deletion.
                        _plate.ManualSplitLines = true;

                        _input.UpdatePlugin();
                    }
                }
            }
            catch (Exception error)
            {
                this.LogError("Error in OnDragEnded in PlateManipulator", error);
            }
        }
    }
}
