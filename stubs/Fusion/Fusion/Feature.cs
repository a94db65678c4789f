// Stand-in for Fusion (the Tekla Structures UI framework): see README.
// A feature the host loads; its [PublishedMethod] methods can be reached through IHost.Invoke.
using System.ComponentModel;

namespace Fusion
{
    public class Feature
    {
        /// <summary>The host that loaded the feature; null until one does.</summary>
        public IHost Host { get; internal set; }

        /// <summary>Called by the host once it has loaded the feature (its commands are registered here).</summary>
        public virtual void Starting(CancelEventArgs starting)
        {
        }
    }
}
