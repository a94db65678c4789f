/*
 * Edits the properties of one part, optionally applies them to a multi-selection, and writes the
 * result back into the RandomParts and RandomContours lists of the setup's view model.
 * SelectedPart is the working object the window binds to, and SourceChangedCommand can fill it
 * from a saved entry. Modify either copies a set of properties from SelectedPart onto every
 * selected part found in those lists or, with no multi-selection, stores SelectedPart itself into
 * its slot; it then calls UpdatePlugin. OK closes the window with SelectedPart and Cancel with
 * null.
 */
using Fusion;
using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.PanelCode.SubWindows.PartPropertiesWindows.Models;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode.SubWindows.PartPropertiesWindows
{
    /// <summary>
    /// Setters go through SetValue from WindowViewModel; Window is the window that OK and Cancel
    /// close.
    /// </summary>
    public class PartPropertiesWindowViewModel : WindowViewModel
    {
        private ViewModelSetup _input;
        private BaseBeamQ _selectedPart;
        /// <summary>
        /// True for a RandomBeamQ, false for a RandomContourQ, and left at its default false for
        /// any other part.
        /// </summary>
        private bool _propertiesVisible;
        /// <summary>
        /// Null when no multi-selection was passed; Modify uses this to choose between its two
        /// modes.
        /// </summary>
        private List<BaseBeamQ>? _selectedParts;

        public ViewModelSetup Input { get => _input; set => SetValue(ref _input, value); }
        public BaseBeamQ SelectedPart { get => _selectedPart; set => SetValue(ref _selectedPart, value); }
        public bool PropertiesVisible { get => _propertiesVisible; set => SetValue(ref _propertiesVisible, value); }
        public List<BaseBeamQ>? SelectedParts { get => _selectedParts; set => SetValue(ref _selectedParts, value); }
        public PartPropertiesWindowViewModel(PartPropertiesInput partInput)
        {
            try
            {
                Input = partInput.Input;
                SelectedPart = partInput.Part;
                // A new list, so later changes to the caller's list do not alter the selection; a
                // null or empty Parts leaves SelectedParts null.
                if (partInput.Parts != null && partInput.Parts.Any()) { SelectedParts = new List<BaseBeamQ>(partInput.Parts); }
                if (SelectedPart is RandomBeamQ) { PropertiesVisible = true; }
                // Checked after the beam test, so a part matching both types ends with
                // PropertiesVisible false.
                if (SelectedPart is RandomContourQ) { PropertiesVisible = false; }
            }
            catch (Exception ex)
            {
                this.LogError("Error in PartPropertiesWindowViewModel in PartPropertiesWindowViewModel", ex);
            }
        }
        [CommandHandler]
        public void OK(object parameter)
        {
            try
            {
                // With no part, the click does nothing and the window stays open.
                if (SelectedPart != null) { Window.Close(SelectedPart); }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OK in PartPropertiesWindowViewModel", ex);
            }
        }
        [CommandHandler]
        public void SourceChangedCommand(object obj)
        {
            try
            {
                // Anything but SubSaveLoadPanelControlEventArgs whose Object is a BaseBeamQ is
                // ignored.
                if (obj is TimberFrame.Framework.BaseFramework.Controls.PanelControls.SubSaveLoadPanelControlEventArgs eventArgs)
                {
                    if (eventArgs.Object is BaseBeamQ part)
                    {
                        // Copies naming, profile, material and placement values onto the existing
                        // SelectedPart; part and assembly numbering and the start and end offsets
                        // are kept as they were.
                        SelectedPart.Name = part.Name;
                        SelectedPart.Profile = part.Profile;
                        SelectedPart.Material = part.Material;
                        SelectedPart.Finish = part.Finish;
                        SelectedPart.Class = part.Class;
                        SelectedPart.Plane = part.Plane;
                        SelectedPart.PlaneOffset = part.PlaneOffset;
                        SelectedPart.Rotation = part.Rotation;
                        SelectedPart.RotationOffset = part.RotationOffset;
                        SelectedPart.Depth = part.Depth;
                        SelectedPart.DepthOffset = part.DepthOffset;
                        // The SelectedPart reference is unchanged, so this explicit notification
                        // is what tells bindings to reread its members.
                        this.RaisePropertyChanged("SelectedPart");
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this logs through the setup's Host, and nothing is
                // logged when Input is null.
                this.Input?.Host.LogError("PartPropertiesWindowViewModel", ex);
            }
        }
        [CommandHandler]
        public void Modify(object parameter)
        {
            try
            {
                if (SelectedPart != null)
                {
                    // Multi-selection mode: values are copied member by member, so each list item
                    // stays the same object and keeps every member not copied below.
                    if (SelectedParts != null && SelectedParts.Any())
                    {
                        foreach (var part in SelectedParts)
                        {
                            if (part is RandomBeamQ instance)
                            {
                                // IndexOf locates the selected object in the view model's list; a
                                // part not in the list gives -1 and is skipped.
                                var index = Input.ViewModel.General.RandomParts.IndexOf(instance);
                                if (index > -1 && index < Input.ViewModel.General.RandomParts.Count)
                                {
                                    // This set is wider than the one in SourceChangedCommand: it
                                    // adds numbering and prefixes, and only the X component of
                                    // StartOffset and EndOffset.
                                    Input.ViewModel.General.RandomParts[index].Name = SelectedPart.Name;
                                    Input.ViewModel.General.RandomParts[index].Profile = SelectedPart.Profile;
                                    Input.ViewModel.General.RandomParts[index].Material = SelectedPart.Material;
                                    Input.ViewModel.General.RandomParts[index].Finish = SelectedPart.Finish;
                                    Input.ViewModel.General.RandomParts[index].Class = SelectedPart.Class;
                                    Input.ViewModel.General.RandomParts[index].PartNumber = SelectedPart.PartNumber;
                                    Input.ViewModel.General.RandomParts[index].PartPrefix = SelectedPart.PartPrefix;
                                    Input.ViewModel.General.RandomParts[index].AssemblyNumber = SelectedPart.AssemblyNumber;
                                    Input.ViewModel.General.RandomParts[index].AssemblyPrefix = SelectedPart.AssemblyPrefix;
                                    Input.ViewModel.General.RandomParts[index].Depth = SelectedPart.Depth;
                                    Input.ViewModel.General.RandomParts[index].DepthOffset = SelectedPart.DepthOffset;
                                    Input.ViewModel.General.RandomParts[index].Rotation = SelectedPart.Rotation;
                                    Input.ViewModel.General.RandomParts[index].RotationOffset = SelectedPart.RotationOffset;
                                    Input.ViewModel.General.RandomParts[index].Plane = SelectedPart.Plane;
                                    Input.ViewModel.General.RandomParts[index].PlaneOffset = SelectedPart.PlaneOffset;
                                    Input.ViewModel.General.RandomParts[index].StartOffset.X = SelectedPart.StartOffset.X;
                                    Input.ViewModel.General.RandomParts[index].EndOffset.X = SelectedPart.EndOffset.X;
                                }
                            }
                            // A separate check, not else: a part matching both types would be
                            // updated in both lists.
                            if (part is RandomContourQ instance1)
                            {
                                var index = Input.ViewModel.General.RandomContours.IndexOf(instance1);
                                if (index > -1 && index < Input.ViewModel.General.RandomContours.Count)
                                {
                                    Input.ViewModel.General.RandomContours[index].Name = SelectedPart.Name;
                                    Input.ViewModel.General.RandomContours[index].Profile = SelectedPart.Profile;
                                    Input.ViewModel.General.RandomContours[index].Material = SelectedPart.Material;
                                    Input.ViewModel.General.RandomContours[index].Finish = SelectedPart.Finish;
                                    Input.ViewModel.General.RandomContours[index].Class = SelectedPart.Class;
                                    Input.ViewModel.General.RandomContours[index].PartNumber = SelectedPart.PartNumber;
                                    Input.ViewModel.General.RandomContours[index].PartPrefix = SelectedPart.PartPrefix;
                                    Input.ViewModel.General.RandomContours[index].AssemblyNumber = SelectedPart.AssemblyNumber;
                                    Input.ViewModel.General.RandomContours[index].AssemblyPrefix = SelectedPart.AssemblyPrefix;
                                    Input.ViewModel.General.RandomContours[index].Depth = SelectedPart.Depth;
                                    Input.ViewModel.General.RandomContours[index].DepthOffset = SelectedPart.DepthOffset;
                                    Input.ViewModel.General.RandomContours[index].Rotation = SelectedPart.Rotation;
                                    Input.ViewModel.General.RandomContours[index].RotationOffset = SelectedPart.RotationOffset;
                                    Input.ViewModel.General.RandomContours[index].Plane = SelectedPart.Plane;
                                    Input.ViewModel.General.RandomContours[index].PlaneOffset = SelectedPart.PlaneOffset;
                                    Input.ViewModel.General.RandomContours[index].StartOffset.X = SelectedPart.StartOffset.X;
                                    Input.ViewModel.General.RandomContours[index].EndOffset.X = SelectedPart.EndOffset.X;
                                }
                            }
                        }
                        // Called once after the whole loop, even when no selected part was found
                        // in either list.
                        Input.UpdatePlugin();
                    }
                    else
                    {
                        // Single-part mode: SelectedPart itself is stored back into the slot where
                        // IndexOf finds it.
                        if (SelectedPart is RandomBeamQ instance)
                        {
                            var index = Input.ViewModel.General.RandomParts.IndexOf(instance);
                            if (index > -1 && index < Input.ViewModel.General.RandomParts.Count)
                            {
                                Input.ViewModel.General.RandomParts[index] = instance;
                            }
                            // Runs whether or not the part was found in the list.
                            Input.UpdatePlugin();
                        }
                        if (SelectedPart is RandomContourQ instance1)
                        {
                            var index = Input.ViewModel.General.RandomContours.IndexOf(instance1);
                            if (index > -1 && index < Input.ViewModel.General.RandomContours.Count)
                            {
                                Input.ViewModel.General.RandomContours[index] = instance1;
                            }
                            Input.UpdatePlugin();
                        }
                    }
                    }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Modify in PartPropertiesWindowViewModel", ex);
            }
        }
        [CommandHandler]
        public void Cancel(object parameter)
        {
            // Not wrapped in try like the other handlers, so an exception here reaches the caller;
            // null lets the caller tell a cancel from OK.
            Window.Close(null);
        }
    }
}
