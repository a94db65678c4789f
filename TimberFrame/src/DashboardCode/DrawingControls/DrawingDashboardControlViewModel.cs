/*
 * The view model behind the drawing dashboard holds the grid dimension, frame dimension and
 * assembly dimension settings, plus the names of the .dim attribute files found in the
 * environment. The constructor fills these from defaults, the file list and the stored JSON
 * setting. Command handlers then act on the current state: they swap settings in from a loaded
 * sub-setting, bundle the current pair for saving, run a creator for frame or grid dimensions, or
 * write the assembly setting to the model's attributes folder. Every constructor and handler
 * catches and logs its own exceptions, so a failure never reaches the caller.
 */
using Fusion;
using TimberFrame.DashboardCode.DrawingControls.Creators.FrameDimensionCreators;
using TimberFrame.DashboardCode.DrawingControls.Creators.FrameDimensionCreators.Models;
using TimberFrame.DashboardCode.DrawingControls.Creators.GridDimensionCreators;
using TimberFrame.DashboardCode.DrawingControls.Creators.GridDimensionCreators.Models;
using TimberFrame.DashboardCode.DrawingControls.Models;
using TimberFrame.DashboardCode.DrawingControls.SubSettings;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using Newtonsoft.Json;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Drawing;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Solid;
using Britemex.Logger.BaseLogger.Extensions;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;

namespace TimberFrame.DashboardCode.DrawingControls
{
    public class DrawingDashboardControlViewModel : WindowViewModel
    {
        private GridDimension _gridDimension;
        private FrameDimension _frameDimension;
        private ObservableCollection<string> _dimensionSettings;
        private DimensionSubSetting _dimensionSubSetting;
        private AssemblyDimensionSetting _assemblyDimensionSetting;

        public GridDimension GridDimension
        {
            get => _gridDimension;
            set => SetValue(ref _gridDimension, value, nameof(GridDimension));
        }
        public FrameDimension FrameDimension
        {
            get => _frameDimension;
            set => SetValue(ref _frameDimension, value, nameof(FrameDimension));
        }

        public ObservableCollection<string> DimensionSettings
        {
            get => _dimensionSettings;
            set => SetValue(ref _dimensionSettings, value, nameof(DimensionSettings));
        }

        public DimensionSubSetting DimensionSubSetting
        {
            get => _dimensionSubSetting;
            set => SetValue(ref _dimensionSubSetting, value, nameof(DimensionSubSetting));
        }

        public AssemblyDimensionSetting AssemblyDimensionSetting
        {
            get => _assemblyDimensionSetting;
            set => SetValue(ref _assemblyDimensionSetting, value, nameof(AssemblyDimensionSetting));
        }

        public DrawingDashboardControlViewModel()
        {
            try
            {
                // If one step throws, the later steps are skipped and their properties stay null.
                // DimensionPreviewSave and SaveAssemblyDimensionSetting replace a null with
                // defaults, and CreateGridDimension returns on one.
                this.GridDimension = GridDimension.GetDefault();
                this.FrameDimension = FrameDimension.GetDefault();
                this.DimensionSettings = GetDimensionSettings();
                this.AssemblyDimensionSetting = AssemblyDimensionSetting.LoadSetting();
            }
            catch (Exception e) { this.LogError("Error in DrawingDashboardControlViewModel in DrawingDashboardControlViewModel", e); }
        }

        [CommandHandler]
        public void DimensionSettingChanged(object obj)
        {
            try
            {
                // Only a save/load panel event whose payload is a DimensionSubSetting is handled.
                // Any other argument is ignored without logging.
                if (obj is SubSaveLoadPanelControlEventArgs args)
                {
                    if (args.Object is DimensionSubSetting dimensionSetting)
                    {
                        // Assigning null before the loaded value makes each property pass through
                        // a different value first. A setter that skips equal values therefore
                        // still sees a change, even when the same instance is set again.
                        FrameDimension = null;
                        FrameDimension = dimensionSetting.FrameDimension;
                        GridDimension = null;
                        GridDimension = dimensionSetting.GridDimension;
                    }
                }
            }
            catch (Exception e) { this.LogError("Error in DimensionSettingChanged in DrawingDashboardControlViewModel", e); }
        }

        [CommandHandler]
        public void DimensionPreviewSave()
        {
            try
            {
                // Missing parts are replaced with defaults so the bundled sub-setting never holds
                // a null grid or frame setting.
                if (FrameDimension == null)
                {
                    FrameDimension = FrameDimension.GetDefault();
                }
                if (GridDimension == null)
                {
                    GridDimension = GridDimension.GetDefault();
                }
                // The bundle references the same instances the dashboard edits, not copies, so
                // later edits also change this object.
                var dimSetting = new DimensionSubSetting
                {
                    GridDimension = this.GridDimension,
                    FrameDimension = this.FrameDimension
                };
                // Publishing the bundle through this property is the command's only output.
                // Nothing is written to disk here.
                DimensionSubSetting = dimSetting;
            }
            catch (Exception e)
            {
                this.LogError("Error in DimensionPreviewSave in DrawingDashboardControlViewModel", e);
            }
        }

        private ObservableCollection<string> GetDimensionSettings()
        {
            try
            {
                ObservableCollection<string> settings = EnvironmentFiles.GetAttributeFiles(".dim").ToObservableCollection();
                // Keeps only the bare file name, so a path ending in standard.dim becomes
                // standard.
                settings = settings.Select(Path.GetFileNameWithoutExtension).ToList().ToObservableCollection();
                return new ObservableCollection<string>(settings);
            }
            catch (Exception e) { this.LogError("Error in GetDimensionSettings in DrawingDashboardControlViewModel", e); }
            // On failure the list is empty rather than null, so anything bound to it still gets a
            // collection.
            return new ObservableCollection<string>();
        }

        [CommandHandler]
        public void CreateGeneralDrawingDimension()
        {
            try
            {
                // A new creator is built on each call from whatever FrameDimension holds at that
                // moment.
                new FrameDimensionCreator(FrameDimension).Create();
            }
            catch (Exception e) { this.LogError("Error in CreateGeneralDrawingDimension in DrawingDashboardControlViewModel", e); }
        }

        [CommandHandler]
        public void CreateGridDimension()
        {
            try
            {
                // Without grid settings nothing is created and nothing is logged.
                if (GridDimension == null)
                {
                    return;
                }
                new GridDimensionCreator(GridDimension).Create();
            }
            catch (Exception e) { this.LogError("Error in CreateGridDimension in DrawingDashboardControlViewModel", e); }
        }

        [CommandHandler]
        public void SaveAssemblyDimensionSetting()
        {

            try
            {
                if (AssemblyDimensionSetting == null)
                {
                    AssemblyDimensionSetting = AssemblyDimensionSetting.GetDefault();
                }
                var model = new Tekla.Structures.Model.Model();
                string modelPath = model.GetInfo().ModelPath;
                // This is the model's attributes folder and the same file name that
                // AssemblyDimensionSetting.LoadSetting looks up.
                string attributeFile = Path.Combine(modelPath, "attributes", "britemex_assembly_dimension.json");
                // CreateText overwrites an existing file. If the attributes folder is missing it
                // throws, and the error is only logged.
                using (StreamWriter file = File.CreateText(attributeFile))
                {
                    var serializerSettings = new JsonSerializer() { Formatting = Formatting.Indented };
                    serializerSettings.Serialize(file, AssemblyDimensionSetting);
                }
            }
            catch (Exception e) { this.LogError("Error in SaveAssemblyDimensionSetting in DrawingDashboardControlViewModel", e); }
        }
    }
}
