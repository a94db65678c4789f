/*
 * Collects three points from the user in a multi-pick session of the Tekla picker service and
 * reports them through OnPickPointsCompletedEvent. StartPicking registers the private callbacks.
 * When SetSnapPoints has supplied faces, clicks and hover resolutions are moved to a corner of the
 * face whose centroid is nearest. Hovers redraw a cross plus measured centerlines, and undo drops
 * the latest stored point. The third click reports the stored list, stops the session and clears
 * the preview. A normal session end with three or more stored points reports them after duplicate
 * removal, and all callbacks share _pickedPoints and the Graphics context opened in the
 * constructor.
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
    public class ThreePointPicker
    {
        private readonly ViewModelSetup _input;
        /// <summary>
        /// Opened once per picker. Every hover clears and redraws into it, and it is public so
        /// callers can draw into or clear it too.
        /// </summary>
        public readonly IGraphicsContext Graphics;
        private readonly IPickerService _picker;
        /// <summary>
        /// Accepted points in click order: OnPointPicked appends, OnPickUndone trims, and
        /// completion hands this same list to handlers.
        /// </summary>
        private readonly List<Vector3> _pickedPoints;
        /// <summary>
        /// Optional candidate faces, each given as a list of corner points. Null or empty means
        /// points are used as the picker resolves them, and the list is read on every callback, so
        /// a new one applies from the next pick or hover.
        /// </summary>
        private List<List<Vector3>> _snapPoints;
        /// <summary>
        /// Handlers receive the picker's own _pickedPoints list, not a copy.
        /// </summary>
        public event Action<List<Vector3>> OnPickPointsCompletedEvent;

        public ThreePointPicker(FeatureActivationEventArgs eventArgs, ViewModelSetup input)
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
        /// Uses message as the prompt, then turns on snapping to points, faces, objects and lines
        /// on the returned listener. Failures are logged rather than thrown to the caller.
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
                this.LogError("Error in StartPicking in ThreePointPicker", ex);
            }
        }

        /// <summary>
        /// Runs when the session ends. An interrupted ending only clears the preview, so nothing is
        /// reported on cancel.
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

                // With fewer than three stored points, a normal end reports nothing and leaves the
                // preview drawn.
                if (_pickedPoints.Count >= 3)
                {
                    // Points within the graphics tolerance of each other are merged, so the
                    // reported list can hold fewer entries than were clicked.
                    _pickedPoints.RemoveDuplicates(GeometryTolerance.Graphics);

                    OnPickPointsCompletedEvent?.Invoke(_pickedPoints);

                    _picker.StopPicking();
                    Graphics.Clear();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPickEnding in ThreePointPicker", ex);
            }
        }

        private void OnPointPicked(IPickerListener sender, PickDeltaEventArgs args)
        {
            try
            {
                Vector3 projectedPoint = args.Point.BehavedPoint.Point;

                if (_snapPoints != null && _snapPoints.Any())
                {
                    // Aggregate keeps s1 only when it is strictly nearer, so on a tie the later
                    // face wins. For example, centroid distances of 40, 10 and 10 select the third
                    // face. The Any() guard matters because Aggregate without a seed throws on an
                    // empty sequence.
                    List<Vector3> closestSnapPoint = _snapPoints.Aggregate((s1, s2) => s1.GetCentroid().DistanceTo(projectedPoint) < s2.GetCentroid().DistanceTo(projectedPoint) ? s1 : s2);
                    // The click is replaced by a corner of the chosen face, not by its centroid.
                    Vector3 closestPoint = new Face3(closestSnapPoint).ClosestCornerTo(projectedPoint);
                    projectedPoint = closestPoint;
                }

                // With two points already stored, this click is the third. The return skips the
                // plain append below, so the point is not added twice.
                if (_pickedPoints.Count == 2)
                {
                    _pickedPoints.Add(projectedPoint);

                    OnPickPointsCompletedEvent?.Invoke(_pickedPoints);

                    _picker.StopPicking();
                    Graphics.Clear();
                    return;
                }

                _pickedPoints.Add(projectedPoint);
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPointPicked in ThreePointPicker", ex);
            }
        }

        private void OnPickUndone(IPickerListener sender, PickEventArgs args)
        {
            try
            {
                // Undo with nothing stored is ignored. Otherwise the latest point is dropped and
                // the next hover redraws from the shorter list.
                if (_pickedPoints.Count <= 0)
                {
                    return;
                }
                Graphics.Clear();
                _pickedPoints.RemoveAt(_pickedPoints.Count - 1);
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPickUndone in ThreePointPicker", ex);
            }
        }

        /// <summary>
        /// Called as the picker resolves a candidate point before a click. It rebuilds the whole
        /// preview each time.
        /// </summary>
        private void OnPickTolerated(
            IPickerListener sender,
            PickPointResolveEventArgs args)
        {
            try
            {
                Graphics.Clear();
                var toleratedPoint = args.SnappedPoint.SnappedPoint.Point;

                // Same face-corner snapping as OnPointPicked, so the preview is pulled to the same
                // corners that clicks use.
                if (_snapPoints != null && _snapPoints.Any())
                {
                    var closestSnapPoint = _snapPoints.Aggregate((s1, s2) => s1.GetCentroid().DistanceTo(toleratedPoint) < s2.GetCentroid().DistanceTo(toleratedPoint) ? s1 : s2);
                    var closestPoint = new Face3(closestSnapPoint).ClosestCornerTo(toleratedPoint);
                    toleratedPoint = closestPoint;
                }

                DrawCross(toleratedPoint);
                // With nothing stored, only the cross is drawn.
                if (_pickedPoints.Count <= 0)
                {
                    return;
                }
                if (_pickedPoints.Count == 1)
                {
                    // One stored point gives a single centerline from it to the hover point, with
                    // its length measurement.
                    Segment3 segment3 = new Segment3(_pickedPoints.First(), toleratedPoint);
                    Graphics.DrawLine(segment3, CurveType.LineCenterline);
                    AdvancedGraphicFactory.DrawMeasurement(Graphics, segment3);
                    DrawCross(toleratedPoint);
                }
                else
                {
                    // A copy is taken so that the hover point is drawn without being added to
                    // _pickedPoints. For example, stored A and B with hover C give A, B, C, drawn
                    // as the segments that ToLinkedSegmentList builds from them.
                    List<Vector3> vector3List = new List<Vector3>(_pickedPoints)
                {
                    toleratedPoint
                };
                    foreach (Segment3 segmentList in vector3List.ToLinkedSegmentList())
                    {
                        Graphics.DrawLine(segmentList, CurveType.LineCenterline);
                        AdvancedGraphicFactory.DrawMeasurement(Graphics, segmentList);
                    }
                    DrawCross(toleratedPoint);
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPickTolerated in ThreePointPicker", ex);
            }
        }

        private void DrawCross(Vector3 point)
        {
            try
            {
                // The marker is two full lines built from the point with the setup's AxisX and
                // AxisZ and a size of 25.
                Segment3 segmentX = new Segment3(point, _input.AxisX, 25);
                Graphics.DrawLine(segmentX, CurveType.LineFull);
                Segment3 segmentZ = new Segment3(point, _input.AxisZ, 25);
                Graphics.DrawLine(segmentZ, CurveType.LineFull);
            }
            catch (Exception ex)
            {
                this.LogError("Error in DrawCross in ThreePointPicker", ex);
            }
        }

        /// <summary>
        /// Ends the session only; it neither clears Graphics nor empties the stored points.
        /// </summary>
        public void StopPicking() { _picker.StopPicking(); }
    }
}
