/*
 * Adds one segment handle spanning the component's two input points. When a drag of the handle
 * ends, both points of the plugin input are rewritten from the segment's moved ends.
 */
using TimberFrame.Framework.BaseDirectModification.SingleManipulators;
using TimberFrame.Framework.BaseDirectModification.Setup.Inputs;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace TimberFrame.Framework.BaseDirectModification.ManipulatorSets.TwoPointSet
{
    public class PluginSegmentHandle : TwoPointPluginSetup
    {
        /// <summary>
        /// The segment is built after the base constructor has run, so StartPoint and EndPoint are
        /// already set. Every call to Create reuses this same segment.
        /// </summary>
        private readonly Segment3 _segment;

        public PluginSegmentHandle(Component component, FeatureActivationEventArgs eventArgs) : base(component, eventArgs)
        {
            _segment = new(StartPoint, EndPoint);
        }

        public void Create()
        {
            CreateSegmentHandle();
        }

        private void CreateSegmentHandle()
        {
            SingleSegmentHandle segmentHandle = new(_segment);
            segmentHandle.OnDragEndedEvent += sender =>
            {
                ComponentInput input = new();
                input.AddTwoInputPositions(sender.StartPoint.ToPoint(), sender.EndPoint.ToPoint());
                UpdatePlugin(input);
            };
            EventArgs.Connection.ManipulatorManager.Attach(segmentHandle);
        }
    }
}
