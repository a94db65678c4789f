/*
 * Lets the user place an opening along a base segment in a Tekla direct-manipulation view and
 * reports it as a rectangle between a bottom and a top level. Each clicked or hovered point is
 * projected onto the segment between the first two global polygon points, then moved to the
 * nearest grid point; each view redraw resets the grid spacing from the camera zoom. StartPicking
 * must be called first: it opens the multi-pick and a toolbar whose two numeric boxes edit the
 * levels that later clicks and previews read. The second click stops picking and raises
 * OnPickPointsCompletedEvent with four corners, while hover events draw a cross, a measurement and
 * an outline through the shared graphics context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Controls;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using Face3 = Tekla.BIM.Geometry.Face3;
using Segment3Extensions = Tekla.BIM.Geometry.Segment3Extensions;


namespace TimberFrame.PluginCode.DirectModification.Pickers
{
    public class OpeningWithLevelPicker : ViewDependentGraphic
    {
        private readonly ViewModelSetup _input;
        private readonly IGraphicsContext _graphics;
        private readonly IPickerService _picker;
        private readonly List<Vector3> _pickedPoints;
        private IControlsGroup _controls;
        /// <summary>
        /// Offsets along _input.AxisZ applied to the picked base segment. They default to 2400 and
        /// 800, and the toolbar boxes change them while picking is running.
        /// </summary>
        private double _topLevel;
        private double _bottomLevel;
        /// <summary>
        /// Fixed at construction. Every clicked or hovered point is projected onto this segment, so
        /// the opening's base always lies on it.
        /// </summary>
        private readonly Segment3 _bottomLine;

        /// <summary>
        /// Grid of candidate points along _bottomLine. Each redraw replaces the whole list rather
        /// than adding to it.
        /// </summary>
        private List<Vector3> _snapPoints;

        private readonly FeatureActivationEventArgs _eventArgs;

        /// <summary>
        /// Arguments are the corner list, then the top level, then the bottom level.
        /// </summary>
        public event Action<List<Vector3>, double, double> OnPickPointsCompletedEvent;

        public OpeningWithLevelPicker(FeatureActivationEventArgs eventArgs, ViewModelSetup input, Plane3 outsideLayer)
        {
            _eventArgs = eventArgs;
            _graphics = eventArgs.Connection.GraphicsDrawer.OpenContext();
            _input = input;
            _picker = eventArgs.Connection.Picker;
            _pickedPoints = new List<Vector3>();
            _controls = eventArgs.Connection.ControlManager.OpenContext();
            _topLevel = 2400;
            _bottomLevel = 800;

            // Requires input.GlobalPolygonPoints to hold at least two points.
            _bottomLine = new Segment3(input.GlobalPolygonPoints[0], input.GlobalPolygonPoints[1]);

            // Spacing 5 is used only until the first DrawToView call replaces the grid.
            _snapPoints = CreateSnapPoints(5);

        }

        private List<Vector3> CreateSnapPoints(double snapLevel)
        {
            List<Vector3> pickerSnapPoints = new List<Vector3>();
            try
            {
                Vector3 endPoint = _bottomLine.NegativeEnd;

                double runLength = snapLevel;
                while (runLength < _bottomLine.Length())
                {
                    endPoint += snapLevel * _bottomLine.Direction;

                    runLength += snapLevel;
                    pickerSnapPoints.Add(endPoint);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateSnapPoints in OpeningWithLevelPicker", e);
            }
            return pickerSnapPoints;
        }


        protected override void DrawToView(IViewGraphicsContext viewContext, ViewUpdateReason reason, IGraphicsViewInfo lastViewInfo = null)
        {
            // Zoom sets the grid spacing: above 15 gives 50, above 10 up to 15 gives 25, below 5
            // gives 1, and 5 to 10 falls through to 50. Exactly 15 gives 25, while exactly 10 or 5
            // gives 50.
            if (viewContext.ViewInfo.CameraZoomFactor > 15)
            {
                _snapPoints = CreateSnapPoints(50);
            }
            else if (viewContext.ViewInfo.CameraZoomFactor > 10)
            {
                _snapPoints = CreateSnapPoints(25);
            }
            else if (viewContext.ViewInfo.CameraZoomFactor < 5)
            {
                _snapPoints = CreateSnapPoints(1);
            }
            else
            {
                _snapPoints = CreateSnapPoints(50);
            }
        }

        public void StartPicking(string message)
        {
            try
            {

                // The four callbacks handle a click, the end of picking, an undo and hover
                // resolution, in that order.
                var listener = _picker.StartMultiPick(PickType.Click, new LocalizedString(message),
                    OnPointPicked, OnPickEnding, OnPickUndone, OnPickTolerated);

                // These snapping settings act on the raw point before this class projects it onto
                // _bottomLine.
                listener.Configuration.TolerationListenerConfiguration.Points = TolerationDefinitionValue.IntelligentSnapping;
                listener.Configuration.TolerationListenerConfiguration.Faces = TolerationDefinitionValue.IntelligentSnapping;
                listener.Configuration.TolerationListenerConfiguration.Objects = TolerationDefinitionValue.IntelligentSnapping;
                listener.Configuration.TolerationListenerConfiguration.Lines = TolerationDefinitionValue.IntelligentSnapping;

                // If StartMultiPick throws, this line is skipped and no toolbar appears.
                CreateToolbar();
            }
            catch (Exception e)
            {
                this.LogError("Error in StartPicking in OpeningWithLevelPicker", e);
            }
        }

        private void CreateToolbar()
        {
            try
            {

                // Opens a fresh controls context that replaces the one opened in the constructor,
                // so both boxes go into the new group.
                _controls = _eventArgs.Connection.ControlManager.OpenContext();
                _controls.Type = ControlsGroupType.DrawingModeTool;
                var topLevelControl = new ValueBoxControl(_topLevel, ValueControlType.Numeric);
                // The handler writes straight into the field, so the next click or hover uses the
                // new value without restarting picking.
                topLevelControl.StateChanged += sender =>
                {
                    var valueBoxControl = sender as ValueBoxControl;
                    if (valueBoxControl != null) _topLevel = valueBoxControl.Value;
                };
                _controls.Add(topLevelControl);

                var bottomLevelControl = new ValueBoxControl(_bottomLevel, ValueControlType.Numeric);
                bottomLevelControl.StateChanged += sender =>
                {
                    var valueBoxControl = sender as ValueBoxControl;
                    if (valueBoxControl != null) _bottomLevel = valueBoxControl.Value;
                };
                _controls.Add(bottomLevelControl);

                _controls.Show();
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateToolbar in OpeningWithLevelPicker", e);
            }
        }

        private void OnPickEnding(IPickerListener sender, PickerEndingEventArgs args)
        {
            try 
            {
                // An interrupted pick only clears the preview and leaves _pickedPoints unchanged.
                if (args.Interrupted)
                {
                    _graphics.Clear();
                    return;
                }

                // This branch is reached only with three or more picks, and only when the picker
                // ends normally. Like the click path, it passes world coordinates.
                if (_pickedPoints.Count >= 3)
                {
                    _pickedPoints.RemoveDuplicates(GeometryTolerance.Graphics);

                    OnPickPointsCompletedEvent?.Invoke(_pickedPoints, _topLevel, _bottomLevel);

                    _picker.StopPicking();
                    _graphics.Clear();
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickEnding in OpeningWithLevelPicker", e);
            }
        }

        private void OnPointPicked(IPickerListener sender, PickDeltaEventArgs args)
        {
            try
            {
                // The point is projected onto the base line and then swapped for the nearest grid
                // point. Aggregate keeps s1 only when it is strictly closer, so on a tie the later
                // grid point wins.
                var projectedPoint = _bottomLine.ClosestPointTo(args.Point.BehavedPoint);

                if (_snapPoints.Any())
                {
                    projectedPoint = _snapPoints.Aggregate((s1, s2) => s1.DistanceTo(projectedPoint) < s2.DistanceTo(projectedPoint) ? s1 : s2);
                }

                // The second click completes the opening. With the first point at the segment
                // start, the second 900 along it, and levels 800 and 2400, the corners sit 800 and
                // 2400 along AxisZ. They are ordered bottom start, bottom end, top end, top start,
                // which traces a closed loop.
                if (_pickedPoints.Count == 1)
                {
                    Segment3 referenceSegment = new Segment3(_pickedPoints[0], projectedPoint); ;
                    Segment3 bottomSegment = referenceSegment.Translate(_bottomLevel * _input.AxisZ);
                    Segment3 topSegment = referenceSegment.Translate(_topLevel * _input.AxisZ);


                    List<Vector3> pointList = new List<Vector3>() { bottomSegment.NegativeEnd, bottomSegment.PositiveEnd, topSegment.PositiveEnd, topSegment.NegativeEnd };

                    // Picking stops and the preview is cleared before subscribers are notified.
                    _picker.StopPicking();
                    _graphics.Clear();

                    OnPickPointsCompletedEvent?.Invoke(pointList, _topLevel, _bottomLevel);
                }

                // The point is added after the check, so the first click only records the start,
                // and the completing click also ends up in the list.
                _pickedPoints.Add(projectedPoint);
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPointPicked in OpeningWithLevelPicker", e);
            }
        }

        private void OnPickUndone(IPickerListener sender, PickEventArgs args)
        {
            try
            {
                // An undo with no picked points is ignored.
                if (_pickedPoints.Count <= 0)
                {
                    return;
                }

                _graphics.Clear();
                _pickedPoints.RemoveAt(_pickedPoints.Count - 1);
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickUndone in OpeningWithLevelPicker", e);
            }
        }

        private void OnPickTolerated(IPickerListener sender, PickPointResolveEventArgs args)
        {
            try
            {
                // The preview is redrawn from scratch on each hover event.
                _graphics.Clear();
                var point = args.SnappedPoint.SnappedPoint.Point;

                // Uses the same projection and nearest-grid rule as OnPointPicked, so the preview
                // matches where a click would land.
                var snappedToleratedPoint = _bottomLine.ClosestPointTo(point);

                if (_snapPoints.Any())
                {
                    snappedToleratedPoint = _snapPoints.Aggregate((s1, s2) => s1.DistanceTo(snappedToleratedPoint) < s2.DistanceTo(snappedToleratedPoint) ? s1 : s2);
                }

                DrawCross(snappedToleratedPoint);

                // Before the first click, only the cross is shown.
                if (_pickedPoints.Count <= 0)
                {
                    return;
                }

                // With one point picked, this previews the rectangle the next click would produce
                // and adds a measurement along its bottom edge.
                if (_pickedPoints.Count == 1)
                {
                    Segment3 referenceSegment = new Segment3(_pickedPoints[0], snappedToleratedPoint); ;
                    Segment3 bottomSegment = referenceSegment.Translate(_bottomLevel * _input.AxisZ);
                    Segment3 topSegment = referenceSegment.Translate(_topLevel * _input.AxisZ);
                    AdvancedGraphicFactory.DrawMeasurement(_graphics, bottomSegment, MeasurementEndPointSizeType.ArrowHead);


                    List<Vector3> pointList = new List<Vector3>() { bottomSegment.NegativeEnd, bottomSegment.PositiveEnd, topSegment.PositiveEnd, topSegment.NegativeEnd };
                    _graphics.DrawMesh(new Face3(pointList), FaceType.Line);
                    DrawCross(snappedToleratedPoint);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickUndone in OpeningWithLevelPicker", e);
            }
        }

        /// <summary>
        /// Draws two dashed segments, built from the point along _input.AxisX and _input.AxisZ with
        /// 25 as the length argument.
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
                this.LogError("Error in DrawCross in OpeningWithLevelPicker", e);
            }
        }

        public void StopPicking()
        {
            // Lets the owner end picking from outside; unlike the internal paths, it does not
            // clear the graphics.
            _picker.StopPicking();
        }
    }
}
