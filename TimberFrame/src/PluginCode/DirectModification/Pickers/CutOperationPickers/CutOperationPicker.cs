/*
 * Runs a three-point pick through ThreePointPicker and passes on the picked points. Create builds
 * the picker from the stored setup and its EventArgs, then subscribes a handler that stops picking
 * and raises OnPickPointsCompletedEvent with the point list. Finally it starts picking with a
 * prompt. Any error during setup is logged.
 */
using Tekla.BIM.DirectManipulation.Features;
using TimberFrame.PluginCode.DirectModification.Base;
using Britemex.Logger.BaseLogger.Extensions;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using System;

namespace TimberFrame.PluginCode.DirectModification.Pickers.CutOperationPickers
{
    public class CutOperationPicker
    {
        private readonly ViewModelSetup _input;

        public event Action<List<Vector3>> OnPickPointsCompletedEvent;

        public CutOperationPicker(ViewModelSetup input)
        {
            _input = input;
        }

        public void Create()
        {
            try
            {
                ThreePointPicker twoPointZonePicker = new ThreePointPicker(_input.EventArgs, _input);
                twoPointZonePicker.OnPickPointsCompletedEvent += (List<Vector3> pickedPoints) =>
                {
                    // Stopping comes before the event, so the pick session has already ended when
                    // subscribers receive the points.
                    twoPointZonePicker.StopPicking();
                    OnPickPointsCompletedEvent?.Invoke(pickedPoints);
                };
                twoPointZonePicker.StartPicking("Kies 3 punten om de snijlijn te definieren.");
            }
            catch (Exception ex)
            {
                this.LogError("Error in Create in CutOperationPicker", ex);
            }
        }
    }
}
