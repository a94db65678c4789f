/*
 * Builds a draggable rectangle for a non-door opening from its local center, width and height. It
 * lifts the rectangle so its top sits TopLevel above the first global point when TopLevel exceeds
 * 1. Three polygon manipulators (mid-point, corner point and segment) are attached over the same
 * four corners. Each finished edit goes through UpdateContour, which projects the points onto the
 * wall plane, converts them to local coordinates and writes width, height, center and top level
 * back before the plugin is updated. Errors are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.Framework.BaseDirectModification.ManipulatorSets.PolygonManipulators;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.OpeningManipulators
{
    /// <summary>
    /// Manipulator for contour points of the opening
    /// </summary>
    public class OpeningContourManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;
        private readonly Opening _opening;

        public OpeningContourManipulator(ViewModelSetup input, Opening opening)
        {
            _input = input;
            _opening = opening;
        }

        protected override void OnInitialize()
        {
            try
            {
                // Doors get no contour handles: the method returns before any manipulator is
                // attached.
                if(_opening.WindowType == WindowType.Door) return;

                var centerPoint = _input.MatrixToGlobal.Transform(_opening.CenterPoint);

                // Half the width is passed as the extent so the two ends flank the global center
                // along AxisX; the height is handled the same way along AxisZ.
                var segment = new Segment3(centerPoint, _input.AxisX, _opening.Width * 0.5);

                var line1 = new Segment3(segment.NegativeEnd, _input.AxisZ, _opening.Height * 0.5);
                var line2 = new Segment3(segment.PositiveEnd, _input.AxisZ, _opening.Height * 0.5);
                // Corner order is bottom-left, bottom-right, top-right, top-left. UpdateContour
                // reads width from points 0–1 and height from points 1–2, so reordering this list
                // swaps or corrupts those values.
                List<Vector3> points =
                [
                    line1.NegativeEnd,
                    line2.NegativeEnd,
                    line2.PositiveEnd,
                    line1.PositiveEnd
                ];

                // With a TopLevel of 1 or less, the rectangle keeps its center-derived height.
                // Example: base Z 0, TopLevel 2100 and a current top corner at Z 1900 give a
                // translation of 200, which lifts every corner by 200.
                if(_opening.TopLevel > 1)
                {
                    var maxZValue = points.Max(s => s.Z);
                    var baseZ = _input.GlobalPoints[0].Z;
                    var totalTop = baseZ + _opening.TopLevel;
                    var translation = totalTop - maxZValue;
                    points= points.Translate(translation * _input.AxisZ);
                }


                // All three manipulators start from the same corner list; the lambda parameter
                // shadows it and carries the edited corners.
                var manipulator1 = new PolygonMidPointManipulator(points, true);
                manipulator1.OnChangeCompleted += points =>
                {
                    UpdateContour(points);
                };
                ManipulatorManager.Attach(manipulator1);

                var manipulator = new PolygonPointManipulator(points);
                manipulator.OnChangeCompleted += points =>
                {
                    UpdateContour(points);
                };
                ManipulatorManager.Attach(manipulator);

                var manipulator2 = new PolygonSegmentManipulator(points, true);
                manipulator2.OnChangeCompleted += points =>
                {
                    UpdateContour(points);
                };
                // Dimension edits write width and height directly and skip UpdateContour, so the
                // center and top level stay as they were.
                manipulator2.OnDimensionChanged += (width, height) =>
                {
                    _opening.Width = width;
                    _opening.Height = height;
                    _input.UpdatePlugin();
                };
                ManipulatorManager.Attach(manipulator2);
            }
            catch (Exception error)
            {
                this.LogError("Error in OnInitialize in OpeningContourManipulator", error);
            }
        }

        /// <summary>
        /// Converts an edited contour back into the opening's width, height, center and top level,
        /// all in local coordinates, then rebuilds the plugin.
        /// </summary>
        private void UpdateContour(List<Vector3> points)
        {
            try
            {
                // The plane passes through the first global point with AxisY as its normal, so any
                // drift off the wall plane during dragging is removed before measuring.
                var basePlane = new Plane3(_input.AxisY, _input.GlobalPoints[0]);

                var projectedPoints = points.Select(s => basePlane.ClosestPointTo(s)).ToList();

                var localPoints = projectedPoints.Select(s => _input.MatrixToLocal.Transform(s)).ToList();
                // This needs at least three points in the corner order built in OnInitialize; both
                // sizes are rounded to whole units.
                var width = localPoints[0].DistanceTo(localPoints[1]).Round(0);
                var height = localPoints[1].DistanceTo(localPoints[2]).Round(0);

                _opening.Width = width;
                _opening.Height = height;
                _opening.CenterPoint = localPoints.GetCentroid();
                // The top level becomes the highest local Z of the corners.
                _opening.TopLevel = localPoints.Max(s => s.Z).Round(0);
                _input.UpdatePlugin();
            }
            catch (Exception error)
            {
                this.LogError("Error in UpdateContour in OpeningContourManipulator", error);
            }
        }
    }
}
