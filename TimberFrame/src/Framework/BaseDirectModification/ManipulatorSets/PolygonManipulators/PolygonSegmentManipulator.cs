/*
 * Gives a polygon lying in a plane one draggable handle per edge, so a user can move an edge
 * sideways within that plane, delete it, or type its length into a dimension. During a drag, a
 * copy of the points is previewed as a hatched face. When the drag ends, the two polygon points
 * nearest the edge's original ends are overwritten in the shared list, which is then reported
 * through OnChangeCompleted. Highlighting an edge replaces the single linear dimension
 * manipulator, and a change to its measure rebuilds a four-point rectangle from the first three
 * points. The face and its plane are fixed at construction, while the point list is changed in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.Framework.BaseDirectModification.ManipulatorSets.PolygonManipulators
{
/// <summary>
/// The constructor only stores its arguments; handles are created later, when OnInitialize runs.
/// </summary>
public class PolygonSegmentManipulator(List<Vector3> polygonPoints, bool closePolygon) : Tekla.BIM.DirectManipulation.Services.Manipulators.Manipulator(null)
{
    
    /// <summary>
    /// Receives the shared _polygonPoints list itself after a drag or a delete, but a new
    /// four-point list after a dimension edit.
    /// </summary>
    public Action<List<Vector3>> OnChangeCompleted;
    public Action<double, double> OnDimensionChanged;

    
    /// <summary>
    /// This is the same list object the caller passed in, so the in-place edits made by OnDragEnded
    /// and OnDeleteRequested are visible to the caller.
    /// </summary>
    private readonly List<Vector3> _polygonPoints = polygonPoints;
    private readonly bool _closePolygon = closePolygon;
    /// <summary>
    /// Built once from the initial points; later edits to _polygonPoints do not update this face,
    /// its plane or its normal.
    /// </summary>
    private readonly Face3 _face = new Face3(polygonPoints);
    /// <summary>
    /// Holds the one dimension manipulator made on the most recent highlight change, so it can be
    /// disposed before the next one is created.
    /// </summary>
    private LinearDimensionManipulator _linearDimensionManipulator;
    protected override void OnInitialize()
    {
        try
        {
             // Each returned segment gets its own handle, and that segment is stored as the
             // handle's Tag.
             List<Segment3> linkedSegments = _polygonPoints.ToLinkedSegmentList(_closePolygon, true);
             foreach (Segment3 segment in linkedSegments)
             {
                  CreateSegmentHandle(segment);
             }
        }
        catch (Exception e)
        {
            this.LogError("Error in OnInitialize in PolygonSegmentManipulator", e);
        }
       
    }

    private void CreateSegmentHandle(Segment3 segment)
    {
        try
        {
             ISegmentHandle segmentHandleLinear = HandleInteractor.CreateSegmentHandle(segment, HandleLocationType.Face, HandleTargetType.Default, false, HandleCursorType.Default);
             // The cross product of the edge direction and the face normal lies in the plane and
             // is perpendicular to the edge, so the drag is limited to sideways moves within the
             // polygon's plane.
             UnitVector3 directionVector = segment.Direction.UnitCross(_face.Normal);
             // The length of 500 only defines the segment; its line, not its extent, is used as
             // the toleration behavior.
             Segment3 testDirectionSegment = new Segment3(segment.Origin, directionVector, 500);
             // The Tag keeps the segment as it was created; the handlers use its ends to find
             // which polygon points to replace.
             segmentHandleLinear.Tag = segment;
             segmentHandleLinear.Type.Color = HandleColor.HandleColor6;
             segmentHandleLinear.Snappable = false;
             segmentHandleLinear.DragConfiguration.Snapping.SnapStep = SnapStepType.Step10;
             segmentHandleLinear.DragConfiguration.DrawDragDistance = true;
             segmentHandleLinear.DragConfiguration.DrawTolerationBehavior = true;
             segmentHandleLinear.DragConfiguration.Snapping.SetTolerationBehavior(testDirectionSegment.AsLine3());
             segmentHandleLinear.KeepsSelection = false;
             segmentHandleLinear.Events.DragEnded += OnDragEnded;
             segmentHandleLinear.Events.SelectedChanged += OnSegmentSelected;
             segmentHandleLinear.Events.DeleteRequested += OnDeleteRequested;
             segmentHandleLinear.Events.DragOngoing += OnDragOngoing;
             segmentHandleLinear.Events.HighlightChanged += OnHighlighChanged;


        }
        catch (Exception e)
        {
            this.LogError("Error in CreateSegmentHandle in PolygonSegmentManipulator", e);
        }
       
    }



    private void OnDragOngoing(ITranslationHandle sender, HandleDragEventArgs eventargs)
    {
        try
        {
             if (sender is ISegmentHandle segmentHandleLinear)
             {
                  GraphicsContext.Clear();

                  // Both dragged ends are projected onto the face plane before they are used.
                  Vector3 toleratedP1 = SnapToGrid(segmentHandleLinear.Segment.NegativeEnd);
                  Vector3 toleratedP2 = SnapToGrid(segmentHandleLinear.Segment.PositiveEnd);

                  // The preview works on a copy so that _polygonPoints stays unchanged until the
                  // drag ends.
                  List<Vector3> updatedPolygonPoints = new List<Vector3>(_polygonPoints);
                  Segment3 inputSegment = (Segment3)segmentHandleLinear.Tag;
                  List<double> distances = _polygonPoints.Select(s => s.DistanceTo(inputSegment.NegativeEnd)).ToList();
                  double minDistance = distances.Min();
                  // The nearest polygon point to the original negative end is chosen; on equal
                  // distances, IndexOf returns the first one.
                  int index = distances.IndexOf(minDistance);
                  updatedPolygonPoints[index] = toleratedP1;

                  List<double> distances2 = _polygonPoints.Select(s => s.DistanceTo(inputSegment.PositiveEnd)).ToList();
                  double minDistance2 = distances2.Min();
                  int index2 = distances2.IndexOf(minDistance2);
                  updatedPolygonPoints[index2] = toleratedP2;

                  Face3 face = new Face3(updatedPolygonPoints);
                  if (face.IsValid)
                  {
                       // An invalid face, for example from collapsed points, is not drawn, and the
                       // preview stays cleared.
                       GraphicsContext.DrawMesh(face, FaceType.Hatching);
                  }
             }

        }
        catch (Exception e)
        {
            this.LogError("Error in OnDragOngoing in PolygonSegmentManipulator", e);
        }
       
    }

    private bool OnDeleteRequested(IHandle sender, HandleEventArgs eventargs)
    {
        try
        {
             if (sender is ISegmentHandle segmentHandleLinear)
             {
                  // With four points or fewer, nothing is removed and false is returned. With five
                  // points, the two removals below leave three points.
                  if (_polygonPoints.Count <= 4)
                  {
                       return false;
                  }

                  Segment3 inputSegment = (Segment3)segmentHandleLinear.Tag;
                  List<double> distances = _polygonPoints.Select(s => s.DistanceTo(inputSegment.NegativeEnd)).ToList();
                  double minDistance = distances.Min();
                  int index = distances.IndexOf(minDistance);
                  // Removes the point nearest the segment's original negative end. The second
                  // search then runs on the shortened list, so its index refers to the remaining
                  // points.
                  _polygonPoints.RemoveAt(index);

                  List<double> distances2 = _polygonPoints.Select(s => s.DistanceTo(inputSegment.PositiveEnd)).ToList();
                  double minDistance2 = distances2.Min();
                  int index2 = distances2.IndexOf(minDistance2);
                  _polygonPoints.RemoveAt(index2);

                  OnChangeCompleted?.Invoke(_polygonPoints);

                  return true;
             }

        }
        catch (Exception e)
        {
            this.LogError("Error in OnDeleteRequested in PolygonSegmentManipulator", e);
        }
        return false;
    }

    private void OnSegmentSelected(IHandle sender, HandleSelectionEventArgs eventargs)
    {
        if (sender is ISegmentHandle segmentHandleLinear)
        {
             // Selection changes cause no action.
             if (segmentHandleLinear.Selected)
             {
             }
        }
    }

    /// <summary>
    /// OnDragEnded is called when the user has dragged a segment.
    /// </summary>
    private void OnDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
    {
        try
        {
             if (sender is ISegmentHandle segmentHandleLinear)
             {
                  // The original segment is needed here because the handle's current Segment
                  // already holds the dragged position.
                  Segment3 inputSegment = (Segment3)segmentHandleLinear.Tag;

                  Vector3 toleratedP1 = SnapToGrid(segmentHandleLinear.Segment.NegativeEnd);
                  Vector3 toleratedP2 = SnapToGrid(segmentHandleLinear.Segment.PositiveEnd);

                  // The search for the negative end runs before any point is changed.
                  List<double> distances = _polygonPoints.Select(s => s.DistanceTo(inputSegment.NegativeEnd)).ToList();
                  double minDistance = distances.Min();
                  int index = distances.IndexOf(minDistance);
                  _polygonPoints[index] = toleratedP1;

                  // This search runs after _polygonPoints[index] has been overwritten, so it
                  // measures against the list that already holds the new negative end.
                  List<double> distances2 = _polygonPoints.Select(s => s.DistanceTo(inputSegment.PositiveEnd)).ToList();
                  double minDistance2 = distances2.Min();
                  int index2 = distances2.IndexOf(minDistance2);
                  _polygonPoints[index2] = toleratedP2;

                  OnChangeCompleted?.Invoke(_polygonPoints);

             }

        }
        catch (Exception e)
        {
            this.LogError("Error in OnDragEnded in PolygonSegmentManipulator", e);
        }
      
    }

    private Vector3 SnapToGrid(Vector3 toleratedPoint)
    {
         // Despite the method name, this only projects the point onto the face plane; no grid step
         // is applied.
         Vector3 toleratedPointOnPlaneAndGrid = _face.Plane.ClosestPointTo(toleratedPoint);
         return toleratedPointOnPlaneAndGrid;
    }

    private void OnHighlighChanged(IHandle sender, HandleStateEventArgs<bool> eventargs)
    {
        try
        {
             if (sender is ISegmentHandle segmentHandleLinear)
             {
                  UnitVector3 direction = segmentHandleLinear.Segment.Direction;
                  // UnitZ is the fallback when fewer than three points leave no face to take a
                  // normal from.
                  UnitVector3 directionNormal = UnitVector3.UnitZ;
                  if (_polygonPoints.Count >= 3)
                  {
                       Face3 face = new Face3(_polygonPoints);
                       UnitVector3 normal = face.Normal;
                       directionNormal = direction.UnitCross(normal);
                  }
                  // If the chosen offset direction runs along the edge, the dimension would have
                  // no sideways offset, so UnitY is used instead.
                  if (directionNormal.ParallelTo(direction))
                  {
                       directionNormal = UnitVector3.UnitY;
                  }
                  // Create a Manipulator; the one made on the previous highlight change goes
                  _linearDimensionManipulator?.Dispose();
                  LinearDimensionManipulator linearDimensionManipulator = ManipulatorFactory.CreateLinearDimensionManipulator(ManipulatorManager, null, segmentHandleLinear.StartPoint, segmentHandleLinear.EndPoint, directionNormal);
                  _linearDimensionManipulator = linearDimensionManipulator;
                  linearDimensionManipulator.Tag = segmentHandleLinear.Segment;
                  
                  linearDimensionManipulator.MeasureChanged += OnMeasureChanged;
                  linearDimensionManipulator.Configuration.SnapStep = SnapStepType.None;
                  linearDimensionManipulator.StartPoint.Enabled = true;
                  linearDimensionManipulator.EndPoint.Enabled = true;
                  // The dimension's offset is given a minimum of 10, a threshold of 5 and a
                  // maximum of 100.
                  linearDimensionManipulator.MinOffset = 10;
                  linearDimensionManipulator.MaxOffsetThreshold = 5;
                  linearDimensionManipulator.MaxOffset = 100;
                  linearDimensionManipulator.InputDirection = DimensionInputDirection.AccordingToPreviewDirection;

                  // The lock rules below compare the edge only with the edges formed by the first
                  // four points in order. For an edge along 0→1 or 1→2, the start point is fixed
                  // and the end point moves. For an edge along 2→3 or 3→0, the end point is fixed
                  // and the start point moves. An edge matching none of them keeps both ends
                  // enabled.
                  if (_polygonPoints.Count > 3)
                  {
                       Segment3 s1 = new Segment3(_polygonPoints[0], _polygonPoints[1]);
                       Segment3 s2 = new Segment3(_polygonPoints[1], _polygonPoints[2]);
                       Segment3 s3 = new Segment3(_polygonPoints[2], _polygonPoints[3]);
                       Segment3 s4 = new Segment3(_polygonPoints[3], _polygonPoints[0]);
                       if(direction.Equivalent(s1.Direction, GeometryTolerance.Graphics))
                       {
                            linearDimensionManipulator.StartPoint.Enabled = false;
                            linearDimensionManipulator.EndPoint.Enabled = true;
                       }
                       if (direction.Equivalent(s2.Direction, GeometryTolerance.Graphics))
                       {
                            linearDimensionManipulator.StartPoint.Enabled = false;
                            linearDimensionManipulator.EndPoint.Enabled = true;
                       }
                       if (direction.Equivalent(s3.Direction, GeometryTolerance.Graphics))
                       {
                            linearDimensionManipulator.StartPoint.Enabled = true;
                            linearDimensionManipulator.EndPoint.Enabled = false;
                       }
                       if (direction.Equivalent(s4.Direction, GeometryTolerance.Graphics))
                       {
                            linearDimensionManipulator.StartPoint.Enabled = true;
                            linearDimensionManipulator.EndPoint.Enabled = false;
                       }
                  }

             }
        }
        catch (Exception e)
        {
            this.LogError("Error in OnHighlighChanged in PolygonSegmentManipulator", e);
        }
       
    }

    private void OnMeasureChanged(DimensionManipulatorBase obj)
    {
         try
         {
              if (obj.Tag is Segment3 currentSegment)
              {
                   // Reads the points as a rectangle: segment1, from point 0 to point 1, gives the
                   // width and segment2, from point 1 to point 2, gives the length.
                   Segment3 segment1 = new Segment3(_polygonPoints[0], _polygonPoints[1]);
                   Segment3 segment2 = new Segment3(_polygonPoints[1], _polygonPoints[2]);
                   UnitVector3 direction = currentSegment.Direction;
                   double width = segment1.Length().Round(0);
                   double scaleScreen = 0;
                   // If the measured edge runs along segment1, scaleScreen becomes the old width
                   // minus the new one. Example: old width 1000 and a new measure of 1200 give
                   // -200.
                   if (segment1.Direction.ParallelTo(direction, GeometryTolerance.Graphics))
                   {
                        scaleScreen = width - obj.Segment.Length().Round(0);
                        width = obj.Segment.Length().Round(0);
                   }

                   
               
                   double length = segment2.Length().Round(0);
                   // If the measured edge runs along segment2, the new measure replaces the
                   // length; otherwise the current length of segment2 is kept.
                   if (segment2.Direction.ParallelTo(direction, GeometryTolerance.Graphics))
                   {
                        length = obj.Segment.Length().Round(0);
                        
                   }

                   // The first edge is resized by scaleScreen, and f2 is that edge moved by length
                   // along the direction of segment2. The two edges together give the four
                   // corners, listed as f1's ends followed by f2's ends in reverse, so the outline
                   // runs around the rectangle.
                   Segment3 f1 = new Segment3(_polygonPoints[0], _polygonPoints[1]).ResizeFromBothSides(0, scaleScreen);
                   Segment3 f2 = f1.Translate(segment2.Direction * length);

                   List<Vector3> points = new List<Vector3>()
                  {
                       f1.NegativeEnd,
                       f1.PositiveEnd,
                       f2.PositiveEnd,
                       f2.NegativeEnd
                  };

                   // A new list is reported, and _polygonPoints is left unchanged by this handler.
                   OnChangeCompleted?.Invoke(points);

              }

         }
         catch (Exception e)
         {
            this.LogError("Error in OnMeasureChanged in PolygonSegmentManipulator", e);
         }
        
    }
}
}
