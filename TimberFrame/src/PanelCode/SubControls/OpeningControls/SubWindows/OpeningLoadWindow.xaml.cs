/*
 * Code-behind and view model for a dialog that asks how saved openings should be loaded. The view
 * model copies the input setting's openings into an observable collection for display. Each of the
 * three load commands closes the window with an OpeningLoadWindowOutput naming its
 * LoadOpeningOption, and Cancel closes it with no output.
 */
using Fusion;
using System;
using System.Windows;
using System.Windows.Controls;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PanelCode.SubControls.OpeningControls.SubWindows.Enums;
using TimberFrame.PanelCode.SubControls.OpeningControls.SubWindows.Models;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;

namespace TimberFrame.PanelCode.SubControls.OpeningControls.SubWindows
{
    /// <summary>
    /// Interaction logic for OpeningLoadWindow.xaml
    /// </summary>
    public partial class OpeningLoadWindow : Window
    {
        public OpeningLoadWindow()
        {
            InitializeComponent();
        }
    }

    public class OpeningLoadWindowViewModel : WindowViewModel
    {
        /// <summary>
        /// Supplied once by the constructor. Its Setting must be non-null because the constructor
        /// reads its openings.
        /// </summary>
        private readonly OpeningLoadWindowInput _input;
        private System.Collections.ObjectModel.ObservableCollection<Opening> _openings;

        public System.Collections.ObjectModel.ObservableCollection<Opening> Openings
        {
            get { return _openings; }
            set { SetValue(ref _openings, value); }
        }

        public OpeningLoadWindowViewModel(OpeningLoadWindowInput input) : base()
        {
            _input = input;
            // A new collection is filled from the list, so adding or removing items here leaves
            // the setting's list unchanged.
            Openings = new System.Collections.ObjectModel.ObservableCollection<Opening>(input.Setting.Openings);
        }

        [CommandHandler]
        public void NewWithDefault()
        {
            try
            {
                // The output carries the setting's own list, not the displayed collection, so only
                // changes made to the shared Opening items themselves appear in it.
                OpeningLoadWindowOutput output = new OpeningLoadWindowOutput()
                {
                    LoadOpeningOption = LoadOpeningOption.NewWithDefault,
                    Openings = _input.Setting.Openings
                };

                Window.Close(output);
            }
            catch (Exception ex)
            {
                this.LogError("Error in NewWithDefault in OpeningLoadWindowViewModel", ex);
            }
        }

        /// <summary>
        /// Same as NewWithDefault except for the option it reports.
        /// </summary>
        [CommandHandler]
        public void NewWithLoaded()
        {
            try
            {
                OpeningLoadWindowOutput output = new OpeningLoadWindowOutput()
                {
                    LoadOpeningOption = LoadOpeningOption.NewWithLoaded,
                    Openings = _input.Setting.Openings
                };

                Window.Close(output);
            }
            catch (Exception ex)
            {
                this.LogError("Error in NewWithLoaded in OpeningLoadWindowViewModel", ex);
            }
        }

        /// <summary>
        /// Same as NewWithDefault except for the option it reports.
        /// </summary>
        [CommandHandler]
        public void OverwriteSelectedOpening()
        {
            try
            {
                OpeningLoadWindowOutput output = new OpeningLoadWindowOutput()
                {
                    LoadOpeningOption = LoadOpeningOption.OverwriteSelected,
                    Openings = _input.Setting.Openings
                };

                Window.Close(output);
            }
            catch (Exception ex)
            {
                this.LogError("Error in OverwriteSelectedOpening in OpeningLoadWindowViewModel", ex);
            }
        }

        /// <summary>
        /// Closes without an output object, so no option is reported. The parameter is not used.
        /// </summary>
        [CommandHandler]
        public void Cancel(Object parameter)
        {
            try
            {
                Window.Close();
            }
            catch (Exception ex)
            {
                this.LogError("Error in Cancel in OpeningLoadWindowViewModel", ex);
            }
        }
    }
}
