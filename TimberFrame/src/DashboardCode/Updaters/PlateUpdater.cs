/*
 * Copies plate settings chosen on the dashboard into every given frame plugin component. For each
 * component, Update reads its main window view model and overwrites the properties of the selected
 * outside and inside layers, one flag per layer. It then reports progress, writes the view model
 * to the database and calls Modify. Cancellation is checked before each component, so components
 * already handled keep their changes. A single try around the loop means an exception stops every
 * remaining component.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TimberFrame.DashboardCode.Models;
using TimberFrame.PluginCode.Plugin.ViewModels;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using Tekla.Structures.Geometry3d;
using Britemex.Logger.BaseLogger.Extensions;
using Tekla.Structures.Model;

namespace TimberFrame.DashboardCode.Updaters
{
    public class PlateUpdater : BaseUpdater
    {
        private readonly PlateData _data;
        private readonly List<Component> _framePlugins;
        private readonly CancellationToken _cancellationToken;

        public PlateUpdater(PlateData data,
                            List<Component> framePlugins,
                            CancellationToken cancellationToken)
        {
            _data = data;
            _framePlugins = framePlugins;
            _cancellationToken = cancellationToken;
        }

        public void Update()
        {
            try
            {
                // A double keeps the percentage from integer division: with 4 components, after
                // the second one (1 + 1) / 4.0 * 100 = 50. With no components the loop body never
                // runs and no progress is reported.
                double totalSteps = _framePlugins.Count;

                for (int i = 0; i < _framePlugins.Count; i++)
                {
                    // Checked only between components, so a component already in progress is
                    // always finished, including its Modify.
                    if (_cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    var script = _framePlugins[i];
                    var viewmodel = script.GetMainWindowViewModel<MainWindowViewModel>();

                    // Flags map to plate indices 0, 1 and 2, and each flag matches one index only,
                    // so each plate is updated at most once. Plates at index 3 and above are never
                    // touched.
                    for (int p = 0; p < viewmodel.General.Frame.OutsidePlates.Count; p++)
                    {
                        Plate plate = viewmodel.General.Frame.OutsidePlates[p];
                        if (_data.FirstOutsideLayer && p == 0)
                        {
                            UpdateOutsidePlate(plate);
                        }
                        if (_data.SecondOutsideLayer && p == 1)
                        {
                            UpdateOutsidePlate(plate);
                        }
                        if (_data.ThirdOutsideLayer && p == 2)
                        {
                            UpdateOutsidePlate(plate);
                        }
                    }
                    for (int p = 0; p < viewmodel.General.Frame.InsidePlates.Count; p++)
                    {
                        Plate plate = viewmodel.General.Frame.InsidePlates[p];
                        if (_data.FirstInsideLayer && p == 0)
                        {
                            UpdateInsidePlate(plate);
                        }
                        if (_data.SecondInsideLayer && p == 1)
                        {
                            UpdateInsidePlate(plate);
                        }
                        if (_data.ThirdInsideLayer && p == 2)
                        {
                            UpdateInsidePlate(plate);
                        }
                    }
                    // Progress is raised before the database write and Modify, so 100 percent is
                    // reported while the last component is still being saved.
                    var percentage = ((i + 1) / totalSteps) * 100;
                    this.OnProgressChanged(percentage);
                    // The edited view model is appended to the database before Modify applies it
                    // to the model component.
                    script.AppendLineToDatabase(viewmodel);
                    script.Modify();
                }
            }
            catch (Exception e)
            {
                // Reached when any component fails, leaving later components unchanged while
                // earlier ones keep their edits.
                this.LogError("Error in Update in OpeningUpdater", e);
            }
        }

        /// <summary>
        /// Every selected outside layer receives the same OutsidePlate values from the dashboard
        /// data.
        /// </summary>
        private void UpdateOutsidePlate(Plate frameBeam)
        {
            try
            {
                // Each property is passed to the BaseUpdater helper together with its dashboard
                // counterpart, and the returned value is written back. An exception partway
                // through leaves the earlier properties changed and the later ones as they were.
                frameBeam.PlateQ.Profile = UpdateString(frameBeam.PlateQ.Profile, _data.OutsidePlate.PlateQ.Profile);
                frameBeam.PlateQ.Material = UpdateString(frameBeam.PlateQ.Material, _data.OutsidePlate.PlateQ.Material);
                frameBeam.PlateQ.Finish = UpdateString(frameBeam.PlateQ.Finish, _data.OutsidePlate.PlateQ.Finish);
                frameBeam.PlateQ.Thickness = UpdateDouble(frameBeam.PlateQ.Thickness, _data.OutsidePlate.PlateQ.Thickness);
                frameBeam.PlateQ.Class = UpdatInt(frameBeam.PlateQ.Class, _data.OutsidePlate.PlateQ.Class);
                frameBeam.PlateQ.PartPrefix = UpdateString(frameBeam.PlateQ.PartPrefix, _data.OutsidePlate.PlateQ.PartPrefix);
                frameBeam.PlateQ.PartNumber = UpdatInt(frameBeam.PlateQ.PartNumber, _data.OutsidePlate.PlateQ.PartNumber);
                frameBeam.PlateQ.AssemblyPrefix = UpdateString(frameBeam.PlateQ.AssemblyPrefix, _data.OutsidePlate.PlateQ.AssemblyPrefix);
                frameBeam.PlateQ.AssemblyNumber = UpdatInt(frameBeam.PlateQ.AssemblyNumber, _data.OutsidePlate.PlateQ.AssemblyNumber);
            }
            catch (Exception e)
            {
                this.LogError("Error in UpdateOutsidePlate in OpeningUpdater", e);
            }
        }

        /// <summary>
        /// Mirrors UpdateOutsidePlate but takes its values from InsidePlate.
        /// </summary>
        private void UpdateInsidePlate(Plate frameBeam)
        {
            try
            {
                frameBeam.PlateQ.Profile = UpdateString(frameBeam.PlateQ.Profile, _data.InsidePlate.PlateQ.Profile);
                frameBeam.PlateQ.Material = UpdateString(frameBeam.PlateQ.Material, _data.InsidePlate.PlateQ.Material);
                frameBeam.PlateQ.Finish = UpdateString(frameBeam.PlateQ.Finish, _data.InsidePlate.PlateQ.Finish);
                frameBeam.PlateQ.Thickness = UpdateDouble(frameBeam.PlateQ.Thickness, _data.InsidePlate.PlateQ.Thickness);
                frameBeam.PlateQ.Class = UpdatInt(frameBeam.PlateQ.Class, _data.InsidePlate.PlateQ.Class);
                frameBeam.PlateQ.PartPrefix = UpdateString(frameBeam.PlateQ.PartPrefix, _data.InsidePlate.PlateQ.PartPrefix);
                frameBeam.PlateQ.PartNumber = UpdatInt(frameBeam.PlateQ.PartNumber, _data.InsidePlate.PlateQ.PartNumber);
                frameBeam.PlateQ.AssemblyPrefix = UpdateString(frameBeam.PlateQ.AssemblyPrefix, _data.InsidePlate.PlateQ.AssemblyPrefix);
                frameBeam.PlateQ.AssemblyNumber = UpdatInt(frameBeam.PlateQ.AssemblyNumber, _data.InsidePlate.PlateQ.AssemblyNumber);
            }
            catch (Exception e)
            {
                this.LogError("Error in UpdateInsidePlate in OpeningUpdater", e);
            }
        }
    }
}
