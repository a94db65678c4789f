/*
 * Offers one draggable point handle per polyline vertex and writes moves and deletions straight
 * back into the vertex list passed to the constructor. Each handle is tagged with its vertex
 * index. While a handle is dragged, its vertex is overwritten on every step and an X marks the
 * handle. When the drag ends or a vertex is deleted, the same list is handed to OnChangeCompleted.
 * Handles are created in OnInitialize, so a toleration plane must be set before then to apply.
 */
using System;
using System.Collections.Generic;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.Framework.BaseDirectModification.ManipulatorSets.PolyLineManipulators;

public class PolyLinePointManipulator : Manipulator
{
    /// <summary>
    /// Shared with the caller by reference, so every edit here is visible to it even before
    /// OnChangeCompleted fires.
    /// </summary>
    private readonly List<Vector3> _polygonPoints;
    private Plane3? _tolerationPlane;
    public Action<List<Vector3>>? OnChangeCompleted;

    public PolyLinePointManipulator(List<Vector3> polygonPoints)
    {
        _polygonPoints = polygonPoints;
    }

    protected override void OnInitialize()
    {
        for (var i = 0; i < _polygonPoints.Count; i++)
        {
            var point = _polygonPoints[i];
            CreateHandlePoint(point, i);
        }
    }

    public void SetTolerationPlane(Plane3 plane)
    {
        _tolerationPlane = plane;
    }

    private void CreateHandlePoint(Vector3 point, int index)
    {
        try
        {
            var handlePoint = HandleInteractor.CreatePointHandle(point,
                HandleLocationType.Translucent, HandleTargetType.Tangible);
            // Index into _polygonPoints at creation; handles are not renumbered after a deletion.
            handlePoint.Tag = index;

            handlePoint.Visible = true;

            handlePoint.DragConfiguration.DrawDragDistance = false;
            handlePoint.DragConfiguration.DrawTolerationBehavior = false;

            handlePoint.Events.DragEnded += OnDragEnded;
            handlePoint.Events.DeleteRequested += OnDeleteRequested;
            handlePoint.Events.DragOngoing += OnDragOngoing;
            if (_tolerationPlane != null)
            {
                handlePoint.DragConfiguration.Snapping.SetTolerationBehavior(_tolerationPlane.Value);
            }
        }
        catch (Exception exception)
        {
            this.LogError("Error in CreateHandlePoint in PolyLinePointManipulator", exception);
        }
    }
    private void OnDragOngoing(ITranslationHandle sender, HandleDragEventArgs eventargs)
    {
        try
        {
            if (sender is IPointHandle pointHandle)
            {
                // Clearing first leaves only the current X drawn, not one per drag step.
                GraphicsContext.Clear();
                pointHandle.Location = pointHandle.Location;
                var index = (int)pointHandle.Tag;
                GraphicsContext.DrawText("X", pointHandle.Location);
                _polygonPoints[index] = pointHandle.Location;
            }
        }
        catch (Exception exception)
        {
            this.LogError("Error in OnDragOngoing in PolyLinePointManipulator", exception);
        }
    }
    
    private bool OnDeleteRequested(IHandle sender, HandleEventArgs eventargs)
    {
        try
        {
            if (sender is IPointHandle pointHandle)
            {
                // A polygon keeps at least three vertices: with four points, deleting one leaves
                // three, and after that every further delete is refused by returning false.
                if (_polygonPoints.Count <= 3)
                {
                    return false;
                }
                else
                {
                    var index = (int)pointHandle.Tag;
                    _polygonPoints.RemoveAt(index);
                    OnChangeCompleted?.Invoke(_polygonPoints);
                    return true;
                }
            }
        }
        catch (Exception exception)
        {
            this.LogError("Error in OnDeleteRequested in PolyLinePointManipulator", exception);
        }

        // Reached when the sender is not a point handle or the removal threw.
        return false;
    }
    private void OnDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
    {
        try
        {
            if (sender is IPointHandle pointHandle)
            {
                var index = (int)pointHandle.Tag;
                // The final location is written to the vertex again before the callback, so the
                // list matches the handle even if no drag step ran.
                _polygonPoints[index] = pointHandle.Location;
                OnChangeCompleted?.Invoke(_polygonPoints);
            }
        }
        catch (Exception exception)
        {
            this.LogError("Error in OnDragEnded in PolyLinePointManipulator", exception);
        }
    }
}
