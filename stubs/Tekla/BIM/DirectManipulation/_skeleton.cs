namespace Tekla.BIM.DirectManipulation.Services.Manipulators
{
    public partial class Manipulator { }
    public partial class DimensionManipulatorBase { }
    public enum DimensionInputDirection { }
}
namespace Tekla.BIM.DirectManipulation.Features
{
    public partial class FeatureActivationEventArgs { }
    public partial class DirectManipulationFeature { }
    public partial class ObjectTypeDescription { }
    public partial class ActivationDefinitionCollection<T> { }
    public partial class FeatureActivationDefinition { }
}
namespace Tekla.BIM.DirectManipulation.Services.Graphics
{
    public partial interface IGraphicsContext { }
    public partial class ViewDependentGraphic { }
    public partial interface IGraphicsViewInfo { }
    public partial interface IViewGraphicsContext { }
    public enum ViewUpdateReason { }
    public enum CurveType { }
    public enum FaceType { }
}
namespace Tekla.BIM.DirectManipulation.Services.Interaction
{
    public partial interface ITranslationHandle { }
    public partial interface IHandle { }
    public partial interface ISegmentHandle { }
    public partial class HandleDragEndedEventArgs { }
    public partial class HandleEventArgs { }
    public partial class HandleSelectionEventArgs { }
    public partial class HandleDragEventArgs { }
    public partial class HandleStateEventArgs { }
}
namespace Tekla.BIM.DirectManipulation.Services.Picking
{
    public partial interface IPickerService { }
    public partial interface IPickerListener { }
    public partial class PickerEndingEventArgs { }
    public partial class PickPointResolveEventArgs { }
    public partial class PickDeltaEventArgs { }
    public partial class PickEventArgs { }
    public partial class SinglePickCompletedEventArgs { }
    public enum PickType { }
}
namespace Tekla.BIM.DirectManipulation.Services.Controls
{
    public partial interface IControlsGroup { }
    public partial class ControlBase { }
}
namespace Tekla.BIM.DirectManipulation.Services.Session
{
    public partial interface ISession { }
}
namespace Tekla.BIM.DirectManipulation.Services.Toleration
{
    public enum SnapStepType { }
}
