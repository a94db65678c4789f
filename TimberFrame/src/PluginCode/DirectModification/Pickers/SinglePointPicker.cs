/*
 * Picks one point and pins it to the segment between the input's first two global points, which is
 * fixed in the constructor. Each hover clears the preview and draws a cross at the hovered point
 * projected onto that segment. A completed, uninterrupted pick is projected in the same way and
 * raised as a one-item list, with no conversion to local coordinates. The completion handler does
 * not stop the picker itself; the owner calls StopPicking, while an interrupted ending only clears
 * the preview.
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
    /// Picks one point constrained to the segment between the first two global input points and
    /// returns it as a single-item list in global coordinates.
    /// </summary>
    public class SinglePointPicker
    {
        #region Fields

        /// <summary>
        /// Provides the global points for the segment and the X and Z axes for the cross marker.
        /// </summary>
        private readonly ViewModelSetup _input;
        /// <summary>
        /// Readonly, so unlike a replaceable context this one stays the same for the picker's whole
        /// life.
        /// </summary>
        public readonly IGraphicsContext Graphics;
        private readonly IPickerService _picker;
        private readonly List<Vector3> _pickedPoints;
        /// <summary>
        /// Both the preview and the result are projected onto this segment. For example, with ends
        /// (0,0,0) and (1000,0,0), a pick at (400,300,0) gives (400,0,0), and one at (1500,200,0)
        /// gives (1000,0,0).
        /// </summary>
        private readonly Segment3 _tolerationSegment;

        #endregion

        #region Events

        /// <summary>
        /// Subscribers receive a new one-item list in global coordinates on each completed pick.
        /// </summary>
        public event Action<List<Vector3>> OnPickPointsCompletedEvent;

        #endregion

        #region Constructors

        public SinglePointPicker(FeatureActivationEventArgs eventArgs, ViewModelSetup input)
        {
            Graphics = eventArgs.Connection.GraphicsDrawer.OpenContext();
            _input = input;
            _picker = eventArgs.Connection.Picker;
            _pickedPoints = new List<Vector3>();
            // The input needs at least two global points; fewer makes this constructor throw.
            _tolerationSegment = new Segment3(input.GlobalPoints[0], input.GlobalPoints[1]);
        }

        #endregion

        #region Methods

        public void StartPicking(string message)
        {
            try
            {
                // Callbacks are passed by position: completion, delta, ending, then toleration.
                // Points, faces, objects and lines are all expected, so the hover can snap to any
                // of them before projection.
                var listener = _picker.StartSinglePick(
                    PickType.Point, new LocalizedString(message),
                    OnPickCompleted,
                    OnObjectPicked, OnPickEnding, OnPickTolerated);
                listener.Configuration.TolerationListenerConfiguration.Points =
                    TolerationDefinitionValue.Expected;
                listener.Configuration.TolerationListenerConfiguration.Faces = TolerationDefinitionValue.Expected;
                listener.Configuration.TolerationListenerConfiguration.Objects =
                    TolerationDefinitionValue.Expected;
                listener.Configuration.TolerationListenerConfiguration.Lines = TolerationDefinitionValue.Expected;
            }
            catch (Exception e)
            {
                this.LogError("Error in StartPicking in SinglePointPicker", e);
            }
        }

        private void OnObjectPicked(IPickerListener sender, PickDeltaEventArgs args)
        {
            try
            {
            }
            catch (Exception e)
            {
                this.LogError("Error in OnObjectPicked in SinglePointPicker", e);
            }
        }

        private void OnPickCompleted(IPickerListener sender, SinglePickCompletedEventArgs args)
        {
            try
            {
                // An interrupted completion raises nothing here, and clearing is left to
                // OnPickEnding.
                if (!args.Interrupted)
                {
                    // The behaved point is taken rather than the raw cursor position, and it is
                    // projected next.
                    var firstPoint = args.Point.BehavedPoint.Point;

                    // The picked point is projected onto the segment, so the result always lies
                    // between its two end points.
                    firstPoint = _tolerationSegment.ClosestPointTo(firstPoint);

                    // No MatrixToLocal transform is applied, so the point stays in the same global
                    // frame as GlobalPoints.
                    OnPickPointsCompletedEvent?.Invoke(new List<Vector3>() { firstPoint });
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickCompleted in SinglePointPicker", e);
            }
        }

        private void OnPickEnding(IPickerListener sender, PickerEndingEventArgs args)
        {
            try
            {
                // An interruption clears the cross and returns before the list check below.
                if (args.Interrupted)
                {
                    Graphics.Clear();
                    return;
                }

                // Nothing in this class adds to this list, so with the code shown this condition
                // is false and this branch does not run.
                if (_pickedPoints.Count >= 3)
                {
                    _pickedPoints.RemoveDuplicates(tolerance: GeometryTolerance.Graphics);

                    OnPickPointsCompletedEvent?.Invoke(_pickedPoints);
                    _picker.StopPicking();
                    Graphics.Clear();
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickEnding in SinglePointPicker", e);
            }
        }

        private void OnPickTolerated(IPickerListener sender, PickPointResolveEventArgs args)
        {
            try
            {
                // Each hover starts from an empty context, so only one cross is visible at a time.
                Graphics.Clear();

                Vector3 toleratedPoint = args.SnappedPoint.SnappedPoint.Point;
                // The preview cross is projected the same way as the final pick, so it shows where
                // the point will land.
                toleratedPoint = _tolerationSegment.ClosestPointTo(toleratedPoint);
                DrawCross(toleratedPoint);

                // The list starts empty, so in practice each hover ends here after drawing the
                // cross.
                if (_pickedPoints.Count <= 0)
                {
                    return;
                }

                // The line and measurement preview needs exactly one earlier point, which the list
                // never gets here.
                if (_pickedPoints.Count == 1)
                {
                    Segment3 segment = new Segment3(_pickedPoints.First(), toleratedPoint);
                    Graphics.DrawLine(segment, CurveType.Selected16, null, false);
                    Graphics.DrawMeasurement(segment, MeasurementEndPointSizeType.Medium, null, false);
                    DrawCross(toleratedPoint);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Draws two 25-unit segments along the input's X and Z axes from the point. There is no
        /// try/catch here, so a drawing error goes to the calling handler.
        /// </summary>
        private void DrawCross(Vector3 point)
        {
            var xAxis = new Segment3(point, _input.AxisX, 25);
            Graphics.DrawLine(xAxis, CurveType.Unknown32, null, false);
            var zAxis = new Segment3(point, _input.AxisZ, 25);
            Graphics.DrawLine(zAxis, CurveType.Unknown32, null, false);
        }

        /// <summary>
        /// Picking is not stopped when a pick completes, so the owner calls this to end it.
        /// </summary>
        public void StopPicking()
        {
            _picker.StopPicking();
        }

        #endregion
    }
}
