/*
 * Lets the user edit a poly beam's point chain through mid-point, point and segment polygon
 * manipulators, following the same flow as BooleanContourManipulator. The stored local points are
 * converted to global once, at initialization. Each completed edit from any child manipulator
 * returns a full point list. That list is converted back through MatrixToLocal, replaces the poly
 * beam's points, and triggers a plugin update. Here false is passed to the mid-point and segment
 * manipulators, where the contour version passes true.
 */
using System;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseDirectModification.ManipulatorSets.PolygonManipulators;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.Framework.BaseExtensions;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.BooleanManipulators
{
    public class BooleanPolyBeamManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;
        private readonly PolyBeamQ _randomPolyBeam;

        public BooleanPolyBeamManipulator(ViewModelSetup input, PolyBeamQ randomPolyBeam) : base(null)
        {
            _input = input;
            _randomPolyBeam = randomPolyBeam;
        }

        protected override void OnInitialize()
        {
            try
            {
                // One list instance, built only here, is shared by all three child manipulators.
                var globalPoints = _randomPolyBeam.Points.Select(s => _input.MatrixToGlobal.Transform(s)).ToList();

                var midPointManipulator = new PolygonMidPointManipulator(globalPoints, false);
                // Every child manipulator reports to the same handler, so the last completed
                // edit's full list is what gets stored.
                midPointManipulator.OnChangeCompleted += (points) => { UpdateContour(points); };
                ManipulatorManager.Attach(midPointManipulator);

                var pointManipulator = new PolygonPointManipulator(globalPoints);
                pointManipulator.OnChangeCompleted += (points) => { UpdateContour(points); };
                ManipulatorManager.Attach(pointManipulator);

                var segmentManipulator = new PolygonSegmentManipulator(globalPoints, false);
                segmentManipulator.OnChangeCompleted += (points) => { UpdateContour(points); };
                ManipulatorManager.Attach(segmentManipulator);
            }
            catch (Exception e)
            {
                this.LogError("Error in OnInitialize in BooleanPolyBeamManipulator", e);
            }
        }

        private void UpdateContour(System.Collections.Generic.List<Tekla.Common.Geometry.Vector3> points)
        {
            try
            {
                // The converted list replaces the poly beam's points as a whole; UpdatePlugin is
                // skipped if the transform or assignment throws, and the error is only logged.
                _randomPolyBeam.Points = points.Select(s => _input.MatrixToLocal.Transform(s)).ToList();
                _input.UpdatePlugin();
            }
            catch (Exception e)
            {
                this.LogError("Error in UpdateContour in BooleanPolyBeamManipulator", e);
            }
        }
    }
}
