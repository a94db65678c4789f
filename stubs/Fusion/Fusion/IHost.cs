// Stand-in for Fusion (the Tekla Structures UI framework): see README.
// The host that features and view models talk to.
using System;
using System.Threading.Tasks;

namespace Fusion
{
    public interface IHost
    {
        /// <summary>
        /// Calls the published methods named like the delegate type (a message to whoever publishes
        /// it): the call gets each one as a delegate of that type.
        /// </summary>
        Task Invoke<TDelegate>(Action<TDelegate> call) where TDelegate : Delegate;

        /// <summary>As Invoke, with the answer of the last method called (the default when none is).</summary>
        Task<TResult> Invoke<TDelegate, TResult>(Func<TDelegate, TResult> call) where TDelegate : Delegate;

        /// <summary>The host's user interface (dialogs).</summary>
        UserInterface UI { get; }
    }
}
