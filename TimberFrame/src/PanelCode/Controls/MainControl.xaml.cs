/*
 * Given a setup object, the view model's published method reloads a localization file, stores the
 * setup in its Input property and forwards it to a host communicator; a null setup only clears
 * Input. The user control just builds its XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Fusion;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Communicators;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.PluginCode.DirectModification.Base;

namespace TimberFrame.PanelCode.Controls
{
    public class EmptyMainControlViewModel : WindowViewModel
    {
        #region Properties

        private ViewModelSetup _input;
        public ViewModelSetup Input
        {
            get => _input;
            set => SetValue(ref _input, value, "Input");
        }
        #endregion

        [PublishedMethod]
        public void Activate_BritemexTimberFrame_OverlayControl(ViewModelSetup input)
        {
            try
            {
                if (input != null)
                {
                    // Clearing Input first means storing the same instance again still counts as a
                    // change, and it happens only after the strings are loaded.
                    Input = null;
                    BritemexLocalization.LoadFile("BritemexTimberFrame.ail");
                    Input = input;

                    // Forwarding is skipped when Host is null; Input stays set either way.
                    Host?.Invoke<Communicator.Activate_BritemexTimberFrame_MainControl>(m => m.Invoke(input));
                }
                else
                {
                    Input = null;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the file load, is logged and swallowed, which can leave
                // Input null.
                this.LogError("Error in Activate_BritemexTimberFrame_OverlayControl in EmptyMainControlViewModel", ex);
            }
        }
    }

    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : UserControl
    {
        public MainControl()
        {
            InitializeComponent();
        }
    }
}
