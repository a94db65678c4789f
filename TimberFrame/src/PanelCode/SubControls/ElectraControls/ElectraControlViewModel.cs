/*
 * Keeps the electra tab in step with the wall's electra groups and free tubes. Activation stores
 * the ViewModelSetup, makes sure both lists exist and selects again the group and tube whose Guids
 * the session holds. Every selection change ends in ActivateDirectModification. That method clears
 * all handles, attaches manipulators for the selected group, its boxes and their tubes, and for
 * the selected free tube, and records both in the session. The add, remove, copy and load commands
 * edit the lists in Input.ViewModel.General and then call Input.UpdatePlugin so the wall is
 * rebuilt. The picking commands do this later, from their completion callbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Fusion;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using TimberFrame.PanelCode.SubControls.ElectraControls.SubLogics;
using TimberFrame.PanelCode.SubControls.ElectraControls.SubSetting;
using TimberFrame.PanelCode.SubWindows.CopyWindows.Models;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.DirectModification.Manipulators.ElectraManipulators;
using TimberFrame.PluginCode.DirectModification.Manipulators.ElectraTubeManipulators;
using TimberFrame.PluginCode.DirectModification.Pickers;
using TimberFrame.PluginCode.DirectModification.Pickers.ElectraPickers;
using TimberFrame.PluginCode.DirectModification.Session;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles;
using TimberFrame.PluginCode.Plugin.ViewModels;

namespace TimberFrame.PanelCode.SubControls.ElectraControls
{
    /// <summary>
    /// View model of the electra tab: the electra groups of the wall (a point on its base line with
    /// boxes and tubes) and the free tubes, the selected ones with their handles, groups added by
    /// picking, tubes taken from model parts, their copy and the save/load of groups.
    /// </summary>
    public class ElectraControlViewModel : WindowViewModel
    {
        /// <summary>Grid rows selected for saving, keyed by Guid.</summary>
        private Dictionary<Guid, ElectraMainGroup> _selectedItemsMainGroups;
        /// <summary>
        /// Set only by activation. While it is null every command returns early, so it gates all
        /// work on the model and the session.
        /// </summary>
        private ViewModelSetup _input;
        /// <summary>
        /// The group whose handles are shown. Its Guid is written to the session each time the
        /// handles are rebuilt for it.
        /// </summary>
        private ElectraMainGroup _selectedMainGroup;
        /// <summary>
        /// The free tube whose handles are shown. It is matched to the session by its Guid, which
        /// is held as text.
        /// </summary>
        private ElectraRandomTubeQ _selectedRandomTube;
        /// <summary>
        /// The setting handed to the save/load control. In this class only
        /// ElectraPreviewSaveCommand replaces it.
        /// </summary>
        private ElectraSubSetting _electraSubSetting;

        public ViewModelSetup Input
        {
            get => _input;
            set => SetValue(ref _input, value);
        }

        public ElectraMainGroup SelectedMainGroup
        {
            get => _selectedMainGroup;
            set => SetValue(ref _selectedMainGroup, value);
        }

        public ElectraRandomTubeQ SelectedRandomTube
        {
            get => _selectedRandomTube;
            set => SetValue(ref _selectedRandomTube, value);
        }

        public ElectraSubSetting ElectraSubSetting
        {
            get => _electraSubSetting;
            set => SetValue(ref _electraSubSetting, value);
        }

        /// <summary>
        /// A null input clears Input, so every command returns early until the next activation.
        /// Missing lists are made empty; the group and tube saved in the session are selected again
        /// with their handles.
        /// </summary>
        [PublishedMethod]
        public void Activate_BritemexTimberFrame_ElectraControl(ViewModelSetup input)
        {
            try
            {
                if (input != null)
                {
                    // A new dictionary for each activation, so rows chosen for saving under an
                    // earlier input do not carry over.
                    _selectedItemsMainGroups = new Dictionary<Guid, ElectraMainGroup>();
                    Input = input;
                    // ??= creates a collection only when it is missing, so groups and tubes the
                    // wall already has are kept.
                    input.ViewModel.General.ElectraGroups ??= new ObservableCollection<ElectraMainGroup>();
                    input.ViewModel.General.ElectraRandomTubes ??= new ObservableCollection<ElectraRandomTubeQ>();
                    SelectedMainGroup = null;
                    SelectedRandomTube = null;
                    // Each group's Guid is compared with Equals against the session value. When
                    // there is no session data that value is null and no group is selected.
                    SelectedMainGroup = input.ViewModel.General.ElectraGroups.FirstOrDefault(s => s.Guid.Equals(input.SessionData?.ElectraMainGroup));
                    // Free tube Guids are strings, so the session's Guid is compared as text.
                    SelectedRandomTube = input.ViewModel.General.ElectraRandomTubes.FirstOrDefault(s => s.Guid == input.SessionData?.ElectraRandomTubeGuid.ToString());
                    // Runs after both selections are made, because it builds the handles from
                    // them.
                    ActivateDirectModification();
                }
                else
                {
                    Input = null;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Activate_BritemexTimberFrame_ElectraControl in ElectraControlViewModel", ex);
            }
        }

        /// <summary>
        /// Shows the handles of the selected group (its point, its boxes and the tubes of its boxes)
        /// and of the selected free tube.
        /// </summary>
        private void ActivateDirectModification()
        {
            try
            {
                // The manipulators and the handle interactor are both cleared, so no handle of an
                // earlier group, box or tube stays attached.
                var manager = Input.EventArgs.Connection.ManipulatorManager;
                manager.Clear();
                Input.EventArgs.Connection.HandleInteractor.Clear();
                if (SelectedMainGroup != null)
                {
                    // Recording the group here lets the next activation select it again.
                    SessionHandler.SaveMainElectraGroup(Input.Session, ActiveControl.Electra, SelectedMainGroup.Guid);
                    manager.Attach(new ElectraManipulator(Input, SelectedMainGroup));
                    // Each single group gives its centre box, then its bottom, right, top and left
                    // boxes. Every one of these boxes gets its own manipulator.
                    var boxes = SelectedMainGroup.SingleGroups
                        .SelectMany(s => new[] { s.CenterBox }.Concat(s.BottomBoxes).Concat(s.RightBoxes).Concat(s.TopBoxes).Concat(s.LeftBoxes));
                    foreach (var box in boxes)
                    {
                        manager.Attach(new ElectraBoxManipulator(Input, box));
                        // A box has six tube slots. Empty slots are null and are skipped below.
                        var tubes = new[] { box.TubeTopMiddle, box.TubeTopLeft, box.TubeTopRight, box.TubeBottomMiddle, box.TubeBottomLeft, box.TubeBottomRight };
                        foreach (var tube in tubes.Where(s => s != null))
                        {
                            manager.Attach(new SingleTubeManipulator(Input, tube));
                        }
                    }
                }

                // This does not depend on the group, so a selected group and a selected free tube
                // can both show handles at once.
                if (SelectedRandomTube != null)
                {
                    SessionHandler.SaveRandomElectraTube(Input.Session, SelectedRandomTube.Guid);
                    manager.Attach(new ElectraPolyBeamManipulator(Input, SelectedRandomTube));
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in ActivateDirectModification in ElectraControlViewModel", ex);
            }
        }

        [CommandHandler]
        public void SelectionMainGroupChanged(object args)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                // Rebuilt from the grid's full selection on each change, so rows the user
                // deselects drop out of the set to save.
                _selectedItemsMainGroups = new Dictionary<Guid, ElectraMainGroup>();
                if (args is SelectionChangedEventArgs e && e.OriginalSource is DataGrid dataGrid)
                {
                    foreach (var group in dataGrid.SelectedItems.OfType<ElectraMainGroup>())
                    {
                        // The ContainsKey check stops a group listed twice from making Add throw.
                        if (!_selectedItemsMainGroups.ContainsKey(group.Guid))
                        {
                            _selectedItemsMainGroups.Add(group.Guid, group);
                        }
                    }

                    // SelectedItem is the grid's current row. When the selection becomes empty it
                    // is not a group, so the current group and its handles stay as they are.
                    if (dataGrid.SelectedItem is ElectraMainGroup selected)
                    {
                        SelectedMainGroup = selected;
                        ActivateDirectModification();
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SelectionMainGroupChanged in ElectraControlViewModel", ex);
            }
        }

        [CommandHandler]
        public void SelectionRandomTubeChanged(object args)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                // Only a real tube row changes the selection. When the grid is cleared, the last
                // tube and its handles stay.
                if (args is SelectionChangedEventArgs e && e.OriginalSource is DataGrid dataGrid && dataGrid.SelectedItem is ElectraRandomTubeQ selected)
                {
                    SelectedRandomTube = selected;
                    ActivateDirectModification();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SelectionRandomTubeChanged in ElectraControlViewModel", ex);
            }
        }

        /// <summary>Adds a default group at a point picked on the wall's base line (stored in local coordinates).</summary>
        [CommandHandler]
        public void AddMainGroup()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                // The callback below runs once the picker reports its points, and it reads Input
                // at that time.
                var picker = new SinglePointPicker(Input.EventArgs, Input);
                picker.OnPickPointsCompletedEvent += pickedPoints =>
                {
                    var group = ElectraMainGroup.GetDefault();
                    // The pick is a model point. MatrixToLocal brings it into the wall's frame,
                    // and only the first picked point is used.
                    group.Location = Input.MatrixToLocal.Transform(pickedPoints[0]);
                    Input.ViewModel.General.ElectraGroups.Add(group);
                    SelectedMainGroup = group;
                    // Saved to the session so that a later activation selects the new group again.
                    SessionHandler.SaveMainElectraGroup(Input.Session, ActiveControl.Electra, group.Guid);
                    Input.UpdatePlugin();
                };
                picker.StartPicking("Kies een punt voor een electragroep");
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddMainGroup in ElectraControlViewModel", ex);
            }
        }

        [CommandHandler]
        public void RemoveMainGroup()
        {
            try
            {
                if (Input != null && SelectedMainGroup != null)
                {
                    Input.ViewModel.General.ElectraGroups.Remove(SelectedMainGroup);
                    // After removal the last remaining group becomes selected, or none when the
                    // list is empty.
                    SelectedMainGroup = Input.ViewModel.General.ElectraGroups.LastOrDefault();
                    Input.UpdatePlugin();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in RemoveMainGroup in ElectraControlViewModel", ex);
            }
        }

        /// <summary>
        /// Takes a picked beam or poly beam of the model as a free tube, read in the wall's
        /// coordinates (those the plug-in places tubes in); other picks add nothing.
        /// </summary>
        [CommandHandler]
        public void AddRandomTubeFromModel()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var picker = new ElectraPartPicker(Input.EventArgs, Input);
                picker.OnPickPointCompletedEvent += args =>
                {
                    if (args.Object?.Object is Part part)
                    {
                        // The current transformation plane is kept and set back after the part is
                        // read, so the user's work plane is the same before and after the pick.
                        var model = new Model();
                        var current = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
                        model.SetWorkPlane(Input.CoordinateSystem.ToCoordinateSystem());
                        // Loads the part's data from the model before AddElectraPolyBeamFromModel
                        // reads it.
                        part.Select();
                        var tube = new AddElectraPolyBeamFromModel(Input, part).Add();
                        model.GetWorkPlaneHandler().SetCurrentTransformationPlane(current);
                        // A null result adds nothing.
                        if (tube != null)
                        {
                            // A fresh Guid is set before adding. AddTube then replaces it with the
                            // Guid read back after the plug-in update.
                            tube.Guid = Guid.NewGuid().ToString();
                            AddTube(tube);
                        }
                    }
                };
                picker.StartPicking();
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddRandomTubeFromModel in ElectraControlViewModel", ex);
            }
        }

        /// <summary>Adds a default free tube through the points picked one by one (three or more, stored in local coordinates).</summary>
        [CommandHandler]
        public void AddRandomTube()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var picker = new MultiPointPicker(Input.EventArgs, Input);
                picker.OnPickPointsCompletedEvent += points =>
                {
                    // The default tube supplies every property except the picked points, which are
                    // kept as given.
                    var tube = ElectraRandomTubeQ.GetDefault();
                    tube.Points = points;
                    AddTube(tube);
                };
                picker.StartPicking("Kies de punten van een buis");
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddRandomTube in ElectraControlViewModel", ex);
            }
        }

        /// <summary>Adds the free tube, selects it and updates the wall.</summary>
        private void AddTube(ElectraRandomTubeQ tube)
        {
            Input.ViewModel.General.ElectraRandomTubes.Add(tube);
            SelectedRandomTube = tube;
            // This must run before the Guid is read back below. The tube is looked up in the main
            // window's view model by the index it has in this list, so both lists must hold the
            // tubes in the same order.
            Input.UpdatePlugin();
            // The run gives the tube the GUID of the part it made of it; the session keeps that one.
            tube.Guid = Input.Component.GetMainWindowViewModel<MainWindowViewModel>().General.ElectraRandomTubes[Input.ViewModel.General.ElectraRandomTubes.IndexOf(tube)].Guid;
            SessionHandler.SaveRandomElectraTube(Input.Session, tube.Guid);
        }

        [CommandHandler]
        public void RemoveRandomTube()
        {
            try
            {
                if (Input != null && SelectedRandomTube != null)
                {
                    Input.ViewModel.General.ElectraRandomTubes.Remove(SelectedRandomTube);
                    // After removal the last remaining tube becomes selected, or none when the
                    // list is empty.
                    SelectedRandomTube = Input.ViewModel.General.ElectraRandomTubes.LastOrDefault();
                    Input.UpdatePlugin();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in RemoveRandomTube in ElectraControlViewModel", ex);
            }
        }

        /// <summary>Copies the selected free tube with the copy window; the copies join the free tubes.</summary>
        [CommandHandler]
        public void CopyRandomTube()
        {
            try
            {
                if (Input == null || SelectedRandomTube == null)
                {
                    return;
                }

                // The copy window is opened by name and receives the whole setup together with the
                // tube to copy.
                var result = Host.UI.ShowDialog("Britemex.Timber.Frame.Windows.CopyWindow",
                    new CopyWindowInput() { Input = Input, RandomQ = SelectedRandomTube });
                // Any result other than a CopyWindowOutput holding at least one tube leaves the
                // lists unchanged.
                if (result is CopyWindowOutput output && output.ElectraBeams.Any())
                {
                    // The copies are appended as returned, with no new Guid set here. The
                    // selection stays on the original tube.
                    Input.ViewModel.General.ElectraRandomTubes.AddRange(output.ElectraBeams);
                    Input.UpdatePlugin();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in CopyRandomTube in ElectraControlViewModel", ex);
            }
        }

        /// <summary>With no rows selected the previous setting is kept.</summary>
        [CommandHandler]
        public void ElectraPreviewSaveCommand()
        {
            try
            {
                if (_selectedItemsMainGroups.Any())
                {
                    // The setting gets a new list that holds the selected group objects
                    // themselves.
                    ElectraSubSetting = new ElectraSubSetting { MainGroups = _selectedItemsMainGroups.Values.ToList() };
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in ElectraPreviewSaveCommand in ElectraControlViewModel", ex);
            }
        }

        /// <summary>
        /// Adds the loaded groups, each with a new Guid so that loading twice gives distinct groups;
        /// the last one is selected.
        /// </summary>
        [CommandHandler]
        public void SourceChangedCommand(object obj)
        {
            try
            {
                if (Input != null && obj is SubSaveLoadPanelControlEventArgs args && args.Object is ElectraSubSetting setting)
                {
                    foreach (var group in setting.MainGroups)
                    {
                        // The Guid is replaced on the loaded object itself, before it joins the
                        // wall's list.
                        group.Guid = Guid.NewGuid();
                        Input.ViewModel.General.ElectraGroups.Add(group);
                    }

                    // When the setting holds groups, the last entry of the list is the last group
                    // loaded, because they were appended.
                    SelectedMainGroup = Input.ViewModel.General.ElectraGroups.Last();
                    // Recorded so that a later activation selects the loaded group again.
                    SessionHandler.SaveMainElectraGroup(Input.Session, ActiveControl.Electra, SelectedMainGroup.Guid);
                    Input.UpdatePlugin();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SourceChangedCommand in ElectraControlViewModel", ex);
            }
        }
    }
}
