/*
 * Registers two Tekla model commands at startup, each opening its own Fusion-hosted window, and
 * publishes the views that supply those windows' view models. Starting builds each command with a
 * callback to OpenWindow or OpenDetailWindow. Those methods call Host.UI.ShowWindow with the same
 * name string that is declared on the matching PublishedView method, which returns a fresh view
 * model. Each window keeps its controller in its own field, so a repeated command raises the open
 * window instead of opening a second copy.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Fusion;
using Tekla.Structures.Ui.WpfKit;
using Tekla.Structures.Ui.WpfKit.Commands;
using TimberFrame.DashboardCode.Windows.DrawingDetailWindows;
using TimberFrame.DashboardCode.Controls;

namespace TimberFrame.DashboardCode
{
    [SharedResources("Resources/Icons.xaml")]
    [LocalizedResources("Locales/nl-NL.xaml", Culture = "nl-NL")]
    public class StartUpFeature : Feature
    {
        #region Constants
        private const string VIEW_NAME = "BritemexTimberFrameDashboard";

        /// <summary>The detail-drawing window: its command name and the key of its published view.</summary>
        private const string DETAIL_VIEW_NAME = "Britemex.Timber.Dashboard.Windows.DrawingDetailWindow";
        #endregion
        #region Methods

        /// <summary>
        /// Signature of the host method called through Host.Invoke to register a command; the bool
        /// it returns is discarded.
        /// </summary>
        private delegate bool CommandRepository_TryAddCommand(TsCommand command);

        /// <inheritdoc />
        public override void Starting(CancelEventArgs starting)
        {
            // Any exception during registration is swallowed, so a failure leaves one or both
            // commands unregistered with no message or log entry.
            try
            {
                // The command is available in model mode, and its callback ignores the argument it
                // receives.
                var openWindowCommand = Tekla.Structures.Ui.WpfKit.Commands.TsCommand.Create(VIEW_NAME,
                    CommandAvailabilities.Model,
                    _ => OpenWindow(),
                    out var commandContext);

                openWindowCommand.FullText = "Britemex Timber Frame Dashboard";
                openWindowCommand.ShortText = "Britemex Timber Frame Dashboard";
                openWindowCommand.BigIcon = "open_32.png";
                openWindowCommand.SmallIcon = "open_16.png";
                openWindowCommand.ToolTip = openWindowCommand.FullText;

                // Registration comes after the texts and icons are set, so the command is added
                // with its final appearance.
                Host.Invoke<CommandRepository_TryAddCommand, bool>(m => m(openWindowCommand));

                var openDetailCommand = TsCommand.Create(DETAIL_VIEW_NAME,
                    CommandAvailabilities.Model,
                    _ => OpenDetailWindow(),
                    out _);
                openDetailCommand.FullText = "Britemex Timber Frame Detail Drawings";
                openDetailCommand.ShortText = "Britemex Timber Frame Detail Drawings";
                openDetailCommand.BigIcon = "open_32.png";
                openDetailCommand.SmallIcon = "open_16.png";
                openDetailCommand.ToolTip = openDetailCommand.FullText;
                Host.Invoke<CommandRepository_TryAddCommand, bool>(m => m(openDetailCommand));
            }
            catch(Exception)
            {

            }
        }

        private void OpenWindow()
        {
            try
            {
                // A new window is shown only when none was opened yet or the previous one has
                // closed; otherwise the existing window is brought to the front.
                if (this._windowController == null ||
                 !this._windowController.IsOpen)
                {
                    this._windowController = Host.UI.ShowWindow(VIEW_NAME, null);
                }
                else
                {
                    this._windowController.BringToTop();
                }
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Same single-instance logic as OpenWindow, tracked through its own controller field so
        /// the two windows do not affect each other.
        /// </summary>
        private void OpenDetailWindow()
        {
            try
            {
                if (this._windowDrawingController == null ||
                 !this._windowDrawingController.IsOpen)
                {
                    this._windowDrawingController = Host.UI.ShowWindow(DETAIL_VIEW_NAME, null);
                }
                else
                {
                    this._windowDrawingController.BringToTop();
                }
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Controllers returned by ShowWindow, held only so later command calls can check IsOpen or
        /// raise the window.
        /// </summary>
        private Fusion.IWindowController _windowController;
        private Fusion.IWindowController _windowDrawingController;
        #endregion

        [PublishedView(VIEW_NAME, ViewType = typeof(DashboardControl)
                               , Documentation = ""
                               )]
        [PublishedViewMetadata("FusionMacros.EnableUITracking", true)]
        public ViewModel CreateMainWindow(object parameter)
        {
            // A new view model is created every time the view is shown, so no dashboard state
            // carries over between openings.
            return new DashboardControlViewModel();
        }

        [PublishedView(DETAIL_VIEW_NAME, ViewType = typeof(DrawingDetailWindow)
                               , Documentation = ""
                               )]
        [PublishedViewMetadata("FusionMacros.EnableUITracking", true)]
        public ViewModel DrawingDetailWindow(object parameter)
        {
            return new DrawingDetailWindowViewModel();
        }
    }
}
