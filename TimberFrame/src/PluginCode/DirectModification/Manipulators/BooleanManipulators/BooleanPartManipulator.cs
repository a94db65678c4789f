/*
 * Gives a boolean beam three handles: point handles at its negative and positive ends, and a
 * segment handle along the line joining them. The BeamQ keeps its ends in local coordinates, which
 * are shown in global coordinates through MatrixToGlobal. Each completed edit converts handle
 * positions back through MatrixToLocal, writes them to the part and calls UpdatePlugin. Deleting
 * either point handle removes the beam from the owning IRandomQ's BooleanBeams collection. Each
 * creation method and handler catches and logs its own exceptions, so a failure in one handle does
 * not abort the creation of the others.
 */
using System;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Interfaces;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.BooleanManipulators
{
    public class BooleanPartManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;
        private readonly IRandomQ _randomPart;
        private readonly BeamQ _part;

        public BooleanPartManipulator(ViewModelSetup input, IRandomQ randomPart, BeamQ part) : base(null)
        {
            _input = input;
            _randomPart = randomPart;
            _part = part;
        }

        protected override void OnInitialize()
        {
            try
            {
                // Both ends are transformed once, and the segment handle is built from these same
                // two global points, so all three handles start aligned.
                var a = _input.MatrixToGlobal.Transform(_part.NegativeEnd);
                var b = _input.MatrixToGlobal.Transform(_part.PositiveEnd);
                // The two point handles differ only in location type (RectangleWorkPlane versus
                // CircleCenter) and in which end their drag handler writes.
                CreateNegativeHandlePoint(a);
                CreatePositiveHandlePoint(b);
                CreateSegmentHandle(new Segment3(a, b));
            }
            catch (Exception e)
            {
                this.LogError("Error in OnInitialize in BooleanPartManipulator", e);
            }
        }

        private void CreateNegativeHandlePoint(Vector3 point)
        {
            try
            {
                IPointHandle handle = HandleInteractor.CreatePointHandle(point, HandleLocationType.RectangleWorkPlane,
                    HandleTargetType.Model, HandleCursorType.Move);

                handle.Visible = true;
                handle.DragConfiguration.DrawDragDistance = true;
                handle.DragConfiguration.DrawTolerationBehavior = true;
                handle.Events.DragEnded += OnNegativeHandleDragEnded;
                handle.Events.SelectedChanged += OnPointHandleSelected;
                // Delete is wired to both point handles only; the segment handle subscribes to
                // DragEnded and nothing else.
                handle.Events.DeleteRequested += OnDeleteRequested;
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateNegativeHandlePoint in BooleanPartManipulator", e);
            }
        }

        private void CreatePositiveHandlePoint(Vector3 point)
        {
            try
            {
                IPointHandle handle = HandleInteractor.CreatePointHandle(point, HandleLocationType.CircleCenter,
                    HandleTargetType.Model, HandleCursorType.Move);

                handle.Visible = true;
                handle.DragConfiguration.DrawDragDistance = true;
                handle.DragConfiguration.DrawTolerationBehavior = true;
                handle.Events.DragEnded += OnPositiveHandleDragEnded;
                handle.Events.SelectedChanged += OnPointHandleSelected;
                handle.Events.DeleteRequested += OnDeleteRequested;
            }
            catch (Exception e)
            {
                this.LogError("Error in CreatePositiveHandlePoint in BooleanPartManipulator", e);
            }
        }

        private bool OnDeleteRequested(IHandle sender, HandleEventArgs eventargs)
        {
            try
            {
                // The return value reports whether the request was handled. It is true after
                // removal and update, and false for a non-point sender or when an exception is
                // caught.
                if (sender is IPointHandle handle)
                {
                    // Whatever Remove returns is ignored, so UpdatePlugin still runs and true is
                    // still returned even if the part was not in the collection.
                    _randomPart.BooleanBeams.Remove(_part);
                    _input.UpdatePlugin();
                    return true;
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnDeleteRequested in BooleanPartManipulator", e);
            }

            return false;
        }

        private void OnPointHandleSelected(IHandle sender, HandleSelectionEventArgs eventargs)
        {
            if (sender is IPointHandle handle)
            {
            }
        }

        private void OnNegativeHandleDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
        {
            try
            {
                if (sender is IPointHandle handle)
                {
                    // handle.Location is the dropped position in global coordinates. Only the
                    // negative end is rewritten and the positive end keeps its stored value.
                    _part.NegativeEnd = _input.MatrixToLocal.Transform(handle.Location);
                    _input.UpdatePlugin();
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnNegativeHandleDragEnded in BooleanPartManipulator", e);
            }
        }

        private void OnPositiveHandleDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
        {
            try
            {
                if (sender is IPointHandle handle)
                {
                    // Mirrors the negative handler, writing only PositiveEnd.
                    _part.PositiveEnd = _input.MatrixToLocal.Transform(handle.Location);
                    _input.UpdatePlugin();
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPositiveHandleDragEnded in BooleanPartManipulator", e);
            }
        }

        private void CreateSegmentHandle(Segment3 segment)
        {
            try
            {
                ISegmentHandle handle = HandleInteractor.CreateSegmentHandle(segment, HandleLocationType.PointStart,
                    HandleTargetType.Generic, false, HandleCursorType.Move);

                // Unlike the point handles, the segment handle is not snappable, shows no drag
                // distance and does not keep the selection after use.
                handle.Type.Color = HandleColor.Tertiary;
                handle.Snappable = false;
                handle.DragConfiguration.Snapping.SnapStep = SnapStepType.Full;
                handle.DragConfiguration.DrawDragDistance = false;
                handle.DragConfiguration.DrawTolerationBehavior = true;
                handle.KeepsSelection = false;
                handle.Events.DragEnded += OnDragEnded;
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateSegmentHandle in BooleanPartManipulator", e);
            }
        }

        private void OnDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventArgs)
        {
            try
            {
                // Interrupted drags and moves whose translation length is 0.5 or less are ignored.
                // For example, a length of 0.4 returns here with the part untouched, while 0.6
                // rewrites both ends.
                if (eventArgs.Interrupted || eventArgs.Translation.Length <= 0.5)
                {
                    return;
                }

                if (sender is ISegmentHandle handle)
                {
                    // Both ends are read from the dragged segment and written together before a
                    // single UpdatePlugin call, so the plugin never sees one end moved without the
                    // other.
                    _part.NegativeEnd = _input.MatrixToLocal.Transform(handle.Segment.NegativeEnd);
                    _part.PositiveEnd = _input.MatrixToLocal.Transform(handle.Segment.PositiveEnd);
                    _input.UpdatePlugin();
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnDragEnded in BooleanPartManipulator", e);
            }
        }
    }
}
