/*
 * Places two point handles at a frame member's dummy end points, converted from local to global
 * through MatrixToGlobal. A completed drag on either handle converts its location back through
 * MatrixToLocal, writes only that end, sets IsManuallyChanged and calls UpdatePlugin. A delete
 * request moves no point and removes nothing; it only clears the flag. Initialization and handle
 * creation catch exceptions without logging them, while the drag and delete handlers have no try
 * block, unlike the boolean manipulators.
 */
using System;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Profiles;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.ProfileManipulators
{
    /// <summary>
    /// Handles for the ends of a frame member; dragging sets the dummy end points and marks the
    /// member as changed by hand, and delete on either end sets IsManuallyChanged to false.
    /// </summary>
    public class ProfilePartManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;
        private readonly FrameBeamQ _part;

        public ProfilePartManipulator(ViewModelSetup input, FrameBeamQ part) : base(null)
        {
            _input = input;
            _part = part;
        }

        protected override void OnInitialize()
        {
            try
            {
                // Handles sit on DummyNegativeEnd and DummyPositiveEnd, the same properties the
                // drag handlers later write, so a reopened manipulator shows the last dragged
                // positions.
                var a = _input.MatrixToGlobal.Transform(_part.DummyNegativeEnd);
                var b = _input.MatrixToGlobal.Transform(_part.DummyPositiveEnd);
                CreateNegativeHandlePoint(_part, a);
                CreatePositiveHandlePoint(_part, b);
            }
            catch (Exception)
            {
            }
        }

        private void CreateNegativeHandlePoint(FrameBeamQ randomBeam, Vector3 point)
        {
            try
            {
                IPointHandle handle = HandleInteractor.CreatePointHandle(point, HandleLocationType.RectangleWorkPlane,
                    HandleTargetType.Model, HandleCursorType.Move);

                // The Tag holds the same FrameBeamQ as _part, because OnInitialize passes _part
                // in; the handlers read _part, not the tag.
                handle.Tag = randomBeam;
                handle.Visible = true;
                handle.DragConfiguration.DrawDragDistance = true;
                handle.DragConfiguration.DrawTolerationBehavior = true;
                handle.Events.DragEnded += OnNegativeHandleDragEnded;
                handle.Events.SelectedChanged += OnPointHandleSelected;
                handle.Events.DeleteRequested += OnDeleteRequested;
            }
            catch (Exception)
            {
            }
        }

        private void CreatePositiveHandlePoint(FrameBeamQ randomBeam, Vector3 point)
        {
            try
            {
                IPointHandle handle = HandleInteractor.CreatePointHandle(point, HandleLocationType.CircleCenter,
                    HandleTargetType.Model, HandleCursorType.Move);
                
                handle.Tag = randomBeam;
                handle.Visible = true;
                handle.DragConfiguration.DrawDragDistance = true;
                handle.DragConfiguration.DrawTolerationBehavior = true;
                handle.Events.DragEnded += OnPositiveHandleDragEnded;
                handle.Events.SelectedChanged += OnPointHandleSelected;
                handle.Events.DeleteRequested += OnDeleteRequested;
            }
            catch (Exception)
            {
            }
        }

        private bool OnDeleteRequested(IHandle sender, HandleEventArgs eventargs)
        {
            if (sender is IPointHandle handle)
            {
                // The dummy end values stay as they were; only the flag changes before the plugin
                // update.
                _part.IsManuallyChanged = false;
                _input.UpdatePlugin();
                return true;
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
            if (sender is IPointHandle handle)
            {
                _part.DummyNegativeEnd = _input.MatrixToLocal.Transform(handle.Location);
                // The flag is set on every completed drag, even one that ends where it began,
                // because this handler has no interruption or distance check, unlike the segment
                // drag in BooleanPartManipulator.
                _part.IsManuallyChanged = true;
                _input.UpdatePlugin();
            }
        }

        private void OnPositiveHandleDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
        {
            if (sender is IPointHandle handle)
            {
                // Only the positive dummy end is written, and the negative end keeps its stored
                // value.
                _part.DummyPositiveEnd = _input.MatrixToLocal.Transform(handle.Location);
                _part.IsManuallyChanged = true;
                _input.UpdatePlugin();
            }
        }

    }
}
