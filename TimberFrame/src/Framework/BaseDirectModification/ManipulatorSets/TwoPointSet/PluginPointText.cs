/*
 * Draws the labels "Start" and "End" at the first and second global points of the setup. It draws
 * into a graphics context that is opened when the object is constructed. Create reads indices 0
 * and 1 of GlobalPoints, so the setup must hold at least two points.
 */
using TimberFrame.PluginCode.DirectModification.Base;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Graphics;

namespace TimberFrame.Framework.BaseDirectModification.ManipulatorSets.TwoPointSet
{
    public class PluginPointText(ViewModelSetup setup, FeatureActivationEventArgs eventArgs)
    {
        private readonly IGraphicsContext _graphics = eventArgs.Connection.GraphicsDrawer.OpenContext();

        public void Create()
        {
            CreateStartPointHandle();
            CreateEndPointHandle();
        }

        private void CreateStartPointHandle()
        {
            _graphics.DrawText("Start", setup.GlobalPoints[0]);
        }

        private void CreateEndPointHandle()
        {
            _graphics.DrawText("End", setup.GlobalPoints[1]);
        }
    }
}
