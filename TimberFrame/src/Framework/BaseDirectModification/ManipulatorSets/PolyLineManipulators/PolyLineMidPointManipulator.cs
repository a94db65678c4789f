/*
 * Offers one draggable point handle per polyline segment, placed at that segment's origin, and
 * turns a finished drag into a new vertex. The point list given to the constructor is kept by
 * reference. A completed drag inserts the handle's location into that same list, at the index
 * after the handle's segment index, and then passes the list to OnChangeCompleted. Handles are
 * built in OnInitialize, so SetTolerationPlane only affects them if it is called before then.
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

public class PolyLineMidPointManipulator : Manipulator
{
    /// <summary>
    /// Shared with the caller and changed in place; handle tags index into it as it stood at
    /// initialization.
    /// </summary>
    private readonly List<Vector3> _polygonPoints;
    private Plane3? _tolerationPlane;

    public Action<List<Vector3>>? OnChangeCompleted;

    public PolyLineMidPointManipulator(List<Vector3> polygonPoints)
    {
        _polygonPoints = polygonPoints;
    }

    protected override void OnInitialize()
    {
        try
        {
            var segments = _polygonPoints.ToLinkedSegmentList();
            for (var i = 0; i < segments.Count; i++)
            {
                var segment = segments[i];
                CreateHandlePoint(segment.Origin, i);
            }

        }
        catch (Exception exception)
        {
            this.LogError("Error in OnInitialize in PolyLineMidPointManipulator", exception);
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
                HandleLocationType.Transparent, HandleTargetType.Tangible
               );
            // The tag is the segment index, which is used later to place the new point.
            handlePoint.Tag = index;

            handlePoint.Visible = true;
            handlePoint.DragConfiguration.DrawDragDistance = true;
            handlePoint.DragConfiguration.DrawTolerationBehavior = true;

            handlePoint.Events.DragEnded += PointHandleDragEnded;
            handlePoint.Events.DragOngoing += OnDragOngoing;

            if (_tolerationPlane != null)
            {
                handlePoint.DragConfiguration.Snapping.SetTolerationBehavior(_tolerationPlane.Value);
            }
        }
        catch (Exception exception)
        {
            this.LogError("Error in CreateHandlePoint in PolyLineMidPointManipulator", exception);
        }
    }

    private void OnDragOngoing(ITranslationHandle sender, HandleDragEventArgs eventargs)
    {
        if (sender is IPointHandle pointHandle)
        {
            var index = (int)pointHandle.Tag + 1;
            var newPolyPoints = new List<Vector3>(_polygonPoints);
            pointHandle.Location = pointHandle.Location;
            newPolyPoints.Insert(index, pointHandle.Location);
            GraphicsContext.Clear();
        }
    }

    private void PointHandleDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
    {
        if (sender is IPointHandle pointHandle)
        {
            // Inserting at tag + 1 puts the point after position tag: with points [A, B, C] and a
            // handle tagged 1 dropped at P, the list becomes [A, B, P, C].
            var index = (int)pointHandle.Tag + 1;
            pointHandle.Location = pointHandle.Location;
            _polygonPoints.Insert(index, pointHandle.Location);
            OnChangeCompleted?.Invoke(_polygonPoints);
        }
    }
}
