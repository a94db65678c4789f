/*
 * Lets the user edit a random contour's outline in the model view through three polygon
 * manipulators: mid-point, corner-point and segment. The contour keeps its points in local
 * coordinates, so they are turned into global coordinates for the manipulators and back into local
 * ones whenever any manipulator completes a change, after which the plugin is asked to update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseDirectModification.ManipulatorSets.PolygonManipulators;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.RandomManipulators
{
    public class RandomContourManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;

        private readonly RandomContourQ _randomContour;

        public RandomContourManipulator(ViewModelSetup input, RandomContourQ randomContour)
        {
            _input = input;
            _randomContour = randomContour;
        }

        protected override void OnInitialize()
        {
            try
            {
                var points = _randomContour.Points.Select(s => _input.MatrixToGlobal.Transform(s)).ToList();
                var updatedPointsCount = _randomContour.Points.Count;

                // All three manipulators get the same list instance and the same callback, so an
                // edit finished in any of them takes the same path into UpdateContour.
                var midPointManipulator = new PolygonMidPointManipulator(points, true);
                midPointManipulator.OnChangeCompleted += changedPoints => { UpdateContour(changedPoints); };
                ManipulatorManager.Attach(midPointManipulator);

                var pointManipulator = new PolygonPointManipulator(points);
                pointManipulator.OnChangeCompleted += changedPoints => { UpdateContour(changedPoints); };
                ManipulatorManager.Attach(pointManipulator);

                var segmentManipulator = new PolygonSegmentManipulator(points, true);
                segmentManipulator.OnChangeCompleted += changedPoints => { UpdateContour(changedPoints); };
                ManipulatorManager.Attach(segmentManipulator);
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnInitialize in RandomContourManipulator", ex);
            }
        }

        private void UpdateContour(List<Vector3> points)
        {
            try
            {
                // The incoming list replaces the old one outright, so its length becomes the
                // contour's new point count.
                _randomContour.Points = points.Select(s => _input.MatrixToLocal.Transform(s)).ToList();
                // If the transform throws, Points stays as it was and the plugin is not updated;
                // the error is only logged.
                _input.UpdatePlugin();
            }
            catch (Exception ex)
            {
                this.LogError("Error in UpdateContour in RandomContourManipulator", ex);
            }
        }
    }
}
