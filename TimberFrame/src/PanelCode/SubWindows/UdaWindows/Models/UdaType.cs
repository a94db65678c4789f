/*
 * Value kinds String, Int and Double, pinned explicitly to 0, 1 and 2.
 */
namespace TimberFrame.PanelCode.SubWindows.UdaWindows.Models
{
    public enum UdaType
    {
        String = 0,
        Int = 1,
        Double = 2,
    }
}
