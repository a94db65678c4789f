/*
 * Turns a pick near a boundary polygon into a vertical split line clipped to that polygon. The
 * hover and pick handlers both rebuild a face from the boundary points and project the snapped
 * point onto its plane. When that point lies within 1 of the face, they intersect a segment along
 * the Z axis, built from the point, with the face edges. On hover, a result with exactly two
 * crossings is drawn as a ghost line. On a pick, its two ends are sent to
 * OnPickPointsCompletedEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.Common.Geometry;
using Tekla.BIM.Geometry;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Pickers.SplitLinePickers;

public class SplitLinePicker
{
    private readonly FeatureActivationEventArgs _eventArgs;
    public event Action<List<Vector3>> OnPickPointsCompletedEvent;
    /// <summary>
    /// Kept by reference, so changes the caller makes to this list show up in the next hover or
    /// pick, since the face is rebuilt from it each time.
    /// </summary>
    private readonly List<Vector3> _boundaryPoints;
    /// <summary>
    /// Not readonly: the hover handler replaces it with a fresh context when drawing on the current
    /// one throws.
    /// </summary>
    private IGraphicsContext _graphics;
    private readonly IPickerService _picker;

    public SplitLinePicker(FeatureActivationEventArgs eventArgs, List<Vector3> boundaryPoints)
    {
        _graphics = eventArgs.Connection.GraphicsDrawer.OpenContext();
        _picker = eventArgs.Connection.Picker;
        _eventArgs = eventArgs;
        _boundaryPoints = boundaryPoints;
    }

    public void StartPicking(string message)
    {
        try
        {
            var listener = _picker.StartMultiPick(PickType.Lines, new LocalizedString(message),
                OnPointPicked, OnPickEnding, OnPickUndone, OnPickTolerated);

            // Every toleration kind is enabled, so hovering over points, faces, objects or lines
            // all yield a snapped point for the preview.
            listener.Configuration.TolerationListenerConfiguration.Points = TolerationDefinitionValue.Tolerate;
            listener.Configuration.TolerationListenerConfiguration.Faces = TolerationDefinitionValue.Tolerate;
            listener.Configuration.TolerationListenerConfiguration.Objects = TolerationDefinitionValue.Tolerate;
            listener.Configuration.TolerationListenerConfiguration.Lines = TolerationDefinitionValue.Tolerate;
        }
        catch (Exception e)
        {
            this.LogError("Error in StartPicking in SplitLinePicker", e);
        }
    }

    private void OnPickEnding(IPickerListener sender, PickerEndingEventArgs args)
    {
        try
        {
        
        }
        catch (Exception e)
        {
            this.LogError("Error in OnPickEnding in SplitLinePicker", e);
        }
    }

    private void OnPointPicked(IPickerListener sender, PickDeltaEventArgs args)
    {
        try
        {
            // The pick reads the behaved point, while the hover preview reads the snapped point.
            var pickedLine = args.Point.BehavedPoint.Point;
            var boundaryFace = new Face3(_boundaryPoints);
            var pickedPointOnPlane = boundaryFace.Plane.ClosestPointTo(pickedLine);

            var distanceFromPlane = boundaryFace.DistanceTo(pickedPointOnPlane);

            // Points more than 1 from the face, measured after projection onto its plane, are
            // ignored, so picks away from the boundary give no line.
            if (distanceFromPlane < 1)
            {
                // The segment along the Z axis, of length 50000 from the projected point, is cut
                // against every polygon edge. Exactly two crossings are needed to form the split
                // line; with 0, 1 or 3 crossings nothing is raised.
                var lineThrough = new Segment3(pickedPointOnPlane, UnitVector3.UnitZ, 50000);

                var intercectionPoints = lineThrough.IntersectionPointsWith(boundaryFace.GetEdgeSegments(), false).ToList();
                if (intercectionPoints.Count == 2)
                {
                    var intersectionLine = new Segment3(intercectionPoints[0], intercectionPoints[1]);
                    // The endpoints are sent as a new two-item list, negative end first.
                    OnPickPointsCompletedEvent?.Invoke(new List<Vector3>
                    {
                        intersectionLine.NegativeEnd,
                        intersectionLine.PositiveEnd
                    });
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in OnPointPicked in SplitLinePicker", e);
        }
    }

    private void OnPickUndone(IPickerListener sender, PickEventArgs args)
    {
        try
        {
        
        }
        catch (Exception e)
        {
            this.LogError("Error in OnPickUndone in SplitLinePicker", e);
        }
    }

    private void OnPickTolerated(IPickerListener sender, PickPointResolveEventArgs args)
    {
        try
        {
            // A throwaway draw call tests the stored context; if it throws, a new context is
            // opened from the activation args before clearing.
            try
            {
                _graphics.DrawText("", new Vector3());
            }
            catch (Exception)
            {
                _graphics = _eventArgs.Connection.GraphicsDrawer.OpenContext();
            }
            _graphics.Clear();
            
            var pickedLine = args.SnappedPoint.SnappedPoint.Point;
            var boundaryFace = new Face3(_boundaryPoints);
            var pickedPointOnPlane = boundaryFace.Plane.ClosestPointTo(pickedLine);

            var distanceFromPlane = boundaryFace.DistanceTo(pickedPointOnPlane);

            if (distanceFromPlane < 1)
            {
                var lineThrough = new Segment3(pickedPointOnPlane, UnitVector3.UnitZ, 50000);

                var intercectionPoints = lineThrough.IntersectionPointsWith(boundaryFace.GetEdgeSegments(), false).ToList();
                if (intercectionPoints.Count == 2)
                {
                    var intersectionLine = new Segment3(intercectionPoints[0], intercectionPoints[1]);
                    // Drawn as a ghost line and left on screen until the next hover clears it.
                    _graphics.DrawLine(intersectionLine, CurveType.Ghost);
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in OnPickTolerated in SplitLinePicker", e);
        }
    }

    /// <summary>
    /// Ends the multi-pick from outside; it stops the picker service only.
    /// </summary>
    public void StopPicking()
    {
        _picker.StopPicking();
    }
}
