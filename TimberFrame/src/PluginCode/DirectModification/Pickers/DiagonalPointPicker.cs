/*
 * Lets the user pick two diagonal corners of a rectangle in the wall's X/Z directions, with every
 * pick projected onto the outside layer plane. Callers construct it, subscribe to the completion
 * event, then call StartPicking. The picker service then drives the four callbacks, which share
 * the picked-point list and the graphics context. The second click completes the rectangle and
 * fires the event with four corners; hovering draws a preview, and undo drops the last point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using Face3 = Tekla.BIM.Geometry.Face3;

namespace TimberFrame.PluginCode.DirectModification.Pickers
{
    /// <summary>
    /// Picks two diagonal corners on the outside layer plane and builds a rectangle aligned with
    /// the wall's X and Z axes.
    /// </summary>
    public class DiagonalPointPicker
    {
        /// <summary>
        /// Supplies the wall's AxisX and AxisZ, which orient both the rectangle and the cursor
        /// cross.
        /// </summary>
        private readonly ViewModelSetup _input;
        private readonly Plane3 _projectionPlane;
        private readonly IGraphicsContext _graphics;
        private readonly IPickerService _picker;
        /// <summary>
        /// Holds projected picks in world coordinates; the completion event receives this same list
        /// instance, not a copy.
        /// </summary>
        private readonly List<Vector3> _pickedPoints;
        public event Action<List<Vector3>> OnPickPointsCompletedEvent;


        /// <summary>
        /// Each instance opens its own graphics context, which every callback clears and redraws.
        /// </summary>
        public DiagonalPointPicker(FeatureActivationEventArgs eventArgs, ViewModelSetup input, Plane3 outsideLayer)
        {
            _projectionPlane = outsideLayer;
            _graphics = eventArgs.Connection.GraphicsDrawer.OpenContext();
            _input = input;
            _picker = eventArgs.Connection.Picker;
            _pickedPoints = new List<Vector3>();
        }

        /// <summary>
        /// The four callbacks are registered together, and snapping is enabled for points, faces,
        /// objects and lines so hover and click positions resolve to nearby geometry. Failures are
        /// logged and not rethrown, so the caller gets no signal that picking did not start.
        /// </summary>
        public void StartPicking(string message)
        {
            try
            {

                var listener = _picker.StartMultiPick(PickType.Click, new LocalizedString(message),
                    OnPointPicked, OnPickEnding, OnPickUndone, OnPickTolerated);

                listener.Configuration.TolerationListenerConfiguration.Points = TolerationDefinitionValue.IntelligentSnapping;
                listener.Configuration.TolerationListenerConfiguration.Faces = TolerationDefinitionValue.IntelligentSnapping;
                listener.Configuration.TolerationListenerConfiguration.Objects = TolerationDefinitionValue.IntelligentSnapping;
                listener.Configuration.TolerationListenerConfiguration.Lines = TolerationDefinitionValue.IntelligentSnapping;
            }
            catch (Exception e)
            {
                this.LogError("Error in StartPicking in DiagonalPointPicker", e);
            }
        }

        private void OnPickEnding(IPickerListener sender, PickerEndingEventArgs args)
        {
            try
            {
                // An interrupted pick only clears the preview and does not fire the completion
                // event.
                if (args.Interrupted)
                {
                    _graphics.Clear();
                    return;
                }

                // This branch is reached only with three or more points when the picker ends
                // normally. The points are passed on in world coordinates, as on the click path.
                if (_pickedPoints.Count >= 3)
                {
                    _pickedPoints.RemoveDuplicates(GeometryTolerance.Graphics);
                    OnPickPointsCompletedEvent?.Invoke(_pickedPoints);

                    _picker.StopPicking();
                    _graphics.Clear();
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickEnding in DiagonalPointPicker", e);
            }
        }

        private void OnPointPicked(IPickerListener sender, PickDeltaEventArgs args)
        {
            try
            {
                // Every pick is projected onto the outside layer plane, not onto the wall's bottom
                // edge.
                var projectedPoint = _projectionPlane.ClosestPointTo(args.Point.BehavedPoint);

                // The first click is only stored; the click that finds one point already stored
                // completes the rectangle.
                if (_pickedPoints.Count == 1)
                {
                    var p0 = _pickedPoints.First();
                    // These 50000-long segments run only in the positive X and Z directions from
                    // the first point. A diagonal pointing the other way is clamped onto the first
                    // point.
                    Segment3 s0 = new Segment3(p0, _input.AxisX, 50000);
                    Segment3 s1 = new Segment3(p0, _input.AxisZ, 50000);

                    // Example: with AxisX (1,0,0), AxisZ (0,0,1), p0 at origin and a click
                    // projected to (300,0,200), pr0 is (300,0,0) and pr1 is (0,0,200), giving
                    // corners (0,0,0), (300,0,0), (300,0,200), (0,0,200).
                    var pr0 = s0.ClosestPointTo(projectedPoint);
                    var pr1 = s1.ClosestPointTo(projectedPoint);
                    // The order p0, X-projection, opposite corner, Z-projection traces the
                    // rectangle's outline in sequence.
                    _pickedPoints.Add(pr0);
                    _pickedPoints.Add(projectedPoint);
                    _pickedPoints.Add(pr1);

                    // Picking stops and the preview is cleared before the event fires, so
                    // subscribers start from a clean view.
                    _picker.StopPicking();
                    _graphics.Clear();

                    // The list holds the four corners in world coordinates.
                    OnPickPointsCompletedEvent?.Invoke(_pickedPoints);
                    return;
                }

                _pickedPoints.Add(projectedPoint);
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPointPicked in DiagonalPointPicker", e);
            }
        }

        /// <summary>
        /// Undo with no points returns early and leaves the current preview drawn.
        /// </summary>
        private void OnPickUndone(IPickerListener sender, PickEventArgs args)
        {
            try
            {
                if (_pickedPoints.Count <= 0)
                {
                    return;
                }

                _graphics.Clear();
                _pickedPoints.RemoveAt(_pickedPoints.Count - 1);
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickUndone in DiagonalPointPicker", e);
            }
        }

        /// <summary>
        /// Runs on hover: the snapped point is projected onto the same plane as a click, so the
        /// cross and preview sit where a click would land.
        /// </summary>
        private void OnPickTolerated(IPickerListener sender, PickPointResolveEventArgs args)
        {
            try
            {
                _graphics.Clear();
                var point = args.SnappedPoint.SnappedPoint.Point;
                var snappedToleratedPoint = _projectionPlane.ClosestPointTo(point);

                DrawCross(snappedToleratedPoint);

                // Before the first pick, only the cursor cross is shown.
                if (_pickedPoints.Count <= 0)
                {
                    return;
                }

                if (_pickedPoints.Count == 1)
                {
                    // The preview works on a copy, so hover movement never changes the picked
                    // points.
                    var xy = new List<Vector3>(_pickedPoints);

                    var p0 = _pickedPoints.First();
                    Segment3 s0 = new Segment3(p0, _input.AxisX, 50000);
                    Segment3 s1 = new Segment3(p0, _input.AxisZ, 50000);

                    // These are the same clamped projections as the click path, so the outline
                    // matches the rectangle a click would produce.
                    var pr0 = s0.ClosestPointTo(snappedToleratedPoint);
                    var pr1 = s1.ClosestPointTo(snappedToleratedPoint);
                    xy.Add(pr0);
                    xy.Add(snappedToleratedPoint);
                    xy.Add(pr1);

                    _graphics.DrawMesh(new Face3(xy), FaceType.Line);
                    DrawCross(snappedToleratedPoint);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickUndone in DiagonalPointPicker", e);
            }
        }

        /// <summary>
        /// Both 25-unit dashed arms start at the point and run in the positive X and Z directions,
        /// so the cross appears as an L shape.
        /// </summary>
        private void DrawCross(Vector3 point)
        {
            try
            {
                Segment3 crossXLeft = new Segment3(point, _input.AxisX, 25);
                _graphics.DrawLine(crossXLeft, CurveType.Dashed);

                Segment3 crossZUp = new Segment3(point, _input.AxisZ, 25);
                _graphics.DrawLine(crossZUp, CurveType.Dashed);
            }
            catch (Exception e)
            {
                this.LogError("Error in DrawCross in DiagonalPointPicker", e);
            }
        }

        /// <summary>
        /// Ends picking from outside the callbacks without clearing drawn graphics or the picked
        /// points.
        /// </summary>
        public void StopPicking()
        {
            _picker.StopPicking();
        }
    }
}
