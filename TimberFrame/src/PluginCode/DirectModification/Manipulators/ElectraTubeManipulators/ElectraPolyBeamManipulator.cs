using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseDirectModification.ManipulatorSets.PolygonManipulators;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.ElectraTubeManipulators
{
    /// <summary>
    /// Represents a manipulator for handling electra random poly beam.
    /// </summary>
    /// <remarks>
    /// This class is responsible for initializing and managing the polygon manipulators for electra random poly beam.
    /// It provides methods for updating the contour of the poly beam.
    /// </remarks>
    public class ElectraPolyBeamManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;
        private readonly ElectraRandomTubeQ _randomPolyBeam;

        /// <summary>
        /// Initializes a new instance of the ElectraPolyBeamManipulator class.
        /// </summary>
        /// <param name="input">The view model <see cref="ViewModelSetup"/>.</param>
        /// <param name="randomPolyBeam">The electra <see cref="ElectraRandomTubeQ"/>.</param>
        public ElectraPolyBeamManipulator(ViewModelSetup input, ElectraRandomTubeQ randomPolyBeam)
            : base(null)
        {
            _input = input;
            _randomPolyBeam = randomPolyBeam;
        }

        /// <summary>
        /// Called when the manipulator is initialized.<br/>
        /// </summary>
        protected override void OnInitialize()
        {
            try
            {
                // Handles work in global model coordinates, so the stored local points are mapped
                // out with MatrixToGlobal; UpdateContour maps them back with MatrixToLocal, and
                // the two must stay inverse or each edit would shift the outline.
                List<Vector3> localPointGlobal = _randomPolyBeam.Points.Select(s => s.Transform(_input.MatrixToGlobal)).ToList();

                // Two manipulators share the same point list: this one drags edge midpoints and
                // the next drags vertices, so either kind of edit reshapes the same contour.
                var polyPolygon = new PolygonMidPointManipulator(localPointGlobal, false);
                // The whole new point list replaces the stored points only when a drag completes,
                // not on every intermediate move.
                polyPolygon.OnChangeCompleted += points => { UpdateContour(points); };
                ManipulatorManager.Attach(polyPolygon);

                var polyPoint = new PolygonPointManipulator(localPointGlobal);
                polyPoint.OnChangeCompleted += points => { UpdateContour(points); };
                ManipulatorManager.Attach(polyPoint);
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnInitialize in RandomPolyBeamManipulator", exc);
            }
        }

        private void UpdateContour(List<Vector3> points)
        {
            try
            {
                // The list is replaced wholesale, so the point count may change when a midpoint
                // drag inserts a vertex; nothing here limits the number of points.
                _randomPolyBeam.Points = points.Select(s => s.Transform(_input.MatrixToLocal)).ToList();
                // Regenerates the panel from the edited view model; without it the new contour
                // would not show in the model.
                _input.UpdatePlugin();
            }
            catch (Exception exc)
            {
                this.LogError("Error in UpdateContour in RandomPolyBeamManipulator", exc);
            }
        }
    }
}
