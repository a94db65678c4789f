using System;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.ElectraManipulators
{
    /// <summary>
    /// Represents a manipulator for handling electra.
    /// </summary>
    /// <remarks>
    /// This class is responsible for initializing and managing the negative handle point manipulator for electra.
    /// It provides methods for handling the negative handle point manipulator and updating the electra.
    /// </remarks>
    public class ElectraManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;
        private readonly ElectraMainGroup _mainGroup;
        private readonly Plane3 _baseLine;
        private readonly Segment3 _globalLine;

        /// <summary>
        /// Initializes a new instance of the ElectraManipulator class.
        /// </summary>
        /// <param name="input">The view model <see cref="ViewModelSetup"/>.</param>
        /// <param name="mainGroup">The electraData <see cref="ElectraMainGroup"/>.</param>
        public ElectraManipulator(ViewModelSetup input, ElectraMainGroup mainGroup)
            : base(null)
        {
            _input = input;
            _mainGroup = mainGroup;
            // A plane through the first panel point with normal AxisY; dragged locations are
            // projected onto it, which removes any offset along AxisY.
            _baseLine = new Plane3(input.AxisY, _input.GlobalPoints[0]);
            // The segment between the first two global points is the panel's base edge; the
            // snapping limiter below keeps the handle near it.
            _globalLine = new Segment3(_input.GlobalPoints[0], _input.GlobalPoints[1]);
        }

        /// <summary>
        /// Called when the manipulator is initialized.<br/>
        /// </summary>
        protected override void OnInitialize()
        {
            try
            {
                Vector3 negativePoint = _mainGroup.Location.Transform(_input.MatrixToGlobal);
                this.CreateNegativeHandlePoint(negativePoint);
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnInitialize in ElectraManipulator", exc);
            }
        }

        private void CreateNegativeHandlePoint(Vector3 point)
        {
            try
            {
                // Drag, select and delete events are hooked up here, so this handle can move or
                // remove the group, unlike the box and detail handles.
                IPointHandle handle = this.HandleInteractor.CreatePointHandle(point, HandleLocationType.BottomLeftFront, HandleTargetType.RepresentationBoundingValue, HandleCursorType.Grab);
                handle.Visible = true;
                handle.DragConfiguration.DrawDragDistance = true;
                handle.DragConfiguration.DrawTolerationBehavior = true;
                // Confines the drag to a tolerance around the base segment, so the group can only
                // slide along the panel edge.
                handle.DragConfiguration.Snapping.Limiter = new SegmentTolerationLimiter(_globalLine);
                handle.Events.DragEnded += this.OnNegativeHandleDragEnded;
                handle.Events.SelectedChanged += this.OnPointHandleSelected;
                handle.Events.DeleteRequested += this.OnDeleteRequested;
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnInitialize in ElectraManipulator", exc);
            }
        }


        private bool OnDeleteRequested(IHandle sender, HandleEventArgs eventArgs)
        {
            try
            {
                if (sender is IPointHandle handle)
                {
                    // The group is removed by the reference held in this manipulator, so it must
                    // be the same object instance that is stored in ElectraGroups.
                    _input.ViewModel.General.ElectraGroups.Remove(_mainGroup);
                    _input.UpdatePlugin();
                    // Returning true reports the delete as handled; false is returned when the
                    // sender is not a point handle or an exception occurs.
                    return true;
                }
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnDeleteRequested in ElectraManipulator", exc);
            }

            return false;
        }

        private void OnPointHandleSelected(IHandle sender, HandleSelectionEventArgs eventargs)
        {
            try
            {
                if (sender is IPointHandle handle)
                {
                }
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnPointHandleSelected in ElectraManipulator", exc);
            }
        }

        private void OnNegativeHandleDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
        {
            try
            {
                if (sender is IPointHandle handle)
                {
                    // Finds the index of the group to adjust
                    var mainGroupIndex = _input.ViewModel.General.ElectraGroups.IndexOf(_mainGroup);
                    
                    // Finds the local position from dragging the handle
                    Vector3 localPoint = DistancePlane3.ClosestPointTo(_baseLine, handle.Location);
                    
                    // Assign the new location to the electra group
                    _input.ViewModel.General.ElectraGroups[mainGroupIndex].Location = localPoint.Transform(_input.MatrixToLocal);
                    
                    // Final call to update the plugin
                    _input.UpdatePlugin();
                }
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnNegativeHandleDragEnded in ElectraManipulator", exc);
            }
        }
    }
}
