/*
 * Shows one draggable point handle at a fixed position and reports finished drags through
 * OnDragEndedEvent. An optional tag is stored on the handle so a shared handler can tell several
 * handles apart. OnToolsRequested, if set, supplies the contextual controls for the handle.
 * UpdateView creates the handle with drag distance and tolerance drawing turned on.
 */
using System;
using Tekla.BIM.DirectManipulation.Services.Controls;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Common.Geometry;

namespace TimberFrame.Framework.BaseDirectModification.SingleManipulators;

public class SinglePointHandle : Manipulator
{
    public event Action<ITranslationHandle> OnDragEndedEvent = null!;
    private readonly Vector3 _pointForHandle;
    private readonly object? _tag;

    public Func<IControlsGroup>? OnToolsRequested;
    
    public SinglePointHandle(Vector3? inputPoint) : base(null)
    {
        // A null point throws here at construction instead of failing later when the view is
        // built.
        _pointForHandle = inputPoint ?? throw new ArgumentNullException(nameof(inputPoint));
    }
    public SinglePointHandle(Vector3? inputPoint, object? tag) : base(null)
    {
        _pointForHandle = inputPoint ?? throw new ArgumentNullException(nameof(inputPoint));
        _tag = tag;
    }

    protected override void UpdateView()
    {
        CreateHandlePoint();
    }

    private void CreateHandlePoint()
    {
        var handle = HandleInteractor.CreatePointHandle(_pointForHandle);
        handle.Visible = true;
        handle.Tag = _tag;
        handle.DragConfiguration.DrawDragDistance = true;
        handle.DragConfiguration.DrawTolerationBehavior = true;
        handle.Events.DragEnded += PointHandleDragEnded;
        handle.Events.ContextualToolsRequested += ContextualToolsRequested;
    }

    private IControlsGroup? ContextualToolsRequested(IHandle sender, HandleEventArgs eventargs)
    {
        // When OnToolsRequested is not set, this returns null and no controls are supplied.
        return OnToolsRequested?.Invoke();
    }

    private void PointHandleDragEnded(ITranslationHandle sender,
        HandleDragEndedEventArgs eventArgs)
    {
        // Interrupted drags and moves of 0.5 or less are dropped. For example, a drag of 0.4
        // raises nothing, while one of 0.6 raises OnDragEndedEvent.
        if (eventArgs.Interrupted || eventArgs.Translation.Length <= 0.5) return;
        OnDragEndedEvent?.Invoke(sender);
    }
}
