// Stand-in for Fusion (the Tekla Structures UI framework): see README.
// The view model of a shown view: its host, the window it is shown in, its start.

namespace Fusion
{
    public abstract class WindowViewModel : ViewModel
    {
        /// <summary>The host that showed the view; null until one does.</summary>
        public IHost Host { get; internal set; }

        /// <summary>The window the view is shown in as a dialog; null otherwise.</summary>
        public DialogWindow Window { get; internal set; }

        /// <summary>Called by the host once the view model is shown.</summary>
        protected virtual void Initialize()
        {
        }

        internal void Open(IHost host)
        {
            Host = host;
            Initialize();
        }
    }

    /// <summary>A window shown as a dialog: closing it hands its result to whoever showed it.</summary>
    public class DialogWindow
    {
        public bool IsClosed { get; private set; }

        public object Result { get; private set; }

        public void Close(object result = null)
        {
            IsClosed = true;
            Result = result;
        }
    }
}
