// Stand-in for Fusion (the Tekla Structures UI framework): see README.
// The host that features and view models talk to.
namespace Fusion
{
    public interface IHost
    {
    }
}
