/*
 * Lets the user reshape one electrical tube's path. On initialization the tube's local points are
 * turned into global coordinates and handed to a polyline manipulator set. When an edit completes,
 * the changed points are turned back into local coordinates and written onto the tube, the tube is
 * flagged as manually changed, and the plugin is asked to update. A tube with null points gets no
 * manipulator at all.
 */
using System;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseDirectModification.ManipulatorSets.PolyLineManipulators;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.ElectraTubeManipulators
{
    public class SingleTubeManipulator : Manipulator
    {
        #region---> Constructors

        public SingleTubeManipulator(ViewModelSetup input, ElectraTube singleTube) : base(null)
        {
            _input = input;
            _singleTube = singleTube;
        }

        #endregion

        #region---> Methods

        protected override void OnInitialize()
        {
            try
            {
                if (_singleTube.Points != null)
                {
                    var globalPoints = _singleTube.Points.Select(s => _input.MatrixToGlobal.Transform(s)).ToList();
                    var setup = new PolyLineManipulatorSet(_input, globalPoints);

                    // The inverse matrix undoes the global transform applied when the set was
                    // built, so the tube keeps storing local coordinates.
                    setup.OnChangeCompleted += changedPoints => {
                        var localPoints = changedPoints.Select(s => _input.MatrixToLocal.Transform(s)).ToList();
                        _singleTube.Points = localPoints;
                        _singleTube.IsManualChanged = true;
                        _input.UpdatePlugin();
                    };

                    // Attached through the connection's manager taken from the input event
                    // arguments, not through this manipulator's own manager.
                    _input.EventArgs.Connection.ManipulatorManager.Attach(setup);
                }
            }
            catch (Exception error)
            {
                this.LogError("Error in OnInitialize in SingleTubeManipulator", error);
            }
        }

        #endregion

        #region---> Properties

        private readonly ViewModelSetup _input;

        private readonly ElectraTube _singleTube;

        #endregion
    }
}
