/*
 * Picks a line along the setup's AxisZ across a planar polygon. StartPicking builds a face and
 * plane from the setup's global polygon points and starts a single point pick with every
 * toleration kind enabled. On hover and on the final pick, the snapped point is projected onto
 * that plane and a 50000-long segment along AxisZ is built from it. When that segment crosses the
 * face's edges exactly twice, hovering draws the crossing with a measurement. Picking instead
 * rounds the X coordinates, raises OnPickPointsCompletedEvent with one segment, and stops the
 * picker. StartPicking must run before any callback, because the callbacks use the face and plane
 * it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Pickers.RandomPickers
{
    public class StanchionPicker
    {
        private readonly ViewModelSetup _input;

        /// <summary>
        /// Public and read-only: the context is opened once in the constructor and reused for every
        /// preview.
        /// </summary>
        public readonly IGraphicsContext Graphics;

        private readonly IPickerService _picker;


        /// <summary>
        /// Set by StartPicking and used by both callbacks to project points and find edge
        /// crossings.
        /// </summary>
        private Plane3 _basePlane;

        private Face3 _baseFace;


        public event Action<List<Segment3>> OnPickPointsCompletedEvent;


        public StanchionPicker(FeatureActivationEventArgs eventArgs, ViewModelSetup input)
        {
            Graphics = eventArgs.Connection.GraphicsDrawer.OpenContext();
            _input = input;
            _picker = eventArgs.Connection.Picker;
        }


        public void StartPicking(string message)
        {
            try
            {
                var globalPts = _input.GlobalPolygonPoints;
                // The face's Plane becomes the surface that picked points are projected onto, and
                // its edges are the boundary tested for crossings.
                _baseFace = new Face3(globalPts);
                _basePlane = _baseFace.Plane;

                // The callbacks are positional: OnPointPicked handles completion, OnPickEnding
                // takes the PickDeltaEventArgs slot, OnPickUndone the PickerEndingEventArgs slot,
                // and OnPickTolerated handles hover.
                IPickerListener pickerService = _picker.StartSinglePick(PickType.Points, new LocalizedString(message), OnPointPicked, OnPickEnding, OnPickUndone, OnPickTolerated);
                // All toleration kinds are on, so the cursor can snap to points, faces, objects or
                // lines before the point is projected.
                pickerService.Configuration.TolerationListenerConfiguration.Points = TolerationDefinitionValue.Enabled;
                pickerService.Configuration.TolerationListenerConfiguration.Faces = TolerationDefinitionValue.Enabled;
                pickerService.Configuration.TolerationListenerConfiguration.Objects = TolerationDefinitionValue.Enabled;
                pickerService.Configuration.TolerationListenerConfiguration.Lines = TolerationDefinitionValue.Enabled;
            }
            catch (Exception ex)
            {
                this.LogError("Error in StartPicking in StanchionPicker", ex);
            }
        }
        private void OnPickUndone(IPickerListener sender, PickerEndingEventArgs args)
        {
            try
            {

            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPickUndone in StanchionPicker", ex);
            }
        }
        private void OnPickEnding(IPickerListener sender, PickDeltaEventArgs args)
        {
            try
            {

            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPickEnding in StanchionPicker", ex);
            }
        }
        private void OnPointPicked(IPickerListener sender, SinglePickCompletedEventArgs args)
        {
            try
            {
                Graphics.Clear();
                // The snapped point is used, so snapping to model geometry decides where the line
                // is placed on the polygon.
                Vector3 point = args.Point.SnappedPoint.Point;

                // Projecting onto the base plane puts the point in the polygon's plane before the
                // segment is built.
                Vector3 closestPoint = Tekla.Common.Geometry.DistancePlane3.ClosestPointTo(_basePlane, point);
                Segment3 segment = new Segment3(closestPoint, _input.AxisZ, 50000);
                List<Vector3> ints = segment.IntersectionPointsWith(_baseFace.GetEdgeSegments()).ToList();

                // Exactly two crossings are required. Any other count, such as 0 when the segment
                // misses the face or 4 across a notched outline, ignores the pick and leaves the
                // picker running.
                if (ints.Count == 2)
                {
                    Vector3 pt1 = ints[0];
                    Vector3 pt2 = ints[1];

                    // Only the X coordinate of each end is rounded, with the Round extension; Y
                    // and Z are kept as computed.
                    pt1.X = pt1.X.Round();
                    pt2.X = pt2.X.Round();

                    Segment3 seg = new Segment3(pt1, pt2);
                    // The event is raised before StopPicking, and the list always holds a single
                    // segment.
                    OnPickPointsCompletedEvent?.Invoke(new List<Segment3> { seg });
                    _picker.StopPicking();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPointPicked in StanchionPicker", ex);
            }
        }
        private void OnPickTolerated(IPickerListener sender, PickPointResolveEventArgs args)
        {
            try
            {
                // Clearing first means only the latest hover preview stays on screen.
                Graphics.Clear();
                Vector3 point = args.SnappedPoint.SnappedPoint.Point;

                Vector3 closestPoint = Tekla.Common.Geometry.DistancePlane3.ClosestPointTo(_basePlane, point);
                Segment3 segment = new Segment3(closestPoint, _input.AxisZ, 50000);
                List<Vector3> ints = segment.IntersectionPointsWith(_baseFace.GetEdgeSegments()).ToList();

                if (ints.Count == 2)
                {
                    // The preview uses the unrounded crossings, so its X can differ slightly from
                    // the segment that a pick produces.
                    Segment3 seg = ints.ToSegment();

                    // When the crossing count is not two, nothing is drawn after the clear, so the
                    // preview disappears.
                    Graphics.DrawLine(seg, CurveType.SharpGraphic);
                    AdvancedGraphicFactory.DrawMeasurement(Graphics, seg, MeasurementEndPointSizeType.Small);
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPickTolerated in StanchionPicker", ex);
            }
        }
        private void DrawCross(Vector3 point)
        {
            Tekla.Common.Geometry.Segment3 segmentX = new Tekla.Common.Geometry.Segment3(point, _input.AxisX, 25);
            Graphics.DrawLine(segmentX, CurveType.SolidGraphicDepth, null, false);
            Tekla.Common.Geometry.Segment3 segmentZ = new Tekla.Common.Geometry.Segment3(point, _input.AxisZ, 25);
            Graphics.DrawLine(segmentZ, CurveType.SolidGraphicDepth, null, false);
        }


        /// <summary>
        /// Lets the owner end the pick without a completed point. No event is raised, and Graphics
        /// is not cleared here.
        /// </summary>
        public void StopPicking()
        {
            _picker.StopPicking();
        }

    }
}
