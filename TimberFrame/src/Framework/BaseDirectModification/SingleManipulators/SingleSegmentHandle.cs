/*
 * Shows a yellow draggable handle for one segment and reports finished drags as the segment handle
 * that moved. Other geometry does not snap to this handle, and the drag itself snaps in
 * one-decimal steps.
 */
using System;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.Common.Geometry;

namespace TimberFrame.Framework.BaseDirectModification.SingleManipulators;

public class SingleSegmentHandle(Segment3 segment) : Manipulator(null)
{
    public event Action<ISegmentHandle> OnDragEndedEvent = null!;

    protected override void UpdateView()
    {
        CreateSegmentHandle();
    }

    private void CreateSegmentHandle()
    {
        var handle = HandleInteractor.CreateSegmentHandle(segment);
        handle.Type.Color = HandleColor.YELLOW;
        handle.Snappable = false;
        handle.DragConfiguration.Snapping.SnapStep = SnapStepType.DECIMAL_1;
        handle.DragConfiguration.DrawDragDistance = false;
        handle.DragConfiguration.DrawTolerationBehavior = true;
        handle.KeepsSelection = false;
        handle.Events.DragEnded += OnDragEnded;
    }

    private void OnDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventArgs)
    {
        // Interrupted drags and moves of 0.5 or less are dropped, so tiny accidental drags don't
        // raise the event.
        if (eventArgs.Interrupted || eventArgs.Translation.Length <= 0.5) return;
        // Only senders that are segment handles are passed on to subscribers.
        if (sender is not ISegmentHandle segmentHandle) return;
        {
            OnDragEndedEvent?.Invoke(segmentHandle);
        }
    }
}
