// Stand-in for Fusion (the Tekla Structures UI framework): see README.
// A feature the host loads; its [PublishedMethod] methods can be reached through IHost.Invoke.
namespace Fusion
{
    public class Feature
    {
        /// <summary>The host that loaded the feature; null until one does.</summary>
        public IHost Host { get; internal set; }
    }
}
