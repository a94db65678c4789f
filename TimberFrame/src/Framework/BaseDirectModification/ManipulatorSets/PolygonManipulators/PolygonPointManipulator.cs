/*
 * Lets the user move or delete the vertices of a polygon, with one handle for each point. Drags
 * are projected onto the plane of the polygon as it was at construction. During a drag, the
 * dragged position is written straight into the shared list, and a marker and a wireframe outline
 * are redrawn. The drag end writes the final position and passes the list to OnChangeCompleted. A
 * delete request removes the vertex unless only three or fewer points remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.Framework.BaseDirectModification.ManipulatorSets.PolygonManipulators
{
  public class PolygonPointManipulator(List<Vector3> polygonPoints) : Manipulator()
  {
    public Action<List<Vector3>> OnChangeCompleted;
    /// <summary>
    /// This is the caller's list itself, so the edits made during a drag and on delete change it in
    /// place.
    /// </summary>
    private readonly List<Vector3> _polygonPoints = polygonPoints;
    /// <summary>
    /// Built once from the starting points, so every snap targets the original plane even after the
    /// vertices move.
    /// </summary>
    private readonly Face3 _face = new(polygonPoints);

    protected override void OnInitialize()
    {
      try
      {
        var count = 0;
        foreach (var point in _polygonPoints)
        {
          // Each handle's tag is its list index at this moment. Tags are never renumbered
          // afterwards, so they assume the list keeps this order and length.
          CreateHandlePoint(point, count);
          count++;
        }
      }
      catch (Exception exception)
      {
        this.LogError("Error in OnInitialize in PolygonPointManipulator", exception);
      }
    }

    private void CreateHandlePoint(Vector3 point, int index)
    {
      try
      {
        var pointHandle = HandleInteractor.CreatePointHandle(point, HandleLocationType.Absolute);
        ((IHandle)pointHandle).Tag = index;
        ((IHandle)pointHandle).Visible = true;

        ((IHandle)pointHandle).DragConfiguration.DrawDragDistance = false;
        ((IHandle)pointHandle).DragConfiguration.DrawTolerationBehavior = false;

        ((ITranslationHandle)pointHandle).Events.DragEnded += OnDragEnded; //Released
        ((IHandleStateEvents)((ITranslationHandle)pointHandle).Events).DeleteRequested += OnDeleteRequested;
        ((ITranslationHandle)pointHandle).Events.DragOngoing += OnDragOngoing;
      }
      catch (Exception exception)
      {
        this.LogError("Error in CreateHandlePoint in PolygonPointManipulator", exception);
      }
    }

    private void OnDragOngoing(ITranslationHandle sender, HandleDragEventArgs eventargs)
    {
      try
      {
        if (sender is IPointHandle pointHandle)
        {
          // Clears first so that each drag step redraws the marker and the outline from scratch.
          GraphicsContext.Clear();
          ((IHandle)pointHandle).Location = SnapToGrid(((IHandle)pointHandle).Location);
          var index = (int)((IHandle)pointHandle).Tag;
          GraphicsContext.DrawText("X", SnapToGrid(((IHandle)pointHandle).Location));
          // Writes into the live list during the drag, so the stored polygon already follows the
          // handle before the drag ends. The outline is drawn only if the updated points still
          // form a valid face.
          _polygonPoints[index] = SnapToGrid(((IHandle)pointHandle).Location);
          var tempFace = new Face3(_polygonPoints);
          if (tempFace.IsValid)
          {
            GraphicsContext.DrawMesh(tempFace, FaceType.Wire);
          }
        }
      }
      catch (Exception exception)
      {
        this.LogError("Error in OnDragOngoing in PolygonPointManipulator", exception);
      }
    }

    private bool OnDeleteRequested(IHandle sender, HandleEventArgs eventargs)
    {
      try
      {
        if (sender is IPointHandle pointHandle)
        {
          // Keeps at least three vertices: with three or fewer points, the request is declined by
          // returning false and the list is left unchanged.
          if (_polygonPoints.Count <= 3)
          {
            return false;
          }

          var index = (int)((IHandle)pointHandle).Tag;
          // Removal shifts every later point down one place, while the remaining handles keep
          // their original tags.
          _polygonPoints.RemoveAt(index);
          OnChangeCompleted?.Invoke(_polygonPoints);
          return true;
        }
      }
      catch (Exception exception)
      {
        this.LogError("Error in OnDeleteRequested in PolygonPointManipulator", exception);
      }
      // Reached when the sender is not a point handle or when an exception was logged.
      return false;
    }

    private void OnDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
    {
      try
      {
        if (sender is IPointHandle pointHandle)
        {
          var index = (int)((IHandle)pointHandle).Tag;
          // Commits the snapped final position, which overwrites the value written during the last
          // drag step.
          _polygonPoints[index] = SnapToGrid(((IHandle)pointHandle).Location);
          OnChangeCompleted?.Invoke(_polygonPoints);
        }
      }
      catch (Exception exception)
      {
        this.LogError("Error in OnDragEnded in PolygonPointManipulator", exception);
      }
    }

    private Vector3 SnapToGrid(Vector3 toleratedPoint)
    {
      try
      {
        // Projects the point onto the construction-time plane, so the plane z = 0 maps (1, 2, 5)
        // to (1, 2, 0). If the projection throws, the point is returned as it was given.
        var returnPoint = DistancePlane3.ClosestPointTo(_face.Plane, toleratedPoint);
        return returnPoint;
      }
      catch (Exception exception)
      {
        this.LogError("Error in SnapToGrid in PolygonPointManipulator", exception);
      }
      return toleratedPoint;
    }
  }
}
