/// <summary>
/// Seven predefined views in the global namespace; AxonView has the value zero.
/// </summary>
public enum PredefinedViewOption
{
    AxonView,
    TopView,
    FrontView,
    LeftView,
    BackView,
    RightView,
    BottomView
}
