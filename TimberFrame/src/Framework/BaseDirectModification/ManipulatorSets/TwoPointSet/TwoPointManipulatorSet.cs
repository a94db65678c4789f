/*
 * Rebuilds the full set of two-point editing handles for a component. Create first clears the
 * connection's manipulator manager and handle interactor, so repeated calls do not stack handles
 * on top of earlier ones. It then adds point handles, a segment handle and a dimension handle.
 * Each is built from the same component and the same activation arguments.
 */
using Tekla.BIM.DirectManipulation.Features;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseDirectModification.Setup.Inputs;

namespace TimberFrame.Framework.BaseDirectModification.ManipulatorSets.TwoPointSet
{
    public class TwoPointManipulatorSet(Component component, FeatureActivationEventArgs eventArgs) : TwoPointPluginSetup(component, eventArgs)
    {
        public void Create()
        {
            EventArgs.Connection.ManipulatorManager.Clear();
            EventArgs.Connection.HandleInteractor.Clear();
            PluginPointHandles pointHandles = new(Component, EventArgs);
            pointHandles.Create();
            PluginSegmentHandle segmentHandle = new(Component, EventArgs);
            segmentHandle.Create();
            PluginDimensionHandle dimensionHandle = new(Component, EventArgs);
            dimensionHandle.Create();
        }
    }
}
