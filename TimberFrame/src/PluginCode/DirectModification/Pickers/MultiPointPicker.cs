/*
 * Collects a sequence of points from the user through the direct-manipulation picker and hands
 * them on, converted with the setup's local matrix, once the pick ends with at least three
 * distinct points. StartPicking registers four callbacks that share the _pickedPoints list: a pick
 * appends, an undo pops, the end of the pick validates and publishes, and hover toleration redraws
 * a live preview. The preview shows crosses, lines with dimensions and a filled face, and it is
 * drawn into the single Graphics context. That context is cleared before every redraw and after a
 * completed or interrupted pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using Vector3Extensions = Tekla.BIM.Geometry.Vector3Extensions;

namespace TimberFrame.PluginCode.DirectModification.Pickers
{
    /// <summary>
    /// Each instance keeps its picked points between callbacks, so one instance serves one picking
    /// session.
    /// </summary>
    public class MultiPointPicker
    {
        #region Fields

        private readonly ViewModelSetup _input;
        /// <summary>
        /// Public and reassignable, because the drawing helpers replace it with a freshly opened
        /// context after a drawing error.
        /// </summary>
        public IGraphicsContext Graphics;
        private readonly IPickerService _picker;
        private readonly List<Vector3> _pickedPoints;

        #endregion

        #region Events

        /// <summary>
        /// Receives a new list of transformed points, so changes made by subscribers do not touch
        /// the internal list.
        /// </summary>
        public event Action<List<Vector3>> OnPickPointsCompletedEvent;

        #endregion

        #region Constructors

        /// <summary>
        /// The graphics context and the picker both come from the activation connection, and the
        /// setup supplies the axes and matrix used later.
        /// </summary>
        public MultiPointPicker(FeatureActivationEventArgs eventArgs, ViewModelSetup input)
        {
            Graphics = eventArgs.Connection.GraphicsDrawer.OpenContext();
            _input = input;
            _picker = eventArgs.Connection.Picker;
            _pickedPoints = new List<Vector3>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Exceptions are logged and not rethrown, so a failed start leaves no active pick and
        /// raises no event.
        /// </summary>
        public void StartPicking(string message)
        {
            try
            {
                var listener = _picker.StartMultiPick(PickType.Point,
                    new LocalizedString(message), OnPointPicked, OnPickEnding, OnPickUndone, OnPickTolerated);
                // Marks points, faces, objects and lines as Expected toleration kinds for this
                // listener, which shapes what OnPickTolerated receives as the snapped point.
                listener.Configuration.TolerationListenerConfiguration.Points =
                    TolerationDefinitionValue.Expected;
                listener.Configuration.TolerationListenerConfiguration.Faces = TolerationDefinitionValue.Expected;
                listener.Configuration.TolerationListenerConfiguration.Objects =
                    TolerationDefinitionValue.Expected;
                listener.Configuration.TolerationListenerConfiguration.Lines = TolerationDefinitionValue.Expected;
            }
            catch (Exception e)
            {
                this.LogError("Error in StartPicking in MultiPointPicker", e);
            }
        }

        private void OnPickEnding(IPickerListener sender, PickerEndingEventArgs args)
        {
            try
            {
                // An interrupted pick only clears the preview; the picked points stay in the list.
                if (args.Interrupted)
                {
                    Graphics.Clear();
                    return;
                }

                // Picks that coincide within graphics tolerance are removed before the count
                // check, so the list passed on always holds at least three points.
                _pickedPoints.RemoveDuplicates(tolerance: GeometryTolerance.Graphics);

                // With fewer than three distinct points, no event is raised and picking is not
                // stopped, so the user can go on picking.
                if (_pickedPoints.Count >= 3)
                {
                    // Each point is transformed with _input.MatrixToLocal when the event is
                    // raised; the stored points keep the coordinates the picker reported.
                    OnPickPointsCompletedEvent?.Invoke(_pickedPoints.Select(s => ExtendVector3List.Transform(_input.MatrixToLocal, s))
                        .ToList());
                    _picker.StopPicking();
                    Graphics.Clear();
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickEnding in MultiPointPicker", e);
            }
        }

        private void OnPointPicked(IPickerListener sender, PickDeltaEventArgs args)
        {
            try
            {
                // The behaved point is stored, while the hover preview works from the snapped
                // point of the toleration arguments.
                var firstPoint = args.Point.BehavedPoint.Point;

                _pickedPoints.Add(firstPoint);
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPointPicked in MultiPointPicker", e);
            }
        }

        private void OnPickUndone(IPickerListener sender, PickEventArgs args)
        {
            try
            {
                // An undo on an empty list does nothing, so RemoveAt never receives -1.
                if (_pickedPoints.Count <= 0)
                {
                    return;
                }

                // The preview is cleared, and the next toleration callback redraws it from the
                // shortened list.
                Graphics.Clear();

                _pickedPoints.RemoveAt(_pickedPoints.Count - 1);
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickUndone in MultiPointPicker", e);
            }
        }

        /// <summary>
        /// Runs as the cursor is resolved, rebuilding the whole preview each time. For example,
        /// with A and B picked and the cursor at C, it draws crosses at C, lines with dimensions
        /// A–B and B–C, and a face through A, B and C.
        /// </summary>
        private void OnPickTolerated(IPickerListener sender, PickPointResolveEventArgs args)
        {
            try
            {
                Graphics.Clear();

                Vector3 toleratedPoint = args.SnappedPoint.SnappedPoint.Point;

                Vector3 snappedPointToShow = SnapToGrid(toleratedPoint);

                DrawCross(snappedPointToShow);

                if (_pickedPoints.Count <= 0)
                {
                    return;
                }

                if (_pickedPoints.Count > 0)
                {
                    snappedPointToShow = GetPointOnLineAndThenOnGrid(toleratedPoint);
                    DrawCross(snappedPointToShow);
                }

                // The picked points are turned into linked segments, and each one is drawn with
                // its dimension.
                var lines = _pickedPoints.ToLinkedSegmentList(false, true);
                foreach (Segment3 line in lines)
                {
                    DrawLineAndDimensionLine(line.NegativeEnd, line.PositiveEnd);
                }

                DrawLineAndDimensionLine(_pickedPoints.Last(), snappedPointToShow);

                // The face needs two picked points plus the cursor point, so it only appears from
                // the second pick on.
                if (_pickedPoints.Count >= 2)
                {
                    List<Vector3> points = new List<Vector3>();
                    points.AddRange(_pickedPoints);
                    points.Add(snappedPointToShow);

                    // The face is shifted by twice the negative AxisY before it is drawn.
                    var face = new Face3(points).Translate(-2 * _input.AxisY);

                    Graphics.DrawMesh(face, FaceType.Coloring1st, true, null);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickTolerated in MultiPointPicker", e);
            }
        }

        private Vector3 GetPointOnLineAndThenOnGrid(Vector3 toleratedPoint)
        {
            return toleratedPoint;
        }

        private Vector3 SnapToGrid(Vector3 toleratedPoint)
        {
            return toleratedPoint;
        }

        private void DrawCross(Vector3 point)
        {
            try
            {
                // Each stroke is a Segment3 built from the point, one setup axis and 25, giving
                // marks along AxisX and AxisZ only.
                var xAxis = new Segment3(point, _input.AxisX, 25);
                Graphics.DrawLine(xAxis, CurveType.Unknown32, null, false);
                var zAxis = new Segment3(point, _input.AxisZ, 25);
                Graphics.DrawLine(zAxis, CurveType.Unknown32, null, false);
            }
            catch (Exception e)
            {
                this.LogError("Error in DrawCross in MultiPointPicker", e);
                // A drawing failure opens a new context from the setup's connection and replaces
                // Graphics, so later draws go to it.
                Graphics = _input.EventArgs.Connection.GraphicsDrawer.OpenContext();
            }
        }

        private void DrawLineAndDimensionLine(Vector3 firstPoint, Vector3 secondPoint)
        {
            try
            {
                Graphics.DrawLine(firstPoint, secondPoint, CurveType.Standard, null, false);

                var segment = new Segment3(firstPoint, secondPoint);

                UnitVector3 measurementDirection = segment.Direction;
                // Dimensions are measured along UnitZ unless the segment itself runs parallel to
                // Z. A segment from (0,0,0) to (0,0,100) is parallel, so UnitX is used instead.
                UnitVector3 directionToUse = UnitVector3.UnitZ;
                if (measurementDirection.ParallelTo(directionToUse))
                {
                    directionToUse = UnitVector3.UnitX;
                }

                Graphics.DrawMeasurement(firstPoint, secondPoint, directionToUse,
                    MeasurementEndPointSizeType.Medium, null, false);
            }
            catch (Exception e)
            {
                this.LogError("Error in DrawLineAndDimensionLine in MultiPointPicker", e);
                Graphics = _input.EventArgs.Connection.GraphicsDrawer.OpenContext();
            }
        }

        /// <summary>
        /// Only stops the picker; the preview in Graphics is not cleared here.
        /// </summary>
        public void StopPicking()
        {
            _picker.StopPicking();
        }

        #endregion
    }
}
