/*
 * Lets the user reshape a random poly beam's point path in the model view through three polygon
 * manipulators: mid-point, corner-point and segment. Stored points are local, so they go to global
 * coordinates for the manipulators and back to local when any of them completes an edit, after
 * which the plugin is asked to update.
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
    public class RandomPolyBeamManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;

        private readonly RandomPolyBeamQ _randomPolyBeam;

        public RandomPolyBeamManipulator(ViewModelSetup input, RandomPolyBeamQ randomPolyBeam)
        {
            _input = input;
            _randomPolyBeam = randomPolyBeam;
        }

        protected override void OnInitialize()
        {
            try
            {
                var points = _randomPolyBeam.Points.Select(s => _input.MatrixToGlobal.Transform(s)).ToList();
                var updatedPointsCount = _randomPolyBeam.Points.Count;

                // The mid-point and segment manipulators get false here, where the contour
                // manipulator passes true; the point manipulator takes only the list.
                var midPointManipulator = new PolygonMidPointManipulator(points, false);
                midPointManipulator.OnChangeCompleted += changedPoints => { UpdateContour(changedPoints); };
                ManipulatorManager.Attach(midPointManipulator);

                var pointManipulator = new PolygonPointManipulator(points);
                pointManipulator.OnChangeCompleted += changedPoints => { UpdateContour(changedPoints); };
                ManipulatorManager.Attach(pointManipulator);

                var segmentManipulator = new PolygonSegmentManipulator(points, false);
                // Each manipulator gets the same callback, so an edit from any of them ends in
                // UpdateContour.
                segmentManipulator.OnChangeCompleted += changedPoints => { UpdateContour(changedPoints); };
                ManipulatorManager.Attach(segmentManipulator);
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnInitialize in RandomPolyBeamManipulator", ex);
            }
        }

        private void UpdateContour(List<Vector3> points)
        {
            try
            {
                // The path is replaced as a whole, so the returned list's length becomes the new
                // point count.
                _randomPolyBeam.Points = points.Select(s => _input.MatrixToLocal.Transform(s)).ToList();
                // Points are assigned before the update; if UpdatePlugin throws, the new points
                // stay set and only the error is logged.
                _input.UpdatePlugin();
            }
            catch (Exception ex)
            {
                this.LogError("Error in UpdateContour in RandomPolyBeamManipulator", ex);
            }
        }
    }
}
