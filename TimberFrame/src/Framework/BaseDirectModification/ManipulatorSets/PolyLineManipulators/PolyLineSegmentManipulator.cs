/*
 * Offers one draggable segment handle per polyline segment, plus a linear dimension for the
 * highlighted segment, and writes edits back into the vertex list passed to the constructor.
 * Segments carry no vertex indices: each handle is tagged with its original Segment3, and its
 * vertices are found by searching the list for the point nearest each original end. A finished
 * drag, a deletion or a changed dimension updates that shared list in place and hands it to
 * OnChangeCompleted. Only one dimension manipulator is kept, and it is replaced on every highlight
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.Framework.BaseDirectModification.ManipulatorSets.PolyLineManipulators;

public class PolyLineSegmentManipulator : Manipulator
{
    /// <summary>
    /// Shared with the caller and edited in place by drags, deletions and dimension edits.
    /// </summary>
    private readonly List<Vector3> _polygonPoints;
    private Plane3? _tolerationPlane;
    /// <summary>
    /// The dimension shown for the last highlighted segment; it is disposed before a new one is
    /// created.
    /// </summary>
    private DimensionManipulatorBase? _dimensionManipulator;
    public Action<List<Vector3>>? OnChangeCompleted;

    public PolyLineSegmentManipulator(List<Vector3> polygonPoints)
    {
        _polygonPoints = polygonPoints;
    }

    protected override void OnInitialize()
    {
        var segments = _polygonPoints.ToLinkedSegmentList();
        foreach (var segment in segments)
        {
            CreateSegmentHandle(segment);
        }
    }

    /// <summary>
    /// Read when handles are created, so it only applies if it is set before OnInitialize.
    /// </summary>
    public void SetTolerationPlane(Plane3 plane)
    {
        _tolerationPlane = plane;
    }

    private void CreateSegmentHandle(Segment3 segment)
    {
        var handle = HandleInteractor.CreateSegmentHandle(segment, HandleLocationType.Translucent,
            HandleTargetType.Tangible);
        // The segment as first built; the drag and delete handlers use it to find the matching
        // vertices after the handle itself has moved.
        handle.Tag = segment;
        handle.Type.Color = HandleColor.Default;
        handle.Snappable = false;
        handle.DragConfiguration.Snapping.SnapStep = SnapStepType.Orthogonality;
        handle.DragConfiguration.DrawDragDistance = false;
        handle.DragConfiguration.DrawTolerationBehavior = false;
        handle.KeepsSelection = false;

        handle.Events.DragEnded += OnDragEnded;
        handle.Events.SelectedChanged += OnSegmentSelected;

        handle.Events.DeleteRequested += OnDeleteRequested;
        handle.Events.DragOngoing += OnDragOngoing;
        handle.Events.HighlightChanged += OnHighlighChanged;


        if (_tolerationPlane != null)
        {
            handle.DragConfiguration.Snapping.SetTolerationBehavior(_tolerationPlane.Value);
        }
    }

    private void OnDragOngoing(ITranslationHandle sender, HandleDragEventArgs eventargs)
    {
        if (sender is ISegmentHandle segmentHandle)
        {
            GraphicsContext.Clear();
            var newStartPoint = segmentHandle.Segment.NegativeEnd;
            var newEndPoint = segmentHandle.Segment.PositiveEnd;
            var currentPolyPoints = new List<Vector3>(_polygonPoints);
            var orginalHandle = (Segment3)segmentHandle.Tag;

            var distances1 = _polygonPoints.Select(s => s.DistanceTo(orginalHandle.NegativeEnd)).ToList();
            var minValue1 = distances1.Min();
            var index1 = distances1.IndexOf(minValue1);
            currentPolyPoints[index1] = newStartPoint;

            var distances2 = _polygonPoints.Select(s => s.DistanceTo(orginalHandle.PositiveEnd)).ToList();
            var minValue2 = distances2.Min();
            var index2 = distances2.IndexOf(minValue2);
            currentPolyPoints[index2] = newEndPoint;
        }
    }

    private bool OnDeleteRequested(IHandle sender, HandleEventArgs eventargs)
    {
        if (sender is ISegmentHandle segmentHandle)
        {
            // Removing a segment drops both of its end vertices, so at least five points are
            // needed: six points become four, and with four or fewer the request is refused.
            if (_polygonPoints.Count <= 4)
            {
                return false;
            }

            var originalHandle = (Segment3)segmentHandle.Tag;
            var distances1 = _polygonPoints.Select(s => s.DistanceTo(originalHandle.NegativeEnd)).ToList();
            var minValue1 = distances1.Min();
            var index1 = distances1.IndexOf(minValue1);
            _polygonPoints.RemoveAt(index1);

            // Searched again on the shortened list, so this index belongs to the list after the
            // first removal.
            var distances2 = _polygonPoints.Select(s => s.DistanceTo(originalHandle.PositiveEnd)).ToList();
            var minValue2 = distances2.Min();
            var index2 = distances2.IndexOf(minValue2);
            _polygonPoints.RemoveAt(index2);
            OnChangeCompleted?.Invoke(_polygonPoints);
            return true;
        }

        return false;
    }

    private void OnSegmentSelected(IHandle sender, HandleSelectionEventArgs eventargs)
    {
        if (sender is ISegmentHandle segmentHandle)
        {
            if (segmentHandle.Selected)
            {
            }
        }
    }


    private void OnDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
    {
        if (sender is ISegmentHandle segmentHandle)
        {
            var originalHandle = (Segment3)segmentHandle.Tag;
            var newStartPoint = segmentHandle.Segment.NegativeEnd;
            var newEndPoint = segmentHandle.Segment.PositiveEnd;
            // Vertices are located by distance to the original ends in the tag, because the
            // handle's Segment already holds the moved ends; on equal distances IndexOf picks the
            // first.
            var distances1 = _polygonPoints.Select(s => s.DistanceTo(originalHandle.NegativeEnd)).ToList();
            var minValue1 = distances1.Min();
            var index1 = distances1.IndexOf(minValue1);
            _polygonPoints[index1] = newStartPoint;

            var distances2 = _polygonPoints.Select(s => s.DistanceTo(originalHandle.PositiveEnd)).ToList();
            var minValue2 = distances2.Min();
            var index2 = distances2.IndexOf(minValue2);
            _polygonPoints[index2] = newEndPoint;


            // One callback covers both replaced ends.
            OnChangeCompleted?.Invoke(_polygonPoints);
        }
    }

    private void OnHighlighChanged(IHandle sender, HandleStateEventArgs<bool> eventargs)
    {
        // Runs on every highlight change, whatever its state, and rebuilds the dimension for this
        // segment.
        if (sender is ISegmentHandle segmentHandle)
        {
            var direction = segmentHandle.Segment.Direction;
            var directionUp = UnitVector3.UnitZ;
            // The dimension's up direction is Z unless the segment itself runs along Z, in which
            // case Y is used instead.
            if (directionUp.ParallelTo(direction))
            {
                directionUp = UnitVector3.UnitY;
            }




            _dimensionManipulator?.Dispose();
            var dimensionHandleFactory = ManipulatorFactory.CreateLinearDimensionManipulator(ManipulatorManager, null,
                segmentHandle.StartPoint, segmentHandle.EndPoint,
                directionUp);

            // The segment at highlight time becomes the reference that OnMeasureChanged compares
            // against.
            dimensionHandleFactory.Tag = segmentHandle.Segment;
            dimensionHandleFactory.MeasureChanged += OnMeasureChanged;
            dimensionHandleFactory.Configuration.SnapStep = SnapStepType.None;
            dimensionHandleFactory.StartPoint.Enabled = true;
            dimensionHandleFactory.EndPoint.Enabled = true;
            dimensionHandleFactory.MinOffset = 10;
            dimensionHandleFactory.MaxOffsetThreshold = 5;
            dimensionHandleFactory.MaxOffset = 100;
            dimensionHandleFactory.InputDirection = DimensionInputDirection.DirectLengthAndDirection;
            _dimensionManipulator = dimensionHandleFactory;
        }
    }

    /// <summary>
    /// Applies a dimension edit by moving each segment end that shifted by more than 0.01 from the
    /// tagged segment, replacing the vertex nearest that original end. If the start moves 0.5 and
    /// the end stays, only the start vertex changes and the callback fires once; if both ends move,
    /// it fires twice.
    /// </summary>
    private void OnMeasureChanged(DimensionManipulatorBase obj)
    {
        var newStartPoint = obj.Segment.NegativeEnd;
        var newEndPoint = obj.Segment.PositiveEnd;
        var tag = obj.Tag;
        Segment3 orginalHandle = default;
        if (tag is Segment3 tag1)
        {
            orginalHandle = tag1;
        }
        else
        {
            return;
        }

        var distance1 = newStartPoint.DistanceTo(orginalHandle.NegativeEnd);
        if (distance1 > 0.01)
        {
            // Aggregate keeps the earlier point on ties, since the comparison is strict.
            var minDistance1 = _polygonPoints.Aggregate((p1, p2) =>
                p1.DistanceTo(orginalHandle.NegativeEnd) < p2.DistanceTo(orginalHandle.NegativeEnd) ? p1 : p2);
            var index1 = _polygonPoints.IndexOf(minDistance1);
            _polygonPoints[index1] = obj.Segment.NegativeEnd;
            OnChangeCompleted?.Invoke(_polygonPoints);
        }

        var distance2 = newEndPoint.DistanceTo(orginalHandle.PositiveEnd);
        if (distance2 > 0.01)
        {
            var minDistance2 = _polygonPoints.Aggregate((p1, p2) =>
                p1.DistanceTo(orginalHandle.PositiveEnd) < p2.DistanceTo(orginalHandle.PositiveEnd) ? p1 : p2);
            var index2 = _polygonPoints.IndexOf(minDistance2);
            _polygonPoints[index2] = obj.Segment.PositiveEnd;

            OnChangeCompleted?.Invoke(_polygonPoints);
        }
    }
}
