/*
 * Collects two points from the user in a Tekla multi-pick session and reports them through
 * OnPickPointsCompletedEvent. StartPicking registers the private callbacks. When SetSnapPoints has
 * supplied faces, clicks and hover resolutions move to a corner of the face with the nearest
 * centroid. Hovers redraw a cross and, after the first click, a measured centerline to the cursor,
 * while undo drops the latest stored point. The second click reports a fresh two-point list, stops
 * the session and clears the preview. All callbacks share _pickedPoints and the Graphics context
 * opened in the constructor.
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
using TimberFrame.PluginCode.DirectModification.Base;

namespace TimberFrame.PluginCode.DirectModification.Pickers
{
    public class TwoPointPicker
    {
        private readonly ViewModelSetup _input;
        /// <summary>
        /// Opened once per picker. Each hover clears and redraws into it, and callers can reach it
        /// because it is public.
        /// </summary>
        public readonly IGraphicsContext Graphics;
        private readonly IPickerService _picker;
        /// <summary>
        /// Clicked points in order: OnPointPicked appends, OnPickUndone trims, and OnPickEnding
        /// reports this list itself.
        /// </summary>
        private readonly List<Vector3> _pickedPoints;
        /// <summary>
        /// Optional candidate faces, each given as a list of corners. Null or empty leaves points
        /// as the picker resolves them.
        /// </summary>
        private List<List<Vector3>> _snapPoints;
        public event Action<List<Vector3>> OnPickPointsCompletedEvent;

        public TwoPointPicker(FeatureActivationEventArgs eventArgs, ViewModelSetup input)
        {
            Graphics = eventArgs.Connection.GraphicsDrawer.OpenContext();
            _input = input;
            _picker = eventArgs.Connection.Picker;
            _pickedPoints = new List<Vector3>();
        }

        public void SetSnapPoints(List<List<Vector3>> snapPoints)
        {
            _snapPoints = snapPoints;
        }

        /// <summary>
        /// Uses message as the prompt and turns on snapping to points, faces, objects and lines.
        /// Exceptions are logged, not rethrown.
        /// </summary>
        public void StartPicking(string message)
        {
            try
            {
                IPickerListener pickerListener = _picker.StartMultiPick(
                    PickType.Point,
                    new LocalizedString(message),
                    OnPointPicked,
                    OnPickEnding,
                    OnPickUndone,
                    OnPickTolerated);
                pickerListener.Configuration.TolerationListenerConfiguration.Points = TolerationDefinitionValue.ON;
                pickerListener.Configuration.TolerationListenerConfiguration.Faces = TolerationDefinitionValue.ON;
                pickerListener.Configuration.TolerationListenerConfiguration.Objects = TolerationDefinitionValue.ON;
                pickerListener.Configuration.TolerationListenerConfiguration.Lines = TolerationDefinitionValue.ON;
            }
            catch (Exception ex)
            {
                this.LogError("Error in StartPicking in TwoPointPicker", ex);
            }
        }

        /// <summary>
        /// Interrupted endings report nothing and clear the preview. Reporting here needs at least
        /// three stored points.
        /// </summary>
        private void OnPickEnding(IPickerListener sender, PickerEndingEventArgs args)
        {
            try
            {
                if (args.Interrupted)
                {
                    Graphics.Clear();
                    return;
                }

                // The second click already reports and stops the session, so the stored list
                // reaches three only if further clicks arrive after that.
                if (_pickedPoints.Count >= 3)
                {
                    // Points within the graphics tolerance are merged before the list is reported.
                    _pickedPoints.RemoveDuplicates(GeometryTolerance.Graphics);

                    OnPickPointsCompletedEvent?.Invoke(_pickedPoints);

                    _picker.StopPicking();
                    Graphics.Clear();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPickEnding in TwoPointPicker", ex);
            }
        }

        private void OnPointPicked(IPickerListener sender, PickDeltaEventArgs args)
        {
            try
            {
                Vector3 projectedPoint = args.Point.BehavedPoint.Point;

                if (_snapPoints != null && _snapPoints.Any())
                {
                    // Aggregate keeps s1 only when strictly nearer, so ties go to the later face.
                    // Any() guards against Aggregate throwing on an empty sequence.
                    List<Vector3> closestSnapPoint = _snapPoints.Aggregate((s1, s2) => s1.GetCentroid().DistanceTo(projectedPoint) < s2.GetCentroid().DistanceTo(projectedPoint) ? s1 : s2);
                    // The click becomes a corner of that face rather than its centroid.
                    Vector3 closestPoint = new Face3(closestSnapPoint).ClosestCornerTo(projectedPoint);
                    projectedPoint = closestPoint;
                }

                // This is the second click. A new list of the first point and this one is
                // reported, so handlers do not share _pickedPoints.
                if (_pickedPoints.Count == 1)
                {
                    Vector3 point1 = _pickedPoints.First();

                    List<Vector3> finalVector = new List<Vector3> { point1, projectedPoint };

                    OnPickPointsCompletedEvent?.Invoke(finalVector);

                    _picker.StopPicking();
                    Graphics.Clear();
                }

                // There is no return above, so this runs for every click, including the second.
                // After completion, the stored list therefore holds both points.
                _pickedPoints.Add(projectedPoint);
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPointPicked in TwoPointPicker", ex);
            }
        }

        private void OnPickUndone(IPickerListener sender, PickEventArgs args)
        {
            try
            {
                // Undo with nothing stored is ignored. Otherwise the newest point is dropped and
                // the preview cleared.
                if (_pickedPoints.Count <= 0)
                {
                    return;
                }
                Graphics.Clear();
                _pickedPoints.RemoveAt(_pickedPoints.Count - 1);
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPickUndone in TwoPointPicker", ex);
            }
        }

        private void OnPickTolerated(
            IPickerListener sender,
            PickPointResolveEventArgs args)
        {
            try
            {
                // Clearing first leaves only the current hover's graphics on screen.
                Graphics.Clear();
                var toleratedPoint = args.SnappedPoint.SnappedPoint.Point;

                if (_snapPoints != null && _snapPoints.Any())
                {
                    var closestSnapPoint = _snapPoints.Aggregate((s1, s2) => s1.GetCentroid().DistanceTo(toleratedPoint) < s2.GetCentroid().DistanceTo(toleratedPoint) ? s1 : s2);
                    var closestPoint = new Face3(closestSnapPoint).ClosestCornerTo(toleratedPoint);
                    toleratedPoint = closestPoint;
                }

                DrawCross(toleratedPoint);
                if (_pickedPoints.Count <= 0)
                {
                    return;
                }
                // Only the one-point case gets a segment and measurement. With two or more stored
                // points, the preview is the cross alone.
                if (_pickedPoints.Count == 1)
                {
                    Segment3 segment3 = new Segment3(_pickedPoints.First(), toleratedPoint);
                    Graphics.DrawLine(segment3, CurveType.LineCenterline);
                    AdvancedGraphicFactory.DrawMeasurement(Graphics, segment3);
                    DrawCross(toleratedPoint);
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPickTolerated in TwoPointPicker", ex);
            }
        }

        private void DrawCross(Vector3 point)
        {
            try
            {
                // The cross is two full lines built from the point with the setup's AxisX and
                // AxisZ and a size of 25.
                Segment3 segmentX = new Segment3(point, _input.AxisX, 25);
                Graphics.DrawLine(segmentX, CurveType.LineFull);
                Segment3 segmentZ = new Segment3(point, _input.AxisZ, 25);
                Graphics.DrawLine(segmentZ, CurveType.LineFull);
            }
            catch (Exception ex)
            {
                this.LogError("Error in DrawCross in TwoPointPicker", ex);
            }
        }

        /// <summary>
        /// Stops the session without clearing Graphics or the stored points.
        /// </summary>
        public void StopPicking() { _picker.StopPicking(); }
    }
}
