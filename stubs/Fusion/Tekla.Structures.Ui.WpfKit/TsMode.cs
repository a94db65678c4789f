// Stand-in for Tekla.Structures.Ui.WpfKit (the host's WPF kit), kept in the Fusion stand-in: see README.
namespace Tekla.Structures.Ui.WpfKit.Features
{
    /// <summary>The mode the host program runs in; the host tells features when it changes.</summary>
    public enum TsMode
    {
        Modeling,
        Operative,
    }
}
