using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models;
using Britemex.Logger.BaseLogger.Extensions;
using System;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.ElectraManipulators
{
    /// <summary>
    /// Represents a manipulator for handling electra boxes.
    /// </summary>
    /// <remarks>
    /// This class is responsible for initializing and managing the negative handle point manipulator for an electra box.
    /// It provides a method for creating the negative handle point.
    /// </remarks>
    public class ElectraBoxManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;
        private readonly ElectraBox _electraBox;

        /// <summary>
        /// Initializes a new instance of the ElectraBoxManipulator class.
        /// </summary>
        /// <param name="input">The view model <see cref="ViewModelSetup"/>.</param>
        /// <param name="electraBox">The electraBox <see cref="ElectraBox"/>.</param>
        public ElectraBoxManipulator(ViewModelSetup input, ElectraBox electraBox)
            : base(null)
        {
            _input = input;
            _electraBox = electraBox;
        }

        /// <summary>
        /// Called when the manipulator is initialized.<br/>
        /// </summary>
        protected override void OnInitialize()
        {
            try
            {
                // The box centre is stored in panel-local coordinates and the handle needs global
                // ones.
                Tekla.Common.Geometry.Vector3 negativePoint = _electraBox.CenterLocation.Transform(_input.MatrixToGlobal);
                this.CreateNegativeHandlePoint(negativePoint);
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnInitialize in ElectraBoxManipulator", exc);
            }
        }

        private void CreateNegativeHandlePoint(Tekla.Common.Geometry.Vector3 point)
        {
            try
            {
                // This handle only marks the box position: no drag or delete events are attached,
                // so dragging it writes nothing back to the panel.
                IPointHandle handle = this.HandleInteractor.CreatePointHandle(point, HandleLocationType.BottomLeftBack, HandleTargetType.RepresentationBoundingValue, HandleCursorType.Grab);
                handle.Visible = true;
                handle.DragConfiguration.DrawDragDistance = true;
                handle.DragConfiguration.DrawTolerationBehavior = true;
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnInitialize in ElectraBoxManipulator", exc);
            }
        }
    }
}
