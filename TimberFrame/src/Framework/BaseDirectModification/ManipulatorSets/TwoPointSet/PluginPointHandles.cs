/*
 * Places one draggable point handle on each of the component's two input points and rewrites the
 * plugin input when a drag ends. Each handle replaces only its own end: the dragged location is
 * paired with the inherited position of the other point. This keeps the start first and the end
 * second in the new input. Tool requests from the two handles are passed out through separate
 * start and end callbacks.
 */
using TimberFrame.Framework.BaseDirectModification.SingleManipulators;
using TimberFrame.Framework.BaseDirectModification.Setup.Inputs;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Controls;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using System;
using Vector3 = Tekla.Common.Geometry.Vector3;

namespace TimberFrame.Framework.BaseDirectModification.ManipulatorSets.TwoPointSet
{
    public class PluginPointHandles(Component component, FeatureActivationEventArgs eventArgs) : TwoPointPluginSetup(component, eventArgs)
    {
        /// <summary>
        /// Each callback supplies the controls a handle shows when it asks for tools. If the
        /// callback is unset, the request returns null.
        /// </summary>
        public Func<IControlsGroup> OnStartToolsRequested;
        public Func<IControlsGroup> OnEndToolsRequested;

        public void Create()
        {
            CreateStartPointHandle();
            CreateEndPointHandle();
        }

        private void CreateStartPointHandle()
        {
            SinglePointHandle pointHandle = new(StartPoint);
            pointHandle.OnDragEndedEvent += sender =>
            {
                ComponentInput input = new();
                input.AddTwoInputPositions(sender.Location.ToPoint(), EndPoint.ToPoint());
                UpdatePlugin(input);
            };
            pointHandle.OnToolsRequested += () => OnStartToolsRequested?.Invoke();
            EventArgs.Connection.ManipulatorManager.Attach(pointHandle);
        }

        private void CreateEndPointHandle()
        {
            SinglePointHandle pointHandle = new(EndPoint);
            pointHandle.OnDragEndedEvent += sender =>
            {
                ComponentInput input = new();
                input.AddTwoInputPositions(StartPoint.ToPoint(), sender.Location.ToPoint());
                UpdatePlugin(input);
            };
            pointHandle.OnToolsRequested += () => OnEndToolsRequested?.Invoke();
            EventArgs.Connection.ManipulatorManager.Attach(pointHandle);
        }
    }
}
