/*
 * Lets the user reshape a contour plate's outline in the model view through three polygon
 * manipulators: mid-point, corner point and segment. The plate stores its points in a local frame.
 * They are converted to global coordinates once, at initialization. When any child manipulator
 * completes an edit, it reports a whole new point list. That list is converted back through
 * MatrixToLocal, replaces the plate's points, and is followed by a plugin update. The mid-point
 * and segment manipulators get true as their second argument, where the poly beam counterpart
 * passes false.
 */
using System;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using TimberFrame.Framework.BaseDirectModification.ManipulatorSets.PolygonManipulators;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.DirectModification.Base;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.BooleanManipulators
{
    public class BooleanContourManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;
        private readonly ContourPlateQ _randomContour;

        public BooleanContourManipulator(ViewModelSetup input, ContourPlateQ randomContour) : base(null)
        {
            _input = input;
            _randomContour = randomContour;
        }

        protected override void OnInitialize()
        {
            try
            {
                // The same list instance is passed to all three child manipulators, and it is
                // built only here, not rebuilt after later edits.
                var globalPoints = _randomContour.Points.Select(s => _input.MatrixToGlobal.Transform(s)).ToList();

                var midPointManipulator = new PolygonMidPointManipulator(globalPoints, true);
                // All three subscriptions go to one handler, so the plate always receives the
                // complete list from whichever manipulator finished.
                midPointManipulator.OnChangeCompleted += (points) => { UpdateContour(points); };
                ManipulatorManager.Attach(midPointManipulator);

                var pointManipulator = new PolygonPointManipulator(globalPoints);
                pointManipulator.OnChangeCompleted += (points) => { UpdateContour(points); };
                ManipulatorManager.Attach(pointManipulator);

                var segmentManipulator = new PolygonSegmentManipulator(globalPoints, true);
                segmentManipulator.OnChangeCompleted += (points) => { UpdateContour(points); };
                ManipulatorManager.Attach(segmentManipulator);
            }
            catch (Exception e)
            {
                // Exceptions are logged, not rethrown, so a failure part-way leaves the
                // manipulators attached before it in place.
                this.LogError("Error in OnInitialize in BooleanContourManipulator", e);
            }
        }

        private void UpdateContour(System.Collections.Generic.List<Tekla.Common.Geometry.Vector3> points)
        {
            try
            {
                // The incoming list replaces the plate's points wholesale rather than being
                // merged. UpdatePlugin runs only if the transform and assignment did not throw.
                _randomContour.Points = points.Select(s => _input.MatrixToLocal.Transform(s)).ToList();
                _input.UpdatePlugin();
            }
            catch (Exception e)
            {
                this.LogError("Error in UpdateContour in BooleanContourManipulator", e);
            }
        }
    }
}
