/*
 * Registers a command when the feature starts and publishes the dashboard view that this command
 * opens. The command and the view share one name, so running the command asks the host UI to show
 * that view. The view's factory builds a fresh view model for each new window. One window is
 * tracked, and the command reuses it while it is open.
 */
#region

using System;
using Fusion;
using System.ComponentModel;
using Tekla.Structures.Ui.WpfKit.Commands;

#endregion

namespace TimberFrame.DashboardCode;

[SharedResources("Resources/Icons.xaml")]
[LocalizedResources("Locales/nl-NL.xaml", Culture = "nl-NL")]
public class StartUpDrawingFeature : Feature
{
    /// <summary>
    /// Used both as the command identifier and as the published view name; the two must match for
    /// ShowWindow to find the view.
    /// </summary>
    private const string DRAWING_VIEW_NAME = "BritemexTimberFrameDrawingDashboard";

    private IWindowController? _windowController;
    private IWindowController? _windowDrawingController;

    public override void Starting(CancelEventArgs starting)
    {
        try
        {
            var openDrawingCommand = TsCommand.Create(
                DRAWING_VIEW_NAME,
                CommandAvailabilities.Always,
                _ => OpenDrawingWindow(), out _);
            openDrawingCommand.FullText = "Britemex Timber Frame Drawing Dashboard";
            openDrawingCommand.ShortText = "Britemex Timber Frame Drawing Dashboard";
            openDrawingCommand.BigIcon = "open_32.png";
            openDrawingCommand.SmallIcon = "open_16.png";
            openDrawingCommand.ToolTip = openDrawingCommand.FullText;
            // The host's command repository is reached through a delegate type whose shape matches
            // TryAddCommand; the bool it returns is not used.
            Host.Invoke<CommandRepository_TryAddCommand, bool>(m => m(openDrawingCommand));
        }
        catch (Exception)
        {
            // ignored
        }
    }

    private void OpenDrawingWindow()
    {
        try
        {
            // True when no window has been opened yet or the last one was closed; in that case a
            // new window's controller replaces the stored one.
            if (_windowDrawingController is not { IsOpen: true })
            {
                _windowDrawingController = Host.UI.ShowWindow(DRAWING_VIEW_NAME, null);
            }
            else
            {
                _windowDrawingController.BringToTop();
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }

    [PublishedView(
        DRAWING_VIEW_NAME,
        Documentation = "",
        ViewType = typeof(DrawingControls.DrawingDashboardControl))]
    public ViewModel CreateDrawingMainWindow(object parameter)
    {
        return new DrawingControls.DrawingDashboardControlViewModel();
    }

    /// <summary>
    /// Declares the signature that Host.Invoke uses to call the repository's add-command operation.
    /// </summary>
    private delegate bool CommandRepository_TryAddCommand(TsCommand command);
}
