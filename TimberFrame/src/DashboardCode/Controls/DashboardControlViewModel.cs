/*
 * Backs the timber frame dashboard with command handlers that read the bound data objects, run one
 * checker, updater, remover, token creator or macro on the model, and log any exception instead of
 * throwing it. The wall updaters work on the components named Britemex_Timber_Frame in the current
 * selection. They report into Progress through OnProgressChanged and commit the model once after
 * their work. The cut check feeds Progress through a ProgressReporter and then replaces BvxLogs
 * with its result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Fusion;
using Britemex.Logger.BaseLogger.Extensions;
using Britemex.Logger.Windows.MessageWindows.Models;
using Tekla.Structures.Model;
using TimberFrame.DashboardCode.Controls.Creators.BvxCheckers;
using TimberFrame.DashboardCode.Controls.Creators.BvxCheckers.Models;
using TimberFrame.DashboardCode.Controls.Creators.ConstructionObjectRemovers;
using TimberFrame.DashboardCode.Controls.Creators.PhaseEqualizers;
using TimberFrame.DashboardCode.Controls.Creators.PhaseEqualizers.Models;
using TimberFrame.DashboardCode.Controls.SubSettings;
using TimberFrame.DashboardCode.MacroBuilders;
using TimberFrame.DashboardCode.Models;
using TimberFrame.DashboardCode.Progress;
using TimberFrame.DashboardCode.SubSettingCreators;
using TimberFrame.DashboardCode.SubSettingCreators.Models;
using TimberFrame.DashboardCode.TokenCreators;
using TimberFrame.DashboardCode.Updaters;
using TimberFrame.Framework.BaseExtensions.FrameworkExtensions;

namespace TimberFrame.DashboardCode.Controls
{
    /// <summary>
    /// The dashboard: checks and bulk changes of the selected walls and of the whole model. Each
    /// command takes its inputs from the values below and catches and logs its own errors.
    /// </summary>
    public class DashboardControlViewModel : WindowViewModel
    {
        /// <summary>
        /// The default filter looks only at parts named CUTPART until the user edits the list.
        /// </summary>
        private string _bvxNames = "CUTPART";
        private ObservableCollection<BvxLog> _bvxLogs = new ObservableCollection<BvxLog>();
        private double _progress;
        /// <summary>
        /// Starts from GetDefault and is handed whole to the equalizer, so edits made in the view
        /// before the command are the values it uses.
        /// </summary>
        private PhaseEqualizerData _phaseEqualizerData = PhaseEqualizerData.GetDefault();
        /// <summary>
        /// The fixed token list and the random token list both go into the single TokenCreator call
        /// in UpdateTokens.
        /// </summary>
        private JsonTokenSetting _tokenSetting = new JsonTokenSetting();
        private JsonTokenRandomSetting _randomTokenSetting = new JsonTokenRandomSetting();
        /// <summary>
        /// Null until LoadSubSettings succeeds for a selected wall.
        /// </summary>
        private ObservableCollection<TreeViewViewModel> _subSettings;
        /// <summary>
        /// The four wall data objects start from their GetDefault values; each is handed to its own
        /// updater as it stands when the command runs.
        /// </summary>
        private FrameData _frameData = FrameData.GetDefault();
        private OpeningData _openingData = OpeningData.GetDefault();
        private PlateData _plateData = PlateData.GetDefault();
        private AnchorData _anchorData = AnchorData.GetDefault();

        /// <summary>The names of the cutting parts that the cut check looks at, separated by ';'.</summary>
        public string BvxNames
        {
            get => _bvxNames;
            set => SetValue(ref _bvxNames, value);
        }

        /// <summary>The parts of the last cut check with cuts that do not touch them.</summary>
        public ObservableCollection<BvxLog> BvxLogs
        {
            get => _bvxLogs;
            set => SetValue(ref _bvxLogs, value);
        }

        /// <summary>How far the running check or update is, from 0 to 100.</summary>
        public double Progress
        {
            get => _progress;
            set => SetValue(ref _progress, value);
        }

        public PhaseEqualizerData PhaseEqualizerData
        {
            get => _phaseEqualizerData;
            set => SetValue(ref _phaseEqualizerData, value);
        }

        public JsonTokenSetting TokenSetting
        {
            get => _tokenSetting;
            set => SetValue(ref _tokenSetting, value);
        }

        public JsonTokenRandomSetting RandomTokenSetting
        {
            get => _randomTokenSetting;
            set => SetValue(ref _randomTokenSetting, value);
        }

        /// <summary>The settings tree of the first selected wall.</summary>
        public ObservableCollection<TreeViewViewModel> SubSettings
        {
            get => _subSettings;
            set => SetValue(ref _subSettings, value);
        }

        public FrameData FrameData
        {
            get => _frameData;
            set => SetValue(ref _frameData, value);
        }

        public OpeningData OpeningData
        {
            get => _openingData;
            set => SetValue(ref _openingData, value);
        }

        public PlateData PlateData
        {
            get => _plateData;
            set => SetValue(ref _plateData, value);
        }

        public AnchorData AnchorData
        {
            get => _anchorData;
            set => SetValue(ref _anchorData, value);
        }

        [CommandHandler]
        public void CheckCuts()
        {
            try
            {
                // Progress follows the check as the reporter calls back; BvxNames is passed as the
                // raw text.
                var checker = new BvxChecker(new ProgressReporter(progress => Progress = progress), BvxNames);
                // A new collection replaces the old one instead of clearing it; when the check
                // throws, the previous results stay in place.
                BvxLogs = new ObservableCollection<BvxLog>(checker.Create());
            }
            catch (Exception e)
            {
                this.LogError("Error in CheckCuts in DashboardControlViewModel", e);
            }
        }

        [CommandHandler]
        public void EqualizePhases()
        {
            try
            {
                new PhaseEqualizer(PhaseEqualizerData).Create();
                // The commit runs only after the equalizer finishes without an exception; when the
                // equalizer fails, nothing is committed from this call.
                new Model().CommitChanges();
            }
            catch (Exception e)
            {
                this.LogError("Error in EqualizePhases in DashboardControlViewModel", e);
            }
        }

        [CommandHandler]
        public void RemoveConstructionObjects()
        {
            try
            {
                new ConstructionObjectRemover().Create();
            }
            catch (Exception e)
            {
                this.LogError("Error in RemoveConstructionObjects in DashboardControlViewModel", e);
            }
        }

        [CommandHandler]
        public void UpdateTokens()
        {
            try
            {
                // Only the Tokens lists are passed; the setting objects themselves stay with the
                // view model.
                new TokenCreator(TokenSetting.Tokens, RandomTokenSetting.Tokens).Create();
            }
            catch (Exception e)
            {
                this.LogError("Error in UpdateTokens in DashboardControlViewModel", e);
            }
        }

        [CommandHandler]
        public void LoadSubSettings()
        {
            try
            {
                // Only the first wall of the selection is read; any others are ignored.
                var wall = SelectedWalls().FirstOrDefault();
                if (wall == null)
                {
                    // With no wall selected, the message is logged and shown, and SubSettings
                    // keeps its earlier value.
                    this.LogMessageWindow(new MessageWindowInput()
                    {
                        Title = "Geen plugins geselecteerd",
                        Message = "Selecteer met de component knop de plugin waarvan de instellingen getoond moeten worden. "
                    });
                    return;
                }

                var creator = new SubSettingCreator(wall);
                // Create must run before GetProperties, which returns the tree that Create built.
                creator.Create();
                SubSettings = creator.GetProperties();
            }
            catch (Exception e)
            {
                this.LogError("Error in LoadSubSettings in DashboardControlViewModel", e);
            }
        }

        [CommandHandler]
        public void UpdateFrames()
        {
            try
            {
                // CancellationToken.None means an update started here cannot be cancelled from the
                // dashboard; SelectedWalls is read once, at this point.
                var updater = new FrameUpdater(FrameData, SelectedWalls(), CancellationToken.None);
                // The handler is subscribed before Update, so progress from the first step reaches
                // Progress; the updater is a new local object each time, so the handler is never
                // added twice.
                updater.ProgressChanged += OnProgressChanged;
                updater.Update();
                // One commit covers the whole update; when Update throws, the catch skips it.
                new Model().CommitChanges();
            }
            catch (Exception e)
            {
                this.LogError("Error in UpdateFrames in DashboardControlViewModel", e);
            }
        }

        [CommandHandler]
        public void UpdateOpenings()
        {
            try
            {
                // Same order as UpdateFrames: read the walls, subscribe, update, then commit once.
                var updater = new OpeningUpdater(OpeningData, SelectedWalls(), CancellationToken.None);
                updater.ProgressChanged += OnProgressChanged;
                updater.Update();
                new Model().CommitChanges();
            }
            catch (Exception e)
            {
                this.LogError("Error in UpdateOpenings in DashboardControlViewModel", e);
            }
        }

        [CommandHandler]
        public void UpdatePlates()
        {
            try
            {
                // Same order as UpdateFrames, with the plate data.
                var updater = new PlateUpdater(PlateData, SelectedWalls(), CancellationToken.None);
                updater.ProgressChanged += OnProgressChanged;
                updater.Update();
                new Model().CommitChanges();
            }
            catch (Exception e)
            {
                this.LogError("Error in UpdatePlates in DashboardControlViewModel", e);
            }
        }

        [CommandHandler]
        public void UpdateAnchorLines()
        {
            try
            {
                // Same order as UpdateFrames, with the anchor data.
                var updater = new AnchorLineUpdater(AnchorData, SelectedWalls(), CancellationToken.None);
                updater.ProgressChanged += OnProgressChanged;
                updater.Update();
                new Model().CommitChanges();
            }
            catch (Exception e)
            {
                this.LogError("Error in UpdateAnchorLines in DashboardControlViewModel", e);
            }
        }

        [CommandHandler]
        public void RepairModel() => RunMacro(new MacroBuilder().RepairModel(), nameof(RepairModel));

        [CommandHandler]
        public void NumberModel() => RunMacro(new MacroBuilder().NumberModel(), nameof(NumberModel));

        [CommandHandler]
        public void HideSelected() => RunMacro(new MacroBuilder().HideSelected(), nameof(HideSelected));

        [CommandHandler]
        public void ExplodeAssembly() => RunMacro(new MacroBuilder().ExplodeAssembly(), nameof(ExplodeAssembly));

        [CommandHandler]
        public void HideLabels() => RunMacro(new MacroBuilder().HideLabels(), nameof(HideLabels));

        [CommandHandler]
        public void ShowAssemblyLabels() => RunMacro(new MacroBuilder().ShowAssemblyLabels(), nameof(ShowAssemblyLabels));

        [CommandHandler]
        public void ShowDetailLabels() => RunMacro(new MacroBuilder().ShowDetailLabels(), nameof(ShowDetailLabels));

        /// <summary>
        /// For example, a failing NumberModel logs "Error in NumberModel in
        /// DashboardControlViewModel" with the exception, and the dashboard keeps running.
        /// </summary>
        private void RunMacro(MacroBuilder macro, string step)
        {
            try
            {
                // Unlike the wall updaters, no CommitChanges follows a macro.
                macro.Run();
            }
            catch (Exception e)
            {
                this.LogError($"Error in {step} in DashboardControlViewModel", e);
            }
        }

        private void OnProgressChanged(object sender, double progress)
        {
            // The updater's value is passed on unchanged, with no clamping to the 0 to 100 range.
            Progress = progress;
        }

        /// <summary>The selected walls (timber frame components), in selection order.</summary>
        private List<Component> SelectedWalls() =>
            this.GetComponentList().OfType<Component>().Where(component => component.Name == "Britemex_Timber_Frame").ToList();
    }
}
