/*
 * Attaches three polygon editing sets to the frame outline: midpoint, corner point and segment
 * manipulators. All three start from the same global polygon points and send their completed edits
 * to one handler. That handler rebuilds the component input from the two stored global input
 * points plus the edited polygon. When the polygon has exactly three points it also recomputes the
 * frame height. It then saves the view model to the database and asks the plugin to update with
 * the new input.
 */
using System;
using System.Collections.Generic;
using TimberFrame.Framework.BaseDirectModification.ManipulatorSets.PolygonManipulators;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;
using TimberFrame.PluginCode.DirectModification.Base;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using Polygon = Tekla.Structures.Model.Polygon;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.FrameManipulators
{
    /// <summary>
    /// Represents a manipulator for modifying frame objects in direct modification.
    /// </summary>
    public class FrameManipulator : Tekla.BIM.DirectManipulation.Services.Manipulators.Manipulator
    {
        /// <inheritdoc />
        public FrameManipulator(ViewModelSetup input) : base(null)
        {
            _input = input;
        }

        /// <inheritdoc />
        protected override void OnInitialize()
        {
            try
            {
                // The same list is passed to all three sets, and each set reports its own changed
                // point list on completion.
                var globalPoints = _input.GlobalPolygonPoints;
                var midPointSet = new PolygonMidPointManipulator(globalPoints, true);
                midPointSet.OnChangeCompleted += points => {
                    UpdateContour(points);
                };
                ManipulatorManager.Attach(midPointSet);

                var polyLineSet = new PolygonPointManipulator(globalPoints);
                polyLineSet.OnChangeCompleted += points => {
                    UpdateContour(points);
                };
                ManipulatorManager.Attach(polyLineSet);

                var segmentSet = new PolygonSegmentManipulator(globalPoints, true);
                segmentSet.OnChangeCompleted += points => {
                    UpdateContour(points);
                };
                ManipulatorManager.Attach(segmentSet);
            }
            catch (Exception error)
            {
                this.LogError("Error in OnInitialize in FrameManipulator", error);
            }
        }

        /// <summary>
        /// Builds a fresh ComponentInput in two steps: the two stored input points are added first,
        /// then a polygon built from the edited points.
        /// </summary>
        private void UpdateContour(List<Tekla.Common.Geometry.Vector3> points)
        {
            try
            {
                var setup = new ComponentInput();
                var globalPoints = points;
                // The two input positions are taken unchanged from the setup, so an edit only
                // alters the polygon part of the input.
                setup.AddTwoInputPositions(
                    _input.GlobalPoints[0].ToPoint(),
                    _input.GlobalPoints[1].ToPoint()
                );
                var polygon = new Polygon
                {
                    Points = globalPoints.ToPointArrayList()
                };
                setup.AddInputPolygon(polygon);

                // With three points the third is read as the top: height is its distance to the
                // line through the two input points, extended by 100000 so that a third point
                // lying beyond the segment ends is still measured square to that line. For
                // example, inputs (0,0,0) and (1000,0,0) with a third point (500,0,2400) give a
                // height of 2400.
                if (globalPoints.Count == 3)
                {
                    var line = new Tekla.Common.Geometry.Segment3(_input.GlobalPoints[0], _input.GlobalPoints[1]).Extend(100000);
                    _input.ViewModel.General.Frame.Height = line.DistanceTo(globalPoints[2]).Round(0);
                }

                // The view model, including any new height, is saved before the plugin is updated
                // with the rebuilt input.
                DatabaseExtensions.UpdateDatabase(_input.Component, _input.ViewModel);
                _input.UpdatePlugin(setup);
            }
            catch (Exception error)
            {
                this.LogError("Error in UpdateContour in FrameManipulator", error);
            }
        }

        private readonly ViewModelSetup _input;
    }
}
