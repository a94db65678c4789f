/*
 * Puts draggable handles on one cut operation of a part and writes the edits back into it. On
 * initialization the cut's start and end points are transformed with MatrixToGlobal, and three
 * handles are built from them: a point handle at the negative end, a point handle at the positive
 * end, and a segment handle between them. When a drag ends, the handle location is transformed
 * back with MatrixToLocal, stored on the CutOperation, and UpdatePlugin is called. A delete
 * request on either point handle removes the cut from the part's CutOperations and also calls
 * UpdatePlugin.
 */
using System;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Interfaces;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.RandomManipulators
{
    public class CutOperationManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;
        private readonly IRandomQ _part;
        private readonly CutOperation _cutOperation;

        /// <summary>
        /// Edits are written into this same CutOperation instance, and deletion removes it from the
        /// part's CutOperations by that reference.
        /// </summary>
        public CutOperationManipulator(ViewModelSetup input, IRandomQ part, CutOperation cutOperation) : base(null)
        {
            _input = input;
            _part = part;
            _cutOperation = cutOperation;
        }


        /// <summary>
        /// Both endpoints are transformed before any handle is created. If a step throws, the
        /// handles after it in the sequence are not created.
        /// </summary>
        protected override void OnInitialize()
        {
            try
            {
                Vector3 negativePoint = _input.MatrixToGlobal.Transform(_cutOperation.StartPoint);
                Vector3 positivePoint = _input.MatrixToGlobal.Transform(_cutOperation.EndPoint);
                CreateNegativeHandlePoint(negativePoint);
                CreatePositiveHandlePoint(positivePoint);
                CreateSegmentHandle(new Segment3(negativePoint, positivePoint));
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Builds the start-point handle. Its DragEnded writes StartPoint, while its selection and
        /// delete events share handlers with the end-point handle.
        /// </summary>
        private void CreateNegativeHandlePoint(Vector3 point)
        {
            try
            {
                var negativeHandlePoint = HandleInteractor.CreatePointHandle(point, HandleLocationType.NegativeCoordinate);
                negativeHandlePoint.Visible = true;
                negativeHandlePoint.DragConfiguration.DrawDragDistance = true;
                negativeHandlePoint.DragConfiguration.DrawTolerationBehavior = true;
                negativeHandlePoint.Events.DragEnded += OnNegativeHandleDragEnded;
                negativeHandlePoint.Events.SelectedChanged += OnPointHandleSelected;
                negativeHandlePoint.Events.DeleteRequested += OnDeleteRequested;
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Uses the same setup as the start handle, but placed at
        /// HandleLocationType.PositiveCoordinate, and its drag end writes EndPoint.
        /// </summary>
        private void CreatePositiveHandlePoint(Vector3 point)
        {
            try
            {
                var negativeHandlePoint = HandleInteractor.CreatePointHandle(point, HandleLocationType.PositiveCoordinate);
                negativeHandlePoint.Visible = true;
                negativeHandlePoint.DragConfiguration.DrawDragDistance = true;
                negativeHandlePoint.DragConfiguration.DrawTolerationBehavior = true;
                negativeHandlePoint.Events.DragEnded += OnPositiveHandleDragEnded;
                negativeHandlePoint.Events.SelectedChanged += OnPointHandleSelected;
                negativeHandlePoint.Events.DeleteRequested += OnDeleteRequested;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Returns true only when the sender is a point handle, after removing this cut and
        /// rebuilding the plugin. The segment handle has no DeleteRequested subscription, so
        /// deletion is reached only through an endpoint.
        /// </summary>
        private bool OnDeleteRequested(IHandle sender, HandleEventArgs eventargs)
        {
            if (sender is IPointHandle pointHandle)
            {
                _part.CutOperations.Remove(_cutOperation);
                _input.UpdatePlugin();
                return true;
            }

            return false;
        }
        private void OnPointHandleSelected(IHandle sender, HandleSelectionEventArgs eventargs)
        {
            if (sender is IPointHandle pointHandle)
            {

            }
        }
        /// <summary>
        /// StartPoint was read through MatrixToGlobal in OnInitialize, so MatrixToLocal must undo
        /// that transform for a handle dropped in place to give back the same local point. Unlike
        /// the segment drag, this has no interrupt check and no minimum distance.
        /// </summary>
        private void OnNegativeHandleDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
        {
            if (sender is IPointHandle pointHandle)
            {
                _cutOperation.StartPoint = _input.MatrixToLocal.Transform(pointHandle.Location);
                _input.UpdatePlugin();
            }
        }
        /// <summary>
        /// Same round trip as the start handle, applied to EndPoint.
        /// </summary>
        private void OnPositiveHandleDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
        {
            if (sender is IPointHandle pointHandle)
            {
                _cutOperation.EndPoint = _input.MatrixToLocal.Transform(pointHandle.Location);
                _input.UpdatePlugin();
            }
        }


        /// <summary>
        /// The segment handle cannot be snapped, snaps its drag by screen pixel, and shows
        /// toleration but not drag distance. It only reacts to a finished drag, through
        /// OnDragEnded.
        /// </summary>
        private void CreateSegmentHandle(Segment3 segment)
        {
            try
            {
                var handle = HandleInteractor.CreateSegmentHandle(segment, HandleLocationType.RayExtensionRight, HandleTargetType.Object);
                handle.Type.Color = HandleColor.Highlighted;
                handle.Snappable = false;
                handle.DragConfiguration.Snapping.SnapStep = SnapStepType.ScreenPixel;
                handle.DragConfiguration.DrawDragDistance = false;
                handle.DragConfiguration.DrawTolerationBehavior = true;
                handle.KeepsSelection = false;
                handle.Events.DragEnded += OnDragEnded;
            }
            catch (Exception ex)
            {
                this.LogError("Error in CreateSegmentHandle in CutOperationManipulator", ex);
            }
        }
        private void OnDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventArgs)
        {
            try
            {
                // Skips interrupted drags and tiny moves. A translation of length 0.3 leaves the
                // cut unchanged, while 0.6 passes on and rewrites both ends.
                if (eventArgs.Interrupted || eventArgs.Translation.Length <= 0.5)
                {
                    return;
                }
                if (sender is ISegmentHandle handle)
                {
                    // Both ends are taken from the dragged segment and converted to local
                    // together, so StartPoint and EndPoint change in a single UpdatePlugin call.
                    _cutOperation.StartPoint = _input.MatrixToLocal.Transform(handle.Segment.NegativeEnd);
                    _cutOperation.EndPoint = _input.MatrixToLocal.Transform(handle.Segment.PositiveEnd);
                    _input.UpdatePlugin();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnDragEnded in CutOperationManipulator", ex);
            }
        }
    }
}
