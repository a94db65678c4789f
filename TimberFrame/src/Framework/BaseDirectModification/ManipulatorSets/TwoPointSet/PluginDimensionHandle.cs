/*
 * Adds a dimension handle spanning the component's two input points and writes edits back to the
 * plugin. The handle is built from the inherited start point, end point and Z axis. When it
 * reports a change, both of its current end locations become a fresh two-point input that is
 * passed to UpdatePlugin.
 */
using TimberFrame.Framework.BaseDirectModification.SingleManipulators;
using TimberFrame.Framework.BaseDirectModification.Setup.Inputs;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Vector3 = Tekla.Common.Geometry.Vector3;

namespace TimberFrame.Framework.BaseDirectModification.ManipulatorSets.TwoPointSet
{
    public class PluginDimensionHandle(Component component, FeatureActivationEventArgs eventArgs) : TwoPointPluginSetup(component, eventArgs)
    {
        public void Create()
        {
            CreateDimensionHandle();
        }

        private void CreateDimensionHandle()
        {
            SingleDimensionHandle dimensionHandle = new(StartPoint, EndPoint, AxisZ);
            dimensionHandle.OnDimensionChanged += sender =>
            {
                ComponentInput input = new();
                input.AddTwoInputPositions(sender.StartPoint.Location.ToPoint(), sender.EndPoint.Location.ToPoint());
                UpdatePlugin(input);
            };
            // The handle reacts to the user only after it is attached to the connection's
            // manipulator manager.
            EventArgs.Connection.ManipulatorManager.Attach(dimensionHandle);
        }
    }
}
