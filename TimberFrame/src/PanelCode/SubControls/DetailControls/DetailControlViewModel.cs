/*
 * Drives the detail panel by keeping the detail and detail-line lists of Input.ViewModel.General,
 * the current selection and the direct-modification manipulator in step.
 * Activate_BritemexTimberFrame_DetailControl must run first, because it sets Input, creates both
 * selection dictionaries and restores the last selection from the session data. The grid selection
 * handlers then rebuild those dictionaries, write the chosen Guids to the session through
 * SessionHandler and attach a DetailManipulator for the selected detail. The preview-save commands
 * package the multi-selection into sub-setting objects, and the source-changed commands append
 * loaded ones under fresh Guids before calling Input.UpdatePlugin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using TimberFrame.PanelCode.SubControls.DetailControls.SubSetting;
using TimberFrame.PluginCode.DirectModification;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.DirectModification.Manipulators.DetailManipulators;
using TimberFrame.PluginCode.DirectModification.Session;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;

namespace TimberFrame.PanelCode.SubControls.DetailControls
{
    public class DetailControlViewModel : Fusion.WindowViewModel
    {
        /// <summary>
        /// Multi-selection of the detail grid keyed by Guid, created at activation, replaced on
        /// each detail selection change and read by DetailPreviewSaveCommand.
        /// </summary>
        private Dictionary<Guid, Detail> _selectedItemsDetails;

        /// <summary>
        /// Multi-selection of the detail-line grid, kept the same way and read by
        /// DetailLinePreviewSaveCommand.
        /// </summary>
        private Dictionary<Guid, DetailLine> _selectedItemsDetailLines;

        /// <summary>
        /// Setup passed at activation; the grid handlers and the add and remove commands return
        /// early while it is null.
        /// </summary>
        private ViewModelSetup _input;
        public ViewModelSetup Input
        {
            get => _input;
            set => SetValue(ref _input, value);
        }

        private Detail _selectedDetail;
        public Detail SelectedDetail
        {
            get => _selectedDetail;
            set => SetValue(ref _selectedDetail, value);
        }

        private DetailLine _selectedDetailLine;
        public DetailLine SelectedDetailLine
        {
            get => _selectedDetailLine;
            set => SetValue(ref _selectedDetailLine, value);
        }

        private DetailSubSetting _detailSubSetting;
        public DetailSubSetting DetailSubSetting
        {
            get => _detailSubSetting;
            set => SetValue(ref _detailSubSetting, value);
        }

        private DetailLineSubSetting _detailLineSubSetting;
        public DetailLineSubSetting DetailLineSubSetting
        {
            get => _detailLineSubSetting;
            set => SetValue(ref _detailLineSubSetting, value);
        }


        #region Loading
        /// <summary>
        /// Entry point called with the panel's setup; a null setup only clears Input and leaves the
        /// earlier selections and dictionaries as they were.
        /// </summary>
        [Fusion.PublishedMethod]
        public void Activate_BritemexTimberFrame_DetailControl(ViewModelSetup input)
        {
            try
            {
                if (input != null)
                {
                    // Fresh dictionaries, so a multi-selection from a previous activation cannot
                    // be packaged by the preview-save commands.
                    this._selectedItemsDetails = new Dictionary<Guid, Detail>();
                    this._selectedItemsDetailLines = new Dictionary<Guid, DetailLine>();

                    Input = input;
                    SelectedDetail = null;
                    SelectedDetailLine = null;

                    // Without session data nothing is restored and no manipulator is attached.
                    if (input.SessionData != null)
                    {
                        // Makes sure both lists exist, since later commands add to them without
                        // null checks.
                        if (input.ViewModel.General.Details == null)
                        {
                            input.ViewModel.General.Details = new List<Detail>();
                        }
                        if (input.ViewModel.General.DetailLines == null)
                        {
                            input.ViewModel.General.DetailLines = new List<DetailLine>();
                        }


                        if (input.ViewModel.General.Details.Any())
                        { // make the last selected item as selected at reload
                            // An empty stored Guid means nothing to restore, and a Guid not found
                            // in the list leaves SelectedDetail null.
                            if (input.SessionData.DetailGuid != Guid.Empty)
                            {
                                var item = Input.ViewModel.General.Details.FirstOrDefault(s => s.Guid.Equals(input.SessionData.DetailGuid));

                                if (item != null)
                                {
                                    SelectedDetail = item;
                                }
                            }
                        }

                        // Fallback when the stored detail is not a top-level one: look up the
                        // stored detail line, then search that line's own Details for the stored
                        // detail Guid. Example: DetailGuid G is missing from General.Details but
                        // belongs to line L, whose Guid is the stored DetailLineGuid, so
                        // SelectedDetail becomes that nested detail and SelectedDetailLine becomes
                        // L. A detail found at top level leaves SelectedDetailLine null.
                        if (SelectedDetail == null)
                        {
                            if (input.ViewModel.General.DetailLines.Any())
                            {
                                if (input.SessionData.DetailLineGuid != Guid.Empty)
                                {
                                    var item = Input.ViewModel.General.DetailLines.FirstOrDefault(s => s.Guid.Equals(input.SessionData.DetailLineGuid));

                                    if (item != null)
                                    {
                                        if (SelectedDetail == null)
                                        {
                                            var selectedPart = item.Details.FirstOrDefault(s => s.Guid.Equals(input.SessionData.DetailGuid));
                                            if (selectedPart != null)
                                            {
                                                SelectedDetail = selectedPart;
                                            }
                                        }

                                        // The line is selected even when none of its details
                                        // matches the stored detail Guid.
                                        SelectedDetailLine = item;
                                    }
                                }
                            }
                        }

                        // Does nothing when no detail was restored.
                        ActivateDirectModification(SelectedDetail);
                    }
                }
                else
                {
                    Input = null;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Activate_BritemexTimberFrame_DetailControl in DetailControlViewModel", ex);
            }
        }
        #endregion

        #region Buttons
        /// <summary>
        /// Copies the current detail multi-selection into a new DetailSubSetting and publishes it
        /// through the property, skipping null entries; with nothing selected the previous
        /// DetailSubSetting stays.
        /// </summary>
        [Fusion.CommandHandler]
        public void DetailPreviewSaveCommand()
        {
            try
            {
                if (_selectedItemsDetails.Any())
                {
                    var subSetting = new DetailSubSetting();

                    foreach (var pair in _selectedItemsDetails)
                    {
                        var item = pair.Value;
                        if (item != null)
                        {
                            subSetting.Details.Add(item);
                        }
                    }

                    DetailSubSetting = subSetting;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in DetailPreviewSaveCommand in PartPropertiesWindowViewModel", ex);
            }
        }

        /// <summary>
        /// Same as DetailPreviewSaveCommand for detail lines, which the line sub-setting also keeps
        /// in its Details list.
        /// </summary>
        [Fusion.CommandHandler]
        public void DetailLinePreviewSaveCommand()
        {
            try
            {
                if (_selectedItemsDetailLines.Any())
                {
                    var subSetting = new DetailLineSubSetting();

                    foreach (var pair in _selectedItemsDetailLines)
                    {
                        var item = pair.Value;
                        if (item != null)
                        {
                            subSetting.Details.Add(item);
                        }
                    }

                    DetailLineSubSetting = subSetting;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in DetailLinePreviewSaveCommand in PartPropertiesWindowViewModel", ex);
            }
        }


        /// <summary>
        /// Handles a loaded DetailSubSetting; any other argument or payload type is ignored.
        /// </summary>
        [Fusion.CommandHandler]
        public void SourceChangedCommand(object obj)
        {
            try
            {
                if (obj is SubSaveLoadPanelControlEventArgs args)
                {
                    if (args.Object is DetailSubSetting subSetting)
                    {
                        foreach (var item in subSetting.Details)
                        {
                            // Each loaded detail gets a new Guid so it cannot clash with an
                            // existing one, because the selection dictionaries and the session
                            // look details up by Guid. The loaded objects themselves are added to
                            // the list.
                            item.Guid = Guid.NewGuid();
                            Input.ViewModel.General.Details.Add(item);
                        }
                        // The last added detail becomes selected; with an empty loaded set, this
                        // is the last detail that already existed.
                        SelectedDetail = Input.ViewModel.General.Details.Last();

                        // Stores the new selection in the session before Input.UpdatePlugin is
                        // called.
                        SessionHandler.SaveDetail(Input.Session, ActiveControl.Detail, SelectedDetail.Guid);
                        Input.UpdatePlugin();
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SourceChangedCommand in DetailControlViewModel", ex);
            }
        }

        /// <summary>
        /// Detail-line counterpart of SourceChangedCommand; the session call passes
        /// ActiveControl.Detail together with the new line Guid.
        /// </summary>
        [Fusion.CommandHandler]
        public void SourceDetailLineChangedCommand(object obj)
        {
            try
            {
                if (obj is SubSaveLoadPanelControlEventArgs args)
                {
                    if (args.Object is DetailLineSubSetting subSetting)
                    {
                        foreach (var item in subSetting.Details)
                        {
                            item.Guid = Guid.NewGuid();
                            Input.ViewModel.General.DetailLines.Add(item);
                        }
                        SelectedDetailLine = Input.ViewModel.General.DetailLines.Last();

                        SessionHandler.SaveDetailLine(Input.Session, ActiveControl.Detail, SelectedDetailLine.Guid);
                        Input.UpdatePlugin();
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SourceDetailLineChangedCommand in DetailControlViewModel", ex);
            }
        }

        #endregion

        #region GridChanged
        [Fusion.CommandHandler]
        public void DetailLineChanged(object args)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                // Rebuilt from scratch on every change so it mirrors the grid's current
                // SelectedItems; when Guids repeat, the first item is kept.
                this._selectedItemsDetailLines = new Dictionary<Guid, DetailLine>();
                if (args is SelectionChangedEventArgs e)
                {
                    // Only events whose OriginalSource is the DataGrid itself are handled; events
                    // bubbling up from other selectors inside the grid do nothing more after the
                    // reset above.
                    var senderItem = e.OriginalSource as DataGrid;
                    if (senderItem != null)
                    {
                        foreach (var item in senderItem.SelectedItems)
                        {
                            if (item is DetailLine selectedItem)
                            {
                                if (!this._selectedItemsDetailLines.ContainsKey(selectedItem.Guid))
                                {
                                    this._selectedItemsDetailLines.Add(selectedItem.Guid, selectedItem);
                                }
                            }
                        }

                        // The grid's primary SelectedItem drives the single selection: the line
                        // and its first detail, or no detail when the line has none.
                        if (senderItem.SelectedItem is DetailLine detailLine)
                        {
                            SelectedDetailLine = detailLine;
                            SelectedDetail = detailLine.Details.FirstOrDefault();

                            // The detail Guid is saved only when a detail exists; otherwise the
                            // session keeps its previous detail Guid.
                            SessionHandler.SaveDetailLine(Input.Session, ActiveControl.Detail, SelectedDetailLine.Guid);
                            if (SelectedDetail != null)
                            {
                                SessionHandler.SaveDetail(Input.Session, ActiveControl.Detail, SelectedDetail.Guid);
                            }

                            // With no detail, the manipulator from the previous selection stays
                            // attached.
                            ActivateDirectModification(SelectedDetail);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in DetailLineChanged in DetailControlViewModel", ex);
            }
        }

        /// <summary>
        /// Detail-grid counterpart of DetailLineChanged; selecting a detail leaves
        /// SelectedDetailLine unchanged.
        /// </summary>
        [Fusion.CommandHandler]
        public void SelectionChanged(object args)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                this._selectedItemsDetails = new Dictionary<Guid, Detail>();
                if (args is SelectionChangedEventArgs e)
                {
                    var senderItem = e.OriginalSource as DataGrid;
                    if (senderItem != null)
                    {
                        foreach (var item in senderItem.SelectedItems)
                        {
                            if (item is Detail selectedItem)
                            {
                                if (!this._selectedItemsDetails.ContainsKey(selectedItem.Guid))
                                {
                                    this._selectedItemsDetails.Add(selectedItem.Guid, selectedItem);
                                }
                            }
                        }
                        
                        if (senderItem.SelectedItem is Detail detail)
                        {
                            SelectedDetail = detail;
                            
                            SessionHandler.SaveDetail(Input.Session, ActiveControl.Detail, detail.Guid);
                            ActivateDirectModification(SelectedDetail);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SelectionChanged in DetailControlViewModel", ex);
            }
        }
        #endregion

        /// <summary>
        /// Clears the connection's manipulator manager, then attaches a DetailManipulator built
        /// from Input and the detail. A null detail returns before Clear, so the existing
        /// manipulators remain.
        /// </summary>
        private void ActivateDirectModification(Detail selectedDetail)
        {
            try
            {
                if (selectedDetail == null)
                {
                    return;
                }

                Input.EventArgs.Connection.ManipulatorManager.Clear();
                Input.EventArgs.Connection.ManipulatorManager.Attach(new DetailManipulator(Input, selectedDetail));
            }
            catch (Exception ex)
            {
                this.LogError("Error in ActivateDirectModification in DetailControlViewModel", ex);
            }
        }

        #region Add Remove
        /// <summary>
        /// Appends DetailLine.GetDefault and selects it; unlike a grid selection, this writes
        /// nothing to the session and attaches no manipulator.
        /// </summary>
        [Fusion.CommandHandler]
        public void AddDetailLine()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var detailLine = DetailLine.GetDefault();

                Input.ViewModel.General.DetailLines.Add(detailLine);
                // LastOrDefault returns the line just added.
                SelectedDetailLine = Input.ViewModel.General.DetailLines.LastOrDefault();

                Input.UpdatePlugin();
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddDetailLine in DetailControlViewModel", ex);
            }
        }

        /// <summary>
        /// Removes the selected line and selects the last remaining one; when no lines remain, the
        /// selection property is not reassigned.
        /// </summary>
        [Fusion.CommandHandler]
        public void RemoveDetailLine()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                if (SelectedDetailLine == null)
                {
                    return;
                }

                Input.ViewModel.General.DetailLines.Remove(SelectedDetailLine);
                if (Input.ViewModel.General.DetailLines.Any())
                {
                    SelectedDetailLine = Input.ViewModel.General.DetailLines.Last();
                }

                Input.UpdatePlugin();
            }
            catch (Exception ex)
            {
                this.LogError("Error in RemoveDetailLine in DetailControlViewModel", ex);
            }
        }

        /// <summary>
        /// Adds four default details to every opening, one per side, in bottom, right, top and left
        /// order, so 3 openings give 12 new details. Existing opening details are not checked, so
        /// each call adds another full set. The plugin is updated once, after the loop.
        /// </summary>
        [Fusion.CommandHandler]
        public void AddDetailInOpening()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                foreach (var opening in Input.ViewModel.General.Openings)
                {
                    AddOpeningDetail(opening, DetailLocation.OpeningBottom);
                    AddOpeningDetail(opening, DetailLocation.OpeningRight);
                    AddOpeningDetail(opening, DetailLocation.OpeningTop);
                    AddOpeningDetail(opening, DetailLocation.OpeningLeft);
                }

                Input.UpdatePlugin();
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddDetailInOpening in DetailControlViewModel", ex);
            }
        }

        /// <summary>
        /// Ties a default detail to the opening through OpeningGuid and to a side through
        /// DetailLocation. Its own try/catch lets the loop go on with the next side if one add
        /// fails.
        /// </summary>
        private void AddOpeningDetail(Opening opening, DetailLocation detailLocation)
        {
            try
            {
                var detail = Detail.GetDefault();
                detail.DetailLocation = detailLocation;
                detail.OpeningGuid = opening.Guid;

                Input.ViewModel.General.Details.Add(detail);
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddDetailInOpening in DetailControlViewModel", ex);
            }

        }


        /// <summary>
        /// Same removal and reselection rule as RemoveDetailLine, applied to top-level details;
        /// neither the manipulator nor the session is updated.
        /// </summary>
        [Fusion.CommandHandler]
        public void RemoveDetail()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                if (SelectedDetail == null)
                {
                    return;
                }

                Input.ViewModel.General.Details.Remove(SelectedDetail);
                if (Input.ViewModel.General.Details.Any())
                {
                    SelectedDetail = Input.ViewModel.General.Details.LastOrDefault();
                }

                Input.UpdatePlugin();
            }
            catch (Exception ex)
            {
                this.LogError("Error in RemoveDetail in DetailControlViewModel", ex);
            }
        }

        #endregion
    }
}
