/*
 * Lets the user add a polygon vertex by dragging a handle. One handle is created per segment of
 * the stored polygon, placed at that segment's origin. While the handle is dragged, a wireframe
 * preview is drawn with the new vertex inserted after that segment's start. When the drag ends,
 * the vertex is inserted into the shared point list and the list is passed to OnChangeCompleted.
 * Every handle location is first projected onto the plane of the polygon as it was at
 * construction.
 */
using System;
using System.Collections.Generic;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.Framework.BaseDirectModification.ManipulatorSets.PolygonManipulators  
{
  public class PolygonMidPointManipulator(List<Vector3> polygonPoints, bool closePolygon) : Manipulator()
  {
    public Action<List<Vector3>> OnChangeCompleted;
    /// <summary>
    /// Holds the caller's list itself, not a copy, so the insert at drag end is visible through the
    /// caller's own reference as well as through the callback argument.
    /// </summary>
    private readonly List<Vector3> _polygonPoints = polygonPoints;
    private readonly bool _closePolygon = closePolygon;
    /// <summary>
    /// Built once from the starting points, so its plane stays fixed even after vertices are
    /// inserted.
    /// </summary>
    private readonly Face3 _face = new(polygonPoints);

    protected override void OnInitialize()
    {
      try
      {
        // The tag records the segment's position in this list, and that position later decides
        // where the new vertex is inserted.
        var segments = _polygonPoints.ToLinkedSegmentList(_closePolygon);
        var count = 0;
        foreach (var segment in segments)
        {
          CreateHandlePoint(segment.Origin, count);
          count++;
        }
      }
      catch (Exception exception)
      {
        this.LogError("Error in OnInitialize in PolygonMidPointManipulator", exception);
      }
    }

    private void CreateHandlePoint(Vector3 point, int index)
    {
      try
      {
        var pointHandle = HandleInteractor.CreatePointHandle(point, HandleLocationType.WorkPlaneConstrained);
        ((IHandle)pointHandle).Tag = index;
        ((IHandle)pointHandle).Visible = true;

        ((IHandle)pointHandle).DragConfiguration.DrawDragDistance = true;
        ((IHandle)pointHandle).DragConfiguration.DrawTolerationBehavior = true;

        ((ITranslationHandle)pointHandle).Events.DragEnded += PointHandleDragEnded;
        ((ITranslationHandle)pointHandle).Events.DragOngoing += OnDragOngoing;
      }
      catch (Exception exception)
      {
        this.LogError("Error in CreateHandlePoint in PolygonMidPointManipulator", exception);
      }
    }

    private void OnDragOngoing(ITranslationHandle sender, HandleDragEventArgs eventargs)
    {
      try
      {
        if (sender is IPointHandle pointHandle)
        {
          // Tag + 1 places the vertex right after the segment's start: with points [A, B, C] and
          // tag 0, the preview is [A, P, B, C].
          var index = (int)((IHandle)pointHandle).Tag + 1;
          // Works on a copy so the preview never changes the stored polygon; only the drag end
          // commits the point.
          var tempPoints = new List<Vector3>(_polygonPoints);
          ((IHandle)pointHandle).Location = SnapToGrid(((IHandle)pointHandle).Location);
          tempPoints.Insert(index, ((IHandle)pointHandle).Location);
          var tempFace = new Face3(tempPoints);
          // An invalid face is skipped without clearing, so the last valid preview stays on
          // screen.
          if (tempFace.IsValid)
          {
            GraphicsContext.Clear();
            GraphicsContext.DrawMesh(tempFace, FaceType.Wire);
          }
        }
      }
      catch (Exception exception)
      {
        this.LogError("Error in OnDragOngoing in PolygonMidPointManipulator", exception);
      }
    }

    private void PointHandleDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
    {
      try
      {
        if (sender is IPointHandle pointHandle)
        {
          var index = (int)((IHandle)pointHandle).Tag + 1;
          ((IHandle)pointHandle).Location = SnapToGrid(((IHandle)pointHandle).Location);
          // Tags are set once in OnInitialize, so this index is counted against the segment order
          // at that time.
          _polygonPoints.Insert(index, ((IHandle)pointHandle).Location);
          OnChangeCompleted?.Invoke(_polygonPoints);
        }
      }
      catch (Exception exception)
      {
        this.LogError("Error in PointHandleDragEnded in PolygonMidPointManipulator", exception);
      }
    }

    private Vector3 SnapToGrid(Vector3 toleratedPoint)
    {
      try
      {
        // Projects the point onto the construction-time plane, so the plane z = 0 maps (1, 2, 5)
        // to (1, 2, 0). If the projection throws, the unprojected point is returned.
        var returnPoint = DistancePlane3.ClosestPointTo(_face.Plane, toleratedPoint);
        return returnPoint;
      }
      catch (Exception exception)
      {
        this.LogError("Error in SnapToGrid in PolygonMidPointManipulator", exception);
      }
      return toleratedPoint;
    }
  }
}
