/*
 * Registers the side panel and its views with the Fusion host, and runs a clean-up routine each
 * time the shell changes mode. On every mode change, Shell_OnModeChanged loads the localization
 * file and makes the panel tab visible again. In Operative mode only, it also re-checks the
 * license. It then deletes one marked file from the model's plugin database folder and rebuilds
 * the remaining files from a fresh backup. The static License field is the one piece of shared
 * state, and it is overwritten only by a non-null check result. Each published view method builds
 * a new view model on every request, and the window views pass their parameter along cast to their
 * own input type.
 */
using System;
using System.Linq;
using Fusion;
using TimberFrame.Framework.BaseLicensing.LicenseResult;
using PublishedMethodAttribute = Fusion.PublishedMethodAttribute;
using TimberFrame.Framework.BaseLicensing;
using TimberFrame.Framework.BaseFramework;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseLicensing.BuyWindow;
using TimberFrame.Framework.BaseLicensing.TrialWindow;
using TimberFrame.PanelCode.Controls;
using TimberFrame.PanelCode.SubControls.AnchorControls;
using TimberFrame.PanelCode.SubControls.DetailControls;
using TimberFrame.PanelCode.SubControls.ElectraControls;
using TimberFrame.PanelCode.SubControls.GeneralControls;
using TimberFrame.PanelCode.SubControls.NailLineControls;
using TimberFrame.PanelCode.SubControls.OpeningControls;
using TimberFrame.PanelCode.SubControls.OpeningControls.SubWindows;
using TimberFrame.PanelCode.SubControls.OpeningControls.SubWindows.Models;
using TimberFrame.PanelCode.SubControls.PlateControls;
using TimberFrame.PanelCode.SubControls.ProfilesControls;
using TimberFrame.PanelCode.SubControls.RandomControls;
using TimberFrame.PanelCode.SubWindows.CopyWindows;
using TimberFrame.PanelCode.SubWindows.CopyWindows.Models;
using TimberFrame.PanelCode.SubWindows.PartPropertiesWindows;
using TimberFrame.PanelCode.SubWindows.PartPropertiesWindows.Models;
using TimberFrame.PanelCode.SubWindows.UdaWindows;
using TimberFrame.PanelCode.SubWindows.UdaWindows.Models;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode
{
    [SharedResources("Resources/Icons.xaml")]
    [LocalizedResources("Locales/nl-NL.xaml", Culture = "nl-NL")]
    public class StartUpFeature : Feature
    {

        [PublishedMethod]
        public async void Shell_OnModeChanged(Tekla.Structures.Ui.WpfKit.Features.TsMode mode)
        {
            try
            {
                // Runs on every mode change, not just the first one, so the file is reloaded each
                // time the mode switches.
                BritemexLocalization.LoadFile("BritemexTimberFrame.ail");

                //Show the panel again when hidden
                await Host.Invoke((Panels_SetIsTabVisible m) => m(VIEW_NAME, true));

                // The license is re-checked only on entry to Operative mode. Other modes keep
                // whatever License already holds.
                if (mode == Tekla.Structures.Ui.WpfKit.Features.TsMode.Operative)
                {
                    var licenseCheck = HttpLogic.CheckLicense();
                    if (licenseCheck != null)
                    {
                        // A null check result leaves the previous License in place, so a failed
                        // check does not clear an earlier valid one.
                        License = licenseCheck;
                    }
                }

                // The marked file is deleted before the clean-up runs. That way it is not copied
                // into the new backup or trimmed as one of the remaining files.
                DeleteDatabaseFile();
                CleanPluginDatabase();
            }
            catch (Exception e)
            {
                // Any exception from an earlier step is logged here and the remaining steps in the
                // try block are skipped. For example, a failed license check means the database
                // clean-up does not run.
                this.LogError("Error in Shell_OnModeChanged in StartUpFeature", e);
            }
        }

        /// <summary>
        /// Delete the database file found in the model folder to make sure the plugin doesnt use the wrong udas
        /// </summary>
        private void DeleteDatabaseFile()
        {
            try
            {
                Tekla.Structures.Model.Model model = new Tekla.Structures.Model.Model();
                // The database location is always resolved relative to the currently open model's
                // folder.
                string modelPath = model.GetInfo().ModelPath;
                string databaseFilePath = System.IO.Path.Combine(modelPath,
                    "BritemexDatabase");
                // Both folder levels must exist. If either is missing, the method returns without
                // doing anything.
                if (System.IO.Directory.Exists(databaseFilePath))
                {
                    string databaseFilePath2 = System.IO.Path.Combine(databaseFilePath,
                        "Britemex_Timber_Frame");
                    if (System.IO.Directory.Exists(databaseFilePath2))
                    {
                        // Despite its name, this holds file paths, not directories. Only the top
                        // level of the folder is listed.
                        string[] directories = System.IO.Directory.GetFiles(databaseFilePath2);
                        // Takes the first file whose path contains the fixed marker text. If
                        // several files match, only that first one is deleted.
                        string fileToDelete = directories.FirstOrDefault(s => s.Contains("00000000-0000-0000-0000-000000000000"));
                        if (!string.IsNullOrEmpty(fileToDelete))
                        {
                            System.IO.FileInfo file = new System.IO.FileInfo(fileToDelete);
                            if (file.Exists)
                            {
                                file.Delete();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in DeleteDatabaseFile in StartUpFeature", e);
            }
        }

        /// <summary>
        /// Clean the database to avoid old data still being used by the plugin
        /// </summary>
        private void CleanPluginDatabase()
        {
            try
            {
                Tekla.Structures.Model.Model model = new Tekla.Structures.Model.Model();
                string modelPath = model.GetInfo().ModelPath;
                string databaseFullPath = System.IO.Path.Combine(modelPath, "BritemexDatabase", "Britemex_Timber_Frame");
                if (System.IO.Directory.Exists(databaseFullPath))
                {
                    // Delete all the backup directories
                    var backupDirectories = System.IO.Directory.GetDirectories(databaseFullPath, "backup_*");
                    // Every earlier backup_ folder is removed recursively, so after a run at most
                    // one backup exists: the one created below.
                    foreach (var oldBackupDirectory in backupDirectories)
                    {
                        System.IO.Directory.Delete(oldBackupDirectory, true);
                    }

                    // Get all files in the directory
                    string[] files = System.IO.Directory.GetFiles(databaseFullPath);

                    // Make backup files
                    string newBackupDirectory =
                        DateTime.Now.ToString("yyyyMMddHHmmss");
                    // The name is timestamped to the second. Because the old backups were just
                    // deleted, the folder is new, and File.Copy without overwrite does not
                    // collide.
                    string backupDirectory = System.IO.Path.Combine(databaseFullPath, "backup_" + newBackupDirectory);
                    System.IO.Directory.CreateDirectory(backupDirectory);
                    // Parallel.ForEach blocks until every copy has finished, so every backup is
                    // complete before any original is truncated in the next loop.
                    System.Threading.Tasks.Parallel.ForEach(files, file =>
                    {
                        var fileName = System.IO.Path.GetFileName(file);
                        var newFile = System.IO.Path.Combine(backupDirectory, fileName);
                        System.IO.File.Copy(file, newFile);
                    });

                    // Keep only the last 3 lines of each file in parallel 
                    System.Threading.Tasks.Parallel.ForEach(files, file =>
                    {
                        var lines = System.IO.File.ReadAllLines(file);
                        var newLines = lines.Skip(lines.Length - 3).ToList();
                        System.IO.File.WriteAllLines(file, newLines);
                    });
                }
            }
            catch (Exception e)
            {
                // An error stops the clean-up part-way. For example, if a copy fails, some
                // originals may be left untrimmed.
                this.LogError("Error in CleanPluginDatabase in StartUpFeature", e);
            }
        }


        /// <summary>
        /// This is the delegate type through which Host.Invoke in the mode-change handler passes
        /// the view name and the visibility flag to the host.
        /// </summary>
        private delegate void Panels_SetIsTabVisible(string viewName, bool tabVisible);

        /// <summary>
        /// One constant serves both as the published view name and as the name sent in the
        /// tab-visibility call, so the two always refer to the same panel.
        /// </summary>
        public const string VIEW_NAME = "BritemexTimberFramePanel";

        private delegate void Panels_Hide(string viewName);

        /// <summary>
        /// Static, so every instance reads the same result. It is set only in the mode-change
        /// handler.
        /// </summary>
        public static LicenseCheck License;

        [PublishedView(VIEW_NAME)]
        [PublishedViewMetadata("Panel.Location", "Side")]
        [PublishedViewMetadata("Panel.HeaderTextKey", @"Britemex - Frame panel")]
        [PublishedViewMetadata("Panel.HeaderGeometryKey", "Geometry.Cloud")]
        [PublishedViewMetadata("FusionMacros.EnableUITracking", true)]
        public ViewModel CreateMainWindow(object parameter)
        {
            // The side panel's entry view returns an empty view model, so this method holds no
            // state of its own.
            return new EmptyMainControlViewModel();
        }


        [PublishedView("Britemex.Timber.Frame.MainControl", Documentation = "", ViewType = typeof(MainControl))]
        [PublishedViewMetadata("FusionMacros.EnableUITracking", true)]
        public ViewModel MainControl(object parameter)
        {
            // A new view model is created for each request, so separate openings of a view share
            // no state through this class.
            return new MainControlViewModel();
        }

        [PublishedView("Britemex.Timber.Frame.GeneralControl", Documentation = "", ViewType = typeof(GeneralControl))]
        [PublishedViewMetadata("FusionMacros.EnableUITracking", true)]
        public ViewModel GeneralControl(object parameter)
        {
            return new GeneralControlViewModel();
        }

        [PublishedView("Britemex.Timber.Frame.Opening", Documentation = "", ViewType = typeof(OpeningControl))]
        public ViewModel OpeningControl(object parameter)
        {
            return new OpeningControlViewModel();
        }

        [PublishedView("Britemex.Timber.Frame.Plate", Documentation = "", ViewType = typeof(PlateControl))]
        public ViewModel PlateControl(object parameter)
        {
            return new PlateControlViewModel();
        }

        [PublishedView("Britemex.Timber.Frame.AnchorLine", Documentation = "", ViewType = typeof(AnchorControl))]
        public ViewModel AnchorControl(object parameter)
        {
            return new AnchorControlViewModel();
        }

        [PublishedView("Britemex.Timber.Frame.Profile", Documentation = "", ViewType = typeof(ProfileControl))]
        public ViewModel ProfileControl(object parameter)
        {
            return new ProfileControlViewModel();
        }

        [PublishedView("Britemex.Timber.Frame.Random", Documentation = "", ViewType = typeof(RandomControl))]
        public ViewModel RandomControl(object parameter)
        {
            return new RandomControlViewModel();
        }

        [PublishedView("Britemex.Timber.Frame.Detail", Documentation = "", ViewType = typeof(DetailControl))]
        public ViewModel DetailControl(object parameter)
        {
            return new DetailControlViewModel();
        }

        [PublishedView("Britemex.Timber.Frame.NailLineOutside", Documentation = "", ViewType = typeof(NailLineControl))]
        public ViewModel NailLineControl(object parameter)
        {
            return new NailLineControlViewModel();
        }

        [PublishedView("Britemex.Timber.Frame.Electra", Documentation = "", ViewType = typeof(ElectraControl))]
        public ViewModel ElectraControl(object parameter)
        {
            return new ElectraControlViewModel();
        }

        [PublishedView("Britemex.Timber.Frame.Windows.PartPropertiesWindow", Documentation = "", ViewType = typeof(PartPropertiesWindow))]
        public ViewModel PartPropertiesWindow(object parameter)
        {
            // If the parameter is of any other type, the `as` cast gives null and the view model
            // receives null.
            return new PartPropertiesWindowViewModel(parameter as PartPropertiesInput);
        }

        [PublishedView("Britemex.Timber.Frame.Windows.UdaWindow", Documentation = "", ViewType = typeof(UdaWindow))]
        public ViewModel UdaWindow(object parameter)
        {
            // The parameter is cast the same way. With a null input, the UDA view model's
            // constructor logs an error and leaves its collections unset.
            return new UdaWindowViewModel(parameter as UdaWindowInput);
        }

        [PublishedView("Britemex.Timber.Frame.Windows.CopyWindow", Documentation = "", ViewType = typeof(CopyWindow))]
        public ViewModel CopyWindow(object parameter)
        {
            return new CopyWindowViewModel(parameter as CopyWindowInput);
        }

        /// <summary>
        /// The two license windows take no input and ignore the parameter.
        /// </summary>
        [PublishedView("Britemex.Timber.Frame.Windows.LicenseTrialWindow", Documentation = "", ViewType = typeof(LicenseTrialWindow))]
        public ViewModel LicenseTrialWindow(object parameter)
        {
            return new LicenseTrialWindowViewModel();
        }

        [PublishedView("Britemex.Timber.Frame.Windows.LicenseBuyWindow", Documentation = "", ViewType = typeof(LicenseBuyWindow)) ]
        public ViewModel LicenseBuyWindow(object parameter)
        {
            return new LicenseBuyWindowViewModel();
        }

        [PublishedView("Britemex.Timber.Frame.Windows.OpeningLoadWindow", Documentation = "", ViewType = typeof(OpeningLoadWindow))]
        public ViewModel OpeningLoadWindow(object parameter)
        {
            // Built from an OpeningLoadWindowInput parameter. A parameter of any other type gives
            // null.
            return new OpeningLoadWindowViewModel(parameter as OpeningLoadWindowInput);
        }
    }
}
