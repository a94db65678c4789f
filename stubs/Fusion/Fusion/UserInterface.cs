// Stand-in for Fusion (the Tekla Structures UI framework): see README.
// The host's user interface: modal dialogs. Nobody sits at the screen here, so the caller acts for
// the user: DialogShown gets the dialog's view model while it is shown and calls its commands.
using System;

namespace Fusion
{
    public class UserInterface
    {
        private readonly Host _host;

        internal UserInterface(Host host)
        {
            _host = host;
        }

        /// <summary>Raised while a dialog is shown, with its view model: what the user does in it.</summary>
        public event Action<WindowViewModel> DialogShown;

        /// <summary>
        /// Shows the published view as a dialog: its view model is made from the parameter, the user
        /// acts, and the result the window was closed with is returned (null when it was not closed).
        /// </summary>
        public object ShowDialog(string viewName, object parameter)
        {
            var viewModel = _host.Show(viewName, parameter) as WindowViewModel;
            if (viewModel == null)
            {
                return null;
            }

            viewModel.Window = new DialogWindow();
            try
            {
                DialogShown?.Invoke(viewModel);
            }
            finally
            {
                _host.Close(viewModel);
            }

            return viewModel.Window.Result;
        }

        /// <summary>Raised when a window is shown (not modal), with its view model.</summary>
        public event Action<ViewModel> WindowShown;

        /// <summary>Shows the published view in a window of its own (not modal): its view model is made from the parameter.</summary>
        public IWindowController ShowWindow(string viewName, object parameter)
        {
            var viewModel = _host.Show(viewName, parameter);
            if (viewModel != null)
            {
                WindowShown?.Invoke(viewModel);
            }

            return new WindowController(viewModel != null);
        }

        private class WindowController : IWindowController
        {
            public WindowController(bool isOpen)
            {
                IsOpen = isOpen;
            }

            public bool IsOpen { get; }

            /// <summary>Nothing to bring forward: no window is drawn here.</summary>
            public void BringToTop()
            {
            }
        }
    }

    /// <summary>A window the host shows.</summary>
    public interface IWindowController
    {
        bool IsOpen { get; }

        void BringToTop();
    }
}
