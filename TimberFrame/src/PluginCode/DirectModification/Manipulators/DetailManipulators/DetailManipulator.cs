using System;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Models;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.DetailManipulators
{
    /// <summary>
    /// Represents a manipulator for handling detail.
    /// </summary>
    /// <remarks>
    /// This class is responsible for initializing and managing the negative handle point manipulator for detail.
    /// It provides a method for creating the negative handle point.
    /// </remarks>
    public class DetailManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;
        private readonly Detail _detail;

        /// <summary>
        /// Initializes a new instance of the DetailManipulator class.
        /// </summary>
        /// <param name="input">The view model <see cref="ViewModelSetup"/>.</param>
        /// <param name="detail">The detail <see cref="Detail"/>.</param>
        public DetailManipulator(ViewModelSetup input, Detail detail)
            : base(null)
        {
            _input = input;
            _detail = detail;
        }

        /// <summary>
        /// Called when the manipulator is initialized.<br/>
        /// </summary>
        protected override void OnInitialize()
        {
            try
            {
                // The detail location is stored in panel-local coordinates, so it is mapped to
                // global before placing the handle.
                Tekla.Common.Geometry.Vector3 negativePoint = _detail.Location.Transform(_input.MatrixToGlobal);

                this.CreateNegativeHandlePoint(_detail, negativePoint);
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnInitialize in DetailManipulator", exc);
            }
        }

        private void CreateNegativeHandlePoint(Detail opening, Tekla.Common.Geometry.Vector3 point)
        {
            try
            {
                // The handle is tagged with the detail but has no event handlers, so it only marks
                // the position.
                IPointHandle handle = this.HandleInteractor.CreatePointHandle(point, HandleLocationType.BottomLeftFront, HandleTargetType.RepresentationBoundingValue, HandleCursorType.Grab);
                handle.Tag = opening;                
                handle.Visible = true;
                handle.DragConfiguration.DrawDragDistance = true;
                handle.DragConfiguration.DrawTolerationBehavior = true;
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnInitialize in DetailManipulator", exc);
            }
        }
    }
}
