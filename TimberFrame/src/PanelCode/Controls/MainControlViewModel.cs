/*
 * Runs the main panel of a timber frame plugin, which switches between nine sub-panels: general,
 * opening, plate, anchor, profile, random, detail, nail line and electra. The host activates it
 * through Activate_BritemexTimberFrame_MainControl with a ViewModelSetup; that setup is kept in
 * Input, a license check fills LicenseType, and ViewModelForSetting receives a clone of the
 * incoming view model the first time. Each Activate...Control command clears the connection's
 * manipulators and graphics, hands Input to one sub-panel and null to the other eight, highlights
 * that panel's border brush and records the choice in the session. ApplyPlugin saves a copy of the
 * view model with its openings and polygon geometry removed, while ApplyPluginWithGeometry saves
 * the live view model as it is.
 */
using Fusion;
using TimberFrame.Framework.BaseExtensions.FrameworkExtensions;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseLicensing;
using TimberFrame.Framework.BaseLicensing.BuyWindow;
using TimberFrame.Framework.BaseLicensing.LicenseResult;
using static TimberFrame.Communicators.Communicator;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.DirectModification.Session;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.ViewModels;
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace TimberFrame.PanelCode.Controls
{
    /// <summary>
    /// Holds the state of the main panel between host activations: the current setup, the license
    /// text, the settings snapshot and one border brush for each sub-panel button.
    /// </summary>
    public class MainControlViewModel : WindowViewModel
    {
        /// <summary>
        /// Static, so every instance shares it: once any activation sees a valid check, later
        /// activations in every instance skip the license request. The only write in this class
        /// sets it to true.
        /// </summary>
        public static bool ValidLicense;

        /// <summary>
        /// Null until the host activates with a non-null setup, and set back to null when the host
        /// activates with null. Every sub-panel command does nothing while it is null.
        /// </summary>
        private ViewModelSetup _input;
        /// <summary>
        /// Holds the status text from GetLicenseInfo. A null or empty value tells the activation
        /// method that no check has produced text yet.
        /// </summary>
        private string _licenseType;
        /// <summary>
        /// Holds the copy of the plugin view model that ApplyPlugin saves. It is set on the first
        /// activation and replaced each time PreviewSaveCommand succeeds.
        /// </summary>
        private MainWindowViewModel _viewModelForSetting;

        /// <summary>
        /// One brush per sub-panel button. After any activation command, one of them is the
        /// highlight brush and the other eight are Brushes.Transparent. All nine stay null until
        /// the first such command runs.
        /// </summary>
        private Brush _generalBorder;
        private Brush _openingBorder;
        private Brush _plateBorder;
        private Brush _anchorBorder;
        private Brush _detailBorder;
        private Brush _nailLineBorder;
        private Brush _randomBorder;
        private Brush _profileBorder;
        private Brush _electraBorder;

        /// <summary>
        /// The same object is passed to whichever sub-panel an activation command opens, and
        /// SourceChangedCommand swaps the view model inside it.
        /// </summary>
        public ViewModelSetup Input
        {
            get => this._input;
            set => this.SetValue<ViewModelSetup>(ref this._input, value, nameof(Input));
        }

        /// <summary>
        /// The activation method compares this text with a literal phrase to decide whether to
        /// query the license again.
        /// </summary>
        public string LicenseType
        {
            get => this._licenseType;
            set => this.SetValue<string>(ref this._licenseType, value, nameof(LicenseType));
        }

        /// <summary>
        /// ApplyPlugin reads this property after PreviewSaveCommand has refreshed it.
        /// </summary>
        public MainWindowViewModel ViewModelForSetting
        {
            get => this._viewModelForSetting;
            set => this.SetValue<MainWindowViewModel>(ref this._viewModelForSetting, value, nameof(ViewModelForSetting));
        }

        /// <summary>
        /// Like the other eight border properties, it is written only by the activation commands,
        /// which always assign all nine together.
        /// </summary>
        public Brush GeneralBorder
        {
            get => this._generalBorder;
            set => this.SetValue<Brush>(ref this._generalBorder, value, nameof(GeneralBorder));
        }

        public Brush OpeningBorder
        {
            get => this._openingBorder;
            set => this.SetValue<Brush>(ref this._openingBorder, value, nameof(OpeningBorder));
        }

        public Brush PlateBorder
        {
            get => this._plateBorder;
            set => this.SetValue<Brush>(ref this._plateBorder, value, nameof(PlateBorder));
        }

        public Brush AnchorBorder
        {
            get => this._anchorBorder;
            set => this.SetValue<Brush>(ref this._anchorBorder, value, nameof(AnchorBorder));
        }

        public Brush DetailBorder
        {
            get => this._detailBorder;
            set => this.SetValue<Brush>(ref this._detailBorder, value, nameof(DetailBorder));
        }

        public Brush NailLineBorder
        {
            get => this._nailLineBorder;
            set => this.SetValue<Brush>(ref this._nailLineBorder, value, nameof(NailLineBorder));
        }

        public Brush RandomBorder
        {
            get => this._randomBorder;
            set => this.SetValue<Brush>(ref this._randomBorder, value, nameof(RandomBorder));
        }

        public Brush ProfileBorder
        {
            get => this._profileBorder;
            set => this.SetValue<Brush>(ref this._profileBorder, value, nameof(ProfileBorder));
        }

        public Brush ElectraBorder
        {
            get => this._electraBorder;
            set => this.SetValue<Brush>(ref this._electraBorder, value, nameof(ElectraBorder));
        }

        /// <summary>
        /// The constructor does no work. Setup happens in Activate_BritemexTimberFrame_MainControl
        /// when the host passes input.
        /// </summary>
        public MainControlViewModel()
        {
            try
            {
            }
            catch (Exception ex)
            {
                // The try block is empty, so nothing can reach this catch.
                this.LogError("Error in MainWindowViewModel in MainControlViewModel", ex);
            }
        }

        /// <summary>
        /// Runs when the view loads. The activation method loads the same localization file again,
        /// so the file is requested whichever of the two runs first.
        /// </summary>
        [CommandHandler]
        public void ControlLoaded()
        {
            try
            {
                BritemexLocalization.LoadFile("BritemexTimberFrame.ail");
            }
            catch (Exception ex)
            {
                this.LogError("Error in ControlLoaded in MainControlViewModel", ex);
            }
        }

        /// <summary>
        /// Receives the setup from the host. A null argument deactivates the panel, and a non-null
        /// one loads text, checks the license and takes the first snapshot.
        /// </summary>
        [PublishedMethod]
        public void Activate_BritemexTimberFrame_MainControl(ViewModelSetup input)
        {
            try
            {
                // With a null input only Input is cleared. LicenseType, ViewModelForSetting and
                // the border brushes keep their values for the next activation.
                if (input != null)
                {
                    BritemexLocalization.LoadFile("BritemexTimberFrame.ail");

                    // Input is set before the license check. If the check throws, Input is still
                    // available to the sub-panel commands, but the snapshot clone below is skipped
                    // for this call.
                    Input = input;

                    // License requests are made only while the shared flag is false.
                    if (!ValidLicense)
                    {
                        // First pass: no text is stored yet, so the code queries and stores the
                        // result. For example, a valid trial stores the trial text with its end
                        // date and sets the flag. An invalid trial stores "Geen geldige licentie."
                        // and leaves the flag false, and because that text lacks the phrase
                        // checked below, later activations do not query again. A license type
                        // without "trial" stores an empty string, so the next activation repeats
                        // this branch.
                        if (string.IsNullOrEmpty(LicenseType))
                        {
                            var licenseCheck = HttpLogic.CheckLicense();

                            // A null result leaves both LicenseType and the flag unchanged, so the
                            // next activation takes the same path again.
                            if (licenseCheck != null)
                            {
                                LicenseType = this.GetLicenseInfo(licenseCheck);

                                if (licenseCheck.valid)
                                {
                                    ValidLicense = true;
                                }
                            }
                        }
                        else
                        {
                            // Later passes query again only when the stored text contains this
                            // phrase. Contains here is ordinal and case-sensitive, so the text
                            // must match exactly.
                            if (LicenseType.Contains("Licentie niet gevonden"))
                            {
                                var licenseCheck = HttpLogic.CheckLicense();

                                if (licenseCheck != null)
                                {
                                    // This branch only refreshes the text. ValidLicense is not
                                    // changed here, even if the new result is valid.
                                    LicenseType = this.GetLicenseInfo(licenseCheck);
                                }
                            }
                        }
                    }

                    // Only the first activation with a non-null input creates the snapshot. After
                    // that, only PreviewSaveCommand replaces it.
                    if (ViewModelForSetting == null)
                    {
                        ViewModelForSetting = input.ViewModel.Clone();
                    }
                }
                else
                {
                    Input = null;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Activate_BritemexTimberFrame_MainControl in MainControlViewModel", ex);
            }
        }

        /// <summary>
        /// Builds the snapshot that ApplyPlugin saves: a clone of the live view model whose
        /// openings are a new empty collection and whose polygon geometry is null. Both changes are
        /// made on the clone after cloning. If Input is null, the exception is logged and the
        /// previous snapshot stays in place.
        /// </summary>
        [CommandHandler]
        public void PreviewSaveCommand()
        {
            try
            {
                var viewModel = Input.ViewModel.Clone();
                viewModel.General.Openings = new System.Collections.ObjectModel.ObservableCollection<PluginCode.Plugin.Creators.OpeningCreators.Models.Opening>();
                viewModel.General.PolygonGeometry = null;
                this.ViewModelForSetting = viewModel;
            }
            catch (Exception ex)
            {
                this.LogError("Error in PreviewSaveCommand in PartPropertiesWindowViewModel", ex);
            }
        }


        /// <summary>
        /// Turns a check result into status text. Only license types containing "trial", in any
        /// letter case, produce a message. Example: license_type "Trial", valid, end_date E gives
        /// "Trial versie geldig tot " followed by E. The same type with valid false gives "Geen
        /// geldige licentie.". Any other type gives string.Empty.
        /// </summary>
        private string GetLicenseInfo(LicenseCheck licenseCheck)
        {
            try
            {
                // ToLower makes the match case-insensitive, so "TRIAL" and "trial" both qualify. A
                // null license_type throws here; the exception is logged and the method falls
                // through to the empty result.
                if (licenseCheck.license_type.ToLower().Contains("trial"))
                {
                    if (licenseCheck.valid)
                    {
                        return "Trial versie geldig tot " + licenseCheck.end_date;
                    }
                    else
                    {
                        return "Geen geldige licentie.";
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in GetLicenseInfo in MainControlViewModel", ex);
            }

            // Reached for non-trial types and after a caught exception. The activation method
            // reads the empty string as "no text yet".
            return string.Empty;
        }

        /// <summary>
        /// Swaps the live view model when a save/load panel reports a loaded MainWindowViewModel.
        /// Other parameter types, other object types and calls made before activation change
        /// nothing. ViewModelForSetting is not touched here, but ApplyPlugin rebuilds it from the
        /// new model through PreviewSaveCommand.
        /// </summary>
        [CommandHandler]
        public void SourceChangedCommand(object obj)
        {
            try
            {
                if (obj is SaveLoadPanelControlEventArgs saveLoadPanelControlEventArgs)
                {
                    if (saveLoadPanelControlEventArgs.Object is MainWindowViewModel mainWindowViewModel)
                    {
                        if (Input != null)
                        {
                            Input.ViewModel = mainWindowViewModel;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SourceChangedCommand in MainControlViewModel", ex);
            }
        }

        /// <summary>
        /// All nine activation commands follow the same order: clear the connection's manipulators
        /// and graphics, call all nine sub-panel activators, set all nine borders, then save the
        /// session. Only the panel that receives Input and the highlighted border change from one
        /// command to the next.
        /// </summary>
        [CommandHandler]
        public void ActivateGeneralControl()
        {
            try
            {
                if (Input != null)
                {
                    // Clearing comes before the sub-panels are called, so the panel that receives
                    // Input starts with an empty manipulator manager and graphics drawer.
                    Input.EventArgs.Connection.ManipulatorManager.Clear();
                    Input.EventArgs.Connection.GraphicsDrawer.Clear();

                    // The activators are always called in the same fixed order, General first and
                    // Electra last, whichever panel is chosen. Host?. skips a call when no host is
                    // set, and the brushes and session are then updated anyway.
                    Host?.Invoke<Activate_BritemexTimberFrame_GeneralControl>(x => x.Invoke(Input));
                    // Passing null matches this class's own activation method, where a null input
                    // clears the stored setup.
                    Host?.Invoke<Activate_BritemexTimberFrame_OpeningControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_PlateControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_AnchorControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ProfileControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_RandomControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_DetailControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_NailLineControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ElectraControl>(x => x.Invoke(null));

                    // A new SolidColorBrush with the same RGB value is created on every activation
                    // for the chosen panel. The other panels share the static Brushes.Transparent.
                    GeneralBorder = new SolidColorBrush(Color.FromRgb(0, 95, 185));
                    OpeningBorder = Brushes.Transparent;
                    PlateBorder = Brushes.Transparent;
                    AnchorBorder = Brushes.Transparent;
                    DetailBorder = Brushes.Transparent;
                    NailLineBorder = Brushes.Transparent;
                    RandomBorder = Brushes.Transparent;
                    ProfileBorder = Brushes.Transparent;
                    ElectraBorder = Brushes.Transparent;

                    // Saved last, so the session records the panel only when every step above
                    // finished without throwing. An exception anywhere earlier skips the save and
                    // is logged.
                    SessionHandler.SaveSession(Input.Session, ActiveControl.General);
                }
            }
            catch (Exception ex)
            {
                this.LogError($"Error in ActivateGeneralControl in MainControlViewModel", ex);
            }
        }

        /// <summary>
        /// Same sequence as ActivateGeneralControl, except that Input goes to the opening activator
        /// and the opening border is highlighted.
        /// </summary>
        [CommandHandler]
        public void ActivateOpeningControl()
        {
            try
            {
                if (Input != null)
                {
                    Input.EventArgs.Connection.ManipulatorManager.Clear();
                    Input.EventArgs.Connection.GraphicsDrawer.Clear();

                    Host?.Invoke<Activate_BritemexTimberFrame_GeneralControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_OpeningControl>(x => x.Invoke(Input));
                    Host?.Invoke<Activate_BritemexTimberFrame_PlateControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_AnchorControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ProfileControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_RandomControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_DetailControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_NailLineControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ElectraControl>(x => x.Invoke(null));

                    GeneralBorder = Brushes.Transparent;
                    OpeningBorder = new SolidColorBrush(Color.FromRgb(0, 95, 185));
                    PlateBorder = Brushes.Transparent;
                    AnchorBorder = Brushes.Transparent;
                    DetailBorder = Brushes.Transparent;
                    NailLineBorder = Brushes.Transparent;
                    RandomBorder = Brushes.Transparent;
                    ProfileBorder = Brushes.Transparent;
                    ElectraBorder = Brushes.Transparent;

                    // ActiveControl.Opening is what SessionHandler stores for this panel.
                    SessionHandler.SaveSession(Input.Session, ActiveControl.Opening);
                }
            }
            catch (Exception ex)
            {
                this.LogError($"Error in ActivateOpeningControl in MainControlViewModel", ex);
            }
        }

        /// <summary>
        /// Same sequence, with Input passed to the plate activator and the plate border
        /// highlighted.
        /// </summary>
        [CommandHandler]
        public void ActivatePlateControl()
        {
            try
            {
                if (Input != null)
                {
                    Input.EventArgs.Connection.ManipulatorManager.Clear();
                    Input.EventArgs.Connection.GraphicsDrawer.Clear();

                    Host?.Invoke<Activate_BritemexTimberFrame_GeneralControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_OpeningControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_PlateControl>(x => x.Invoke(Input));
                    Host?.Invoke<Activate_BritemexTimberFrame_AnchorControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ProfileControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_RandomControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_DetailControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_NailLineControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ElectraControl>(x => x.Invoke(null));

                    GeneralBorder = Brushes.Transparent;
                    OpeningBorder = Brushes.Transparent;
                    PlateBorder = new SolidColorBrush(Color.FromRgb(0, 95, 185));
                    AnchorBorder = Brushes.Transparent;
                    DetailBorder = Brushes.Transparent;
                    NailLineBorder = Brushes.Transparent;
                    RandomBorder = Brushes.Transparent;
                    ProfileBorder = Brushes.Transparent;
                    ElectraBorder = Brushes.Transparent;

                    SessionHandler.SaveSession(Input.Session, ActiveControl.Plate);
                }
            }
            catch (Exception ex)
            {
                this.LogError($"Error in ActivatePlateControl in MainControlViewModel", ex);
            }
        }

        /// <summary>
        /// Same sequence for the anchor panel.
        /// </summary>
        [CommandHandler]
        public void ActivateAnchorControl()
        {
            try
            {
                if (Input != null)
                {
                    Input.EventArgs.Connection.ManipulatorManager.Clear();
                    Input.EventArgs.Connection.GraphicsDrawer.Clear();

                    Host?.Invoke<Activate_BritemexTimberFrame_GeneralControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_OpeningControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_PlateControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_AnchorControl>(x => x.Invoke(Input));
                    Host?.Invoke<Activate_BritemexTimberFrame_ProfileControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_RandomControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_DetailControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_NailLineControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ElectraControl>(x => x.Invoke(null));

                    GeneralBorder = Brushes.Transparent;
                    OpeningBorder = Brushes.Transparent;
                    PlateBorder = Brushes.Transparent;
                    AnchorBorder = new SolidColorBrush(Color.FromRgb(0, 95, 185));
                    DetailBorder = Brushes.Transparent;
                    NailLineBorder = Brushes.Transparent;
                    RandomBorder = Brushes.Transparent;
                    ProfileBorder = Brushes.Transparent;
                    ElectraBorder = Brushes.Transparent;

                    // The anchor button is stored in the session as ActiveControl.AnchorLine, not
                    // under a member named Anchor.
                    SessionHandler.SaveSession(Input.Session, ActiveControl.AnchorLine);
                }
            }
            catch (Exception ex)
            {
                this.LogError($"Error in ActivateAnchorControl in MainControlViewModel", ex);
            }
        }

        /// <summary>
        /// Same sequence for the profile panel. Its activator is still called fifth in the fixed
        /// order, after Anchor.
        /// </summary>
        [CommandHandler]
        public void ActivateProfileControl()
        {
            try
            {
                if (Input != null)
                {
                    Input.EventArgs.Connection.ManipulatorManager.Clear();
                    Input.EventArgs.Connection.GraphicsDrawer.Clear();

                    Host?.Invoke<Activate_BritemexTimberFrame_GeneralControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_OpeningControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_PlateControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_AnchorControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ProfileControl>(x => x.Invoke(Input));
                    Host?.Invoke<Activate_BritemexTimberFrame_RandomControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_DetailControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_NailLineControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ElectraControl>(x => x.Invoke(null));

                    GeneralBorder = Brushes.Transparent;
                    OpeningBorder = Brushes.Transparent;
                    PlateBorder = Brushes.Transparent;
                    AnchorBorder = Brushes.Transparent;
                    DetailBorder = Brushes.Transparent;
                    NailLineBorder = Brushes.Transparent;
                    RandomBorder = Brushes.Transparent;
                    ProfileBorder = new SolidColorBrush(Color.FromRgb(0, 95, 185));
                    ElectraBorder = Brushes.Transparent;

                    SessionHandler.SaveSession(Input.Session, ActiveControl.Profile);
                }
            }
            catch (Exception ex)
            {
                this.LogError($"Error in ActivateProfileControl in MainControlViewModel", ex);
            }
        }

        /// <summary>
        /// Same sequence for the random panel, recorded as ActiveControl.Random.
        /// </summary>
        [CommandHandler]
        public void ActivateRandomControl()
        {
            try
            {
                if (Input != null)
                {
                    Input.EventArgs.Connection.ManipulatorManager.Clear();
                    Input.EventArgs.Connection.GraphicsDrawer.Clear();

                    Host?.Invoke<Activate_BritemexTimberFrame_GeneralControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_OpeningControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_PlateControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_AnchorControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ProfileControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_RandomControl>(x => x.Invoke(Input));
                    Host?.Invoke<Activate_BritemexTimberFrame_DetailControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_NailLineControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ElectraControl>(x => x.Invoke(null));

                    GeneralBorder = Brushes.Transparent;
                    OpeningBorder = Brushes.Transparent;
                    PlateBorder = Brushes.Transparent;
                    AnchorBorder = Brushes.Transparent;
                    DetailBorder = Brushes.Transparent;
                    NailLineBorder = Brushes.Transparent;
                    RandomBorder = new SolidColorBrush(Color.FromRgb(0, 95, 185));
                    ProfileBorder = Brushes.Transparent;
                    ElectraBorder = Brushes.Transparent;

                    SessionHandler.SaveSession(Input.Session, ActiveControl.Random);
                }
            }
            catch (Exception ex)
            {
                this.LogError($"Error in ActivateRandomControl in MainControlViewModel", ex);
            }
        }

        /// <summary>
        /// Same sequence for the detail panel, recorded as ActiveControl.Detail.
        /// </summary>
        [CommandHandler]
        public void ActivateDetailControl()
        {
            try
            {
                if (Input != null)
                {
                    Input.EventArgs.Connection.ManipulatorManager.Clear();
                    Input.EventArgs.Connection.GraphicsDrawer.Clear();

                    Host?.Invoke<Activate_BritemexTimberFrame_GeneralControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_OpeningControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_PlateControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_AnchorControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ProfileControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_RandomControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_DetailControl>(x => x.Invoke(Input));
                    Host?.Invoke<Activate_BritemexTimberFrame_NailLineControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ElectraControl>(x => x.Invoke(null));

                    GeneralBorder = Brushes.Transparent;
                    OpeningBorder = Brushes.Transparent;
                    PlateBorder = Brushes.Transparent;
                    AnchorBorder = Brushes.Transparent;
                    DetailBorder = new SolidColorBrush(Color.FromRgb(0, 95, 185));
                    NailLineBorder = Brushes.Transparent;
                    RandomBorder = Brushes.Transparent;
                    ProfileBorder = Brushes.Transparent;
                    ElectraBorder = Brushes.Transparent;

                    SessionHandler.SaveSession(Input.Session, ActiveControl.Detail);
                }
            }
            catch (Exception ex)
            {
                this.LogError($"Error in ActivateDetailControl in MainControlViewModel", ex);
            }
        }

        /// <summary>
        /// Same sequence for the nail line panel, recorded as ActiveControl.NailLine.
        /// </summary>
        [CommandHandler]
        public void ActivateNailLineControl()
        {
            try
            {
                if (Input != null)
                {
                    Input.EventArgs.Connection.ManipulatorManager.Clear();
                    Input.EventArgs.Connection.GraphicsDrawer.Clear();

                    Host?.Invoke<Activate_BritemexTimberFrame_GeneralControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_OpeningControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_PlateControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_AnchorControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ProfileControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_RandomControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_DetailControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_NailLineControl>(x => x.Invoke(Input));
                    Host?.Invoke<Activate_BritemexTimberFrame_ElectraControl>(x => x.Invoke(null));

                    GeneralBorder = Brushes.Transparent;
                    OpeningBorder = Brushes.Transparent;
                    PlateBorder = Brushes.Transparent;
                    AnchorBorder = Brushes.Transparent;
                    DetailBorder = Brushes.Transparent;
                    NailLineBorder = new SolidColorBrush(Color.FromRgb(0, 95, 185));
                    RandomBorder = Brushes.Transparent;
                    ProfileBorder = Brushes.Transparent;
                    ElectraBorder = Brushes.Transparent;

                    SessionHandler.SaveSession(Input.Session, ActiveControl.NailLine);
                }
            }
            catch (Exception ex)
            {
                this.LogError($"Error in ActivateNailLineControl in MainControlViewModel", ex);
            }
        }

        /// <summary>
        /// Same sequence for the electra panel, which is the last activator in the fixed call
        /// order.
        /// </summary>
        [CommandHandler]
        public void ActivateElectraControl()
        {
            try
            {
                if (Input != null)
                {
                    Input.EventArgs.Connection.ManipulatorManager.Clear();
                    Input.EventArgs.Connection.GraphicsDrawer.Clear();

                    Host?.Invoke<Activate_BritemexTimberFrame_GeneralControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_OpeningControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_PlateControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_AnchorControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ProfileControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_RandomControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_DetailControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_NailLineControl>(x => x.Invoke(null));
                    Host?.Invoke<Activate_BritemexTimberFrame_ElectraControl>(x => x.Invoke(Input));

                    GeneralBorder = Brushes.Transparent;
                    OpeningBorder = Brushes.Transparent;
                    PlateBorder = Brushes.Transparent;
                    AnchorBorder = Brushes.Transparent;
                    DetailBorder = Brushes.Transparent;
                    NailLineBorder = Brushes.Transparent;
                    RandomBorder = Brushes.Transparent;
                    ProfileBorder = Brushes.Transparent;
                    ElectraBorder = new SolidColorBrush(Color.FromRgb(0, 95, 185));

                    SessionHandler.SaveSession(Input.Session, ActiveControl.Electra);
                }
            }
            catch (Exception ex)
            {
                this.LogError($"Error in ActivateElectraControl in MainControlViewModel", ex);
            }
        }

        /// <summary>
        /// Runs UpdatePlugin when the Return key is pressed. Other keys, and parameters that are
        /// not KeyEventArgs, are ignored.
        /// </summary>
        [CommandHandler]
        public void KeyDownPressed(object parameter)
        {
            try
            {
                if (parameter is KeyEventArgs keyEventArgs)
                {
                    if (keyEventArgs.Key == Key.Return)
                    {
                        // UpdatePlugin catches and logs its own failures, so errors raised inside
                        // it do not reach the catch below.
                        UpdatePlugin();
                    }
                }
            }
            catch (Exception ex)
            {
                // This path logs through the host stored in Input. When Input is null, the
                // null-conditional drops the error without logging it.
                Input?.Host.LogError($"KeyDownPressed", ex);
            }
        }

        /// <summary>
        /// Asks the host UI to show the named buy window, giving it a new
        /// LicenseBuyWindowViewModel.
        /// </summary>
        [CommandHandler]
        public void BuyLicense()
        {
            try
            {
                // The result is cast to LicenseCreate. A null result passes the cast, while any
                // other type throws InvalidCastException, which is logged below. A null Host also
                // ends in the logged catch.
                var result = (LicenseCreate)Host.UI.ShowDialog("Britemex.Timber.Frame.Windows.LicenseBuyWindow", new LicenseBuyWindowViewModel());
            }
            catch (Exception ex)
            {
                this.LogError("Error in BuyLicense in MainControlViewModel", ex);
            }
        }

        /// <summary>
        /// Passes the update on to the setup's own UpdatePlugin. Before activation Input is null,
        /// and the resulting exception is logged.
        /// </summary>
        [CommandHandler]
        public void UpdatePlugin()
        {
            try
            {
                Input.UpdatePlugin();
            }
            catch (Exception e)
            {
                this.LogError("Error in UpdatePlugin in MainControlViewModel", e);
            }
        }

        /// <summary>
        /// Refreshes the snapshot from the current live model first, so the saved copy has the
        /// latest edits minus openings and polygon geometry. If that refresh fails, it logs the
        /// error, and the previous snapshot (null if none was ever taken) is saved instead.
        /// </summary>
        [CommandHandler]
        public void ApplyPlugin()
        {
            try
            {
                PreviewSaveCommand();
                // Uses the same save name as ApplyPluginWithGeometry. The two commands differ only
                // in which view model they pass.
                this.SaveViewModel(ViewModelForSetting, "Britemex_Timber_Frame");
            }
            catch (Exception ex)
            {
                this.LogError("Error in ApplyPlugin in MainControlViewModel", ex);
            }
        }

        /// <summary>
        /// Saves the live Input.ViewModel as it stands, openings and polygon geometry included,
        /// without taking a snapshot first. Before activation Input is null, and the exception is
        /// logged.
        /// </summary>
        [CommandHandler]
        public void ApplyPluginWithGeometry()
        {
            try
            {
                this.SaveViewModel(Input.ViewModel, "Britemex_Timber_Frame");
            }
            catch (Exception ex)
            {
                this.LogError("Error in ApplyPluginWithGeometry in MainControlViewModel", ex);
            }
        }
    }
}
