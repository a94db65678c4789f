/*
 * Keeps the plates tab in step with the frame's outside and inside plate lists. Activation stores
 * the ViewModelSetup and picks one current plate for each side from the session, falling back to
 * that side's first plate. ActivateDirectModification shows handles for one plate at a time and
 * records that plate in the session under the side it belongs to. The grid selection handlers
 * update the current plate and a per-side dictionary of rows, which the preview-save commands turn
 * into the setting to save. The load commands append plates with new Guids, and every command that
 * changes a list or a plate ends with Input.UpdatePlugin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Fusion;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using TimberFrame.PanelCode.SubControls.PlateControls.SubSetting;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.DirectModification.Manipulators.PlateManipulators;
using TimberFrame.PluginCode.DirectModification.Pickers.SplitLinePickers;
using TimberFrame.PluginCode.DirectModification.Session;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;

namespace TimberFrame.PanelCode.SubControls.PlateControls
{
    /// <summary>
    /// View model of the plates tab: the outside and inside plates of the frame, the selected one of
    /// each, its split-line handles in the model, and the save/load of plate settings.
    /// </summary>
    public class PlateControlViewModel : WindowViewModel
    {
        /// <summary>
        /// Grid rows selected for saving, keyed by Guid; rebuilt on activation and on every grid
        /// selection change.
        /// </summary>
        private Dictionary<Guid, Plate> _selectedItemsOutside;
        /// <summary>
        /// The same as the outside dictionary, for the inside grid. It is kept separate so each
        /// side saves only its own rows.
        /// </summary>
        private Dictionary<Guid, Plate> _selectedItemsInside;
        /// <summary>
        /// Set only by activation. While it is null every command returns early.
        /// </summary>
        private ViewModelSetup _input;
        /// <summary>
        /// There is one current plate per side. Both stay set, even though only one plate shows
        /// handles at a time.
        /// </summary>
        private Plate _selectedOutsidePlate;
        private Plate _selectedInsidePlate;
        /// <summary>
        /// The settings handed to the save/load controls. In this class only the preview-save
        /// commands replace them.
        /// </summary>
        private PlateOutsideSetting _plateOutsideSetting;
        private PlateInsideSetting _plateInsideSetting;

        public ViewModelSetup Input
        {
            get => _input;
            set => SetValue(ref _input, value);
        }

        public Plate SelectedOutsidePlate
        {
            get => _selectedOutsidePlate;
            set => SetValue(ref _selectedOutsidePlate, value);
        }

        public Plate SelectedInsidePlate
        {
            get => _selectedInsidePlate;
            set => SetValue(ref _selectedInsidePlate, value);
        }

        public PlateOutsideSetting PlateOutsideSetting
        {
            get => _plateOutsideSetting;
            set => SetValue(ref _plateOutsideSetting, value);
        }

        public PlateInsideSetting PlateInsideSetting
        {
            get => _plateInsideSetting;
            set => SetValue(ref _plateInsideSetting, value);
        }

        /// <summary>
        /// A null input clears Input, so every command returns early until the next activation.
        /// Otherwise the plates saved in the session are selected again (the first of each side
        /// when none matches) and the outside plate gets its handles.
        /// </summary>
        [PublishedMethod]
        public void Activate_BritemexTimberFrame_PlateControl(ViewModelSetup input)
        {
            try
            {
                if (input != null)
                {
                    // New dictionaries for each activation, so rows picked under an earlier input
                    // are not saved with this one.
                    _selectedItemsOutside = new Dictionary<Guid, Plate>();
                    _selectedItemsInside = new Dictionary<Guid, Plate>();
                    Input = input;
                    var frame = input.ViewModel.General.Frame;
                    // Compared with Guid.Equals against the session value. With no match, or no
                    // session data, the side's first plate is taken, and the result is null only
                    // when the side is empty.
                    SelectedOutsidePlate = frame.OutsidePlates.FirstOrDefault(s => s.Guid.Equals(input.SessionData?.OutsidePlateGuid))
                                           ?? frame.OutsidePlates.FirstOrDefault();
                    SelectedInsidePlate = frame.InsidePlates.FirstOrDefault(s => s.Guid.Equals(input.SessionData?.InsidePlateGuid))
                                          ?? frame.InsidePlates.FirstOrDefault();
                    // Handles go to the outside plate when one exists, and otherwise to the inside
                    // plate. When both sides are empty nothing is cleared or attached.
                    ActivateDirectModification(SelectedOutsidePlate ?? SelectedInsidePlate);
                }
                else
                {
                    Input = null;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Activate_BritemexTimberFrame_PlateControl in PlateControlViewModel", ex);
            }
        }

        /// <summary>
        /// Shows the handles of one plate: its vertical and its horizontal split lines. A null plate
        /// leaves the current handles in place.
        /// </summary>
        private void ActivateDirectModification(Plate plate)
        {
            try
            {
                if (plate == null)
                {
                    return;
                }

                // Clearing both managers removes the handles of the plate shown before, on either
                // side.
                Input.EventArgs.Connection.ManipulatorManager.Clear();
                Input.EventArgs.Connection.HandleInteractor.Clear();
                // The side is decided by membership of the inside list. Any plate not in that list
                // is recorded as the outside plate.
                if (Input.ViewModel.General.Frame.InsidePlates.Contains(plate))
                {
                    SessionHandler.SaveInsidePlate(Input.Session, ActiveControl.Plate, plate.Guid);
                }
                else
                {
                    SessionHandler.SaveOutsidePlate(Input.Session, ActiveControl.Plate, plate.Guid);
                }

                // Two manipulators are attached to the same plate object, so both edit the plate
                // that Input's view model holds.
                Input.EventArgs.Connection.ManipulatorManager.Attach(new PlateManipulator(Input, plate));
                Input.EventArgs.Connection.ManipulatorManager.Attach(new HorizontalPlateManipulator(Input, plate));
            }
            catch (Exception ex)
            {
                this.LogError("Error in ActivateDirectModification in PlateControlViewModel", ex);
            }
        }

        [CommandHandler]
        public void SelectionOutsideChanged(object args)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                // The dictionary is rebuilt before the check below. An empty grid selection
                // therefore empties the rows to save, while the current plate and its handles
                // stay.
                _selectedItemsOutside = SelectedItems(args);
                if (args is SelectionChangedEventArgs e && e.OriginalSource is DataGrid dataGrid && dataGrid.SelectedItem is Plate plate)
                {
                    SelectedOutsidePlate = plate;
                    ActivateDirectModification(plate);
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SelectionOutsideChanged in PlateControlViewModel", ex);
            }
        }

        [CommandHandler]
        public void SelectionInsideChanged(object args)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                // Same steps as the outside handler, applied to the inside dictionary and the
                // inside plate.
                _selectedItemsInside = SelectedItems(args);
                if (args is SelectionChangedEventArgs e && e.OriginalSource is DataGrid dataGrid && dataGrid.SelectedItem is Plate plate)
                {
                    SelectedInsidePlate = plate;
                    ActivateDirectModification(plate);
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SelectionInsideChanged in PlateControlViewModel", ex);
            }
        }

        /// <summary>The grid's selected plates keyed by Guid; a plate listed twice is held once.</summary>
        private static Dictionary<Guid, Plate> SelectedItems(object args)
        {
            var items = new Dictionary<Guid, Plate>();
            // Arguments of any other shape give an empty dictionary, which clears that side's rows
            // to save.
            if (args is SelectionChangedEventArgs e && e.OriginalSource is DataGrid dataGrid)
            {
                foreach (var plate in dataGrid.SelectedItems.OfType<Plate>())
                {
                    if (!items.ContainsKey(plate.Guid))
                    {
                        items.Add(plate.Guid, plate);
                    }
                }
            }

            return items;
        }

        [CommandHandler]
        public void AddOutsidePlate()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                // The default plate is appended, so Last() below returns it.
                Input.ViewModel.General.Frame.OutsidePlates.Add(Plate.GetDefaultOutside());
                SelectedOutsidePlate = Input.ViewModel.General.Frame.OutsidePlates.Last();
                // Only the session is updated here. The handles shown stay as they were until a
                // grid selection or activation changes them.
                SessionHandler.SaveOutsidePlate(Input.Session, ActiveControl.Plate, SelectedOutsidePlate.Guid);
                Input.UpdatePlugin();
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddOutsidePlate in PlateControlViewModel", ex);
            }
        }

        [CommandHandler]
        public void AddInsidePlate()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                // Same steps as AddOutsidePlate, for the inside list.
                Input.ViewModel.General.Frame.InsidePlates.Add(Plate.GetDefaultInside());
                SelectedInsidePlate = Input.ViewModel.General.Frame.InsidePlates.Last();
                SessionHandler.SaveInsidePlate(Input.Session, ActiveControl.Plate, SelectedInsidePlate.Guid);
                Input.UpdatePlugin();
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddInsidePlate in PlateControlViewModel", ex);
            }
        }

        [CommandHandler]
        public void AddOutsideSplitLine()
        {
            try
            {
                // With no outside plate selected the command does nothing.
                if (Input != null && SelectedOutsidePlate != null)
                {
                    AddSplitLine(SelectedOutsidePlate);
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddOutsideSplitLine in PlateControlViewModel", ex);
            }
        }

        [CommandHandler]
        public void AddInsideSplitLine()
        {
            try
            {
                // With no inside plate selected the command does nothing.
                if (Input != null && SelectedInsidePlate != null)
                {
                    AddSplitLine(SelectedInsidePlate);
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddInsideSplitLine in PlateControlViewModel", ex);
            }
        }

        /// <summary>
        /// Each pick on the plate adds a vertical split line across it, where the plate is split
        /// (an end line, stored in local coordinates); its split lines become manual, so that the
        /// plug-in keeps them.
        /// </summary>
        private void AddSplitLine(Plate plate)
        {
            // Picking happens in the model, so the picker gets the plate's contour taken from
            // local to global coordinates.
            var picker = new SplitLinePicker(Input.EventArgs, plate.Contour.Select(s => Input.MatrixToGlobal.Transform(s)).ToList());
            picker.OnPickPointsCompletedEvent += pickedPoints =>
            {
                // Only the first two picked points are used. They are taken back to local
                // coordinates to form the split segment.
                var line = new Segment3(Input.MatrixToLocal.Transform(pickedPoints[0]), Input.MatrixToLocal.Transform(pickedPoints[1]));
                // Every split line added here gets StanchionPosition.EndLine.
                plate.SplitLines.Add(new StanchionSegment(line) { StanchionPosition = StanchionPosition.EndLine });
                plate.ManualSplitLines = true;
                // UpdatePlugin runs in the callback, after the line has been added, not when
                // picking starts.
                Input.UpdatePlugin();
            };
            picker.StartPicking("Kies een naad op de plaat");
        }

        [CommandHandler]
        public void RemoveOutsidePlate()
        {
            try
            {
                if (Input != null && SelectedOutsidePlate != null)
                {
                    Input.ViewModel.General.Frame.OutsidePlates.Remove(SelectedOutsidePlate);
                    // After removal the last plate of the side becomes selected, or none. The
                    // handles and the session entry are not rebuilt here.
                    SelectedOutsidePlate = Input.ViewModel.General.Frame.OutsidePlates.LastOrDefault();
                    Input.UpdatePlugin();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in RemoveOutsidePlate in PlateControlViewModel", ex);
            }
        }

        [CommandHandler]
        public void RemoveInsidePlate()
        {
            try
            {
                if (Input != null && SelectedInsidePlate != null)
                {
                    Input.ViewModel.General.Frame.InsidePlates.Remove(SelectedInsidePlate);
                    // Same steps as RemoveOutsidePlate, for the inside list.
                    SelectedInsidePlate = Input.ViewModel.General.Frame.InsidePlates.LastOrDefault();
                    Input.UpdatePlugin();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in RemoveInsidePlate in PlateControlViewModel", ex);
            }
        }

        /// <summary>With no rows selected the previous setting is kept.</summary>
        [CommandHandler]
        public void PlateOutsidePreviewSaveCommand()
        {
            try
            {
                if (_selectedItemsOutside.Any())
                {
                    // The setting gets a new list that holds the selected plate objects
                    // themselves.
                    PlateOutsideSetting = new PlateOutsideSetting { Plates = _selectedItemsOutside.Values.ToList() };
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in PlateOutsidePreviewSaveCommand in PlateControlViewModel", ex);
            }
        }

        [CommandHandler]
        public void PlateInsidePreviewSaveCommand()
        {
            try
            {
                if (_selectedItemsInside.Any())
                {
                    // The inside counterpart, with the same rule when no rows are selected.
                    PlateInsideSetting = new PlateInsideSetting { Plates = _selectedItemsInside.Values.ToList() };
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in PlateInsidePreviewSaveCommand in PlateControlViewModel", ex);
            }
        }

        /// <summary>
        /// Adds the loaded outside plates, each with a new Guid so that loading twice gives distinct
        /// plates; the last one is selected.
        /// </summary>
        [CommandHandler]
        public void SourceChangedOutsideCommand(object obj)
        {
            try
            {
                if (Input != null && obj is SubSaveLoadPanelControlEventArgs args && args.Object is PlateOutsideSetting setting)
                {
                    foreach (var plate in setting.Plates)
                    {
                        // The Guid is replaced on the loaded plate object itself, before it joins
                        // the frame.
                        plate.Guid = Guid.NewGuid();
                        Input.ViewModel.General.Frame.OutsidePlates.Add(plate);
                    }

                    // When the setting holds plates, the last entry is the last plate loaded,
                    // because they were appended.
                    SelectedOutsidePlate = Input.ViewModel.General.Frame.OutsidePlates.Last();
                    // Recorded so that a later activation selects the loaded plate again.
                    SessionHandler.SaveOutsidePlate(Input.Session, ActiveControl.Plate, SelectedOutsidePlate.Guid);
                    Input.UpdatePlugin();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SourceChangedOutsideCommand in PlateControlViewModel", ex);
            }
        }

        [CommandHandler]
        public void SourceChangedInsideCommand(object obj)
        {
            try
            {
                if (Input != null && obj is SubSaveLoadPanelControlEventArgs args && args.Object is PlateInsideSetting setting)
                {
                    foreach (var plate in setting.Plates)
                    {
                        // Same as the outside load: a new Guid for each plate before it is added.
                        plate.Guid = Guid.NewGuid();
                        Input.ViewModel.General.Frame.InsidePlates.Add(plate);
                    }

                    // The last inside plate loaded becomes the current one and is recorded in the
                    // session.
                    SelectedInsidePlate = Input.ViewModel.General.Frame.InsidePlates.Last();
                    SessionHandler.SaveInsidePlate(Input.Session, ActiveControl.Plate, SelectedInsidePlate.Guid);
                    Input.UpdatePlugin();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SourceChangedInsideCommand in PlateControlViewModel", ex);
            }
        }
    }
}
