/*
 * Pairs a Tekla catalog ComponentItem with a Setting string; both are read-write.
 */
using Tekla.Structures.Catalogs;

namespace TimberFrame.Framework.BaseFramework.Interfaces
{
    public interface IBritemexCustomComponent
    {
        ComponentItem Component { get; set; }
        string Setting { get; set; }
    }
}
