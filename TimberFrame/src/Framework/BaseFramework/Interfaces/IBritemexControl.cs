namespace TimberFrame.Framework.BaseFramework.Interfaces
{
    /// <summary>Marks a dialog control of the Framework.</summary>
    public interface IBritemexControl
    {
    }
}
