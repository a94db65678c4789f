using System;
using System.Collections;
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
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PanelCode.SubControls.RandomControls.SubLogics;
using TimberFrame.PanelCode.SubControls.RandomControls.SubSetting;
using TimberFrame.PanelCode.SubWindows.CopyWindows.Models;
using TimberFrame.PanelCode.SubWindows.PartPropertiesWindows.Models;
using TimberFrame.PanelCode.SubWindows.UdaWindows.Models;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.DirectModification.Manipulators.BooleanManipulators;
using TimberFrame.PluginCode.DirectModification.Manipulators.RandomManipulators;
using TimberFrame.PluginCode.DirectModification.Pickers;
using TimberFrame.PluginCode.DirectModification.Pickers.RandomPickers;
using TimberFrame.PluginCode.DirectModification.Session;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Interfaces;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Profiles.Enums;
using TimberFrame.PluginCode.Plugin.ViewModels;

namespace TimberFrame.PanelCode.SubControls.RandomControls
{
    /// <summary>
    /// View model of the random parts tab: the free beams, contour plates and poly beams of the
    /// wall, the selected one with its handles (ends, cuts, boolean parts), parts added by picking
    /// or taken from the model, their copy, properties and UDA windows and their save/load.
    /// </summary>
    public class RandomControlViewModel : WindowViewModel
    {
        /// <summary>Grid rows selected for saving and for the properties window, keyed by Guid.</summary>
        private Dictionary<string, IRandomQ> _selectedItems;
        private ViewModelSetup _input;
        private IRandomQ _selectedRandomPart;
        private RandomSubSetting _randomSubSetting;

        public ViewModelSetup Input
        {
            get => _input;
            set => SetValue(ref _input, value);
        }

        public IRandomQ SelectedRandomPart
        {
            get => _selectedRandomPart;
            set => SetValue(ref _selectedRandomPart, value);
        }

        public RandomSubSetting RandomSubSetting
        {
            get => _randomSubSetting;
            set => SetValue(ref _randomSubSetting, value);
        }

        /// <summary>The beams, contours and poly beams of the wall in one list.</summary>
        private List<IRandomQ> AllParts => Input.ViewModel.General.RandomParts.Cast<IRandomQ>()
            .Concat(Input.ViewModel.General.RandomContours)
            .Concat(Input.ViewModel.General.RandomPolyParts).ToList();

        /// <summary>
        /// A null input clears Input, so every command returns early until the next activation.
        /// Missing lists are made empty; the part saved in the session is selected again with its
        /// handles.
        /// </summary>
        [PublishedMethod]
        public void Activate_BritemexTimberFrame_RandomControl(ViewModelSetup input)
        {
            try
            {
                if (input != null)
                {
                    _selectedItems = new Dictionary<string, IRandomQ>();
                    Input = input;
                    SelectedRandomPart = null;
                    input.ViewModel.General.RandomParts ??= new ObservableCollection<RandomBeamQ>();
                    input.ViewModel.General.RandomContours ??= new ObservableCollection<RandomContourQ>();
                    input.ViewModel.General.RandomPolyParts ??= new ObservableCollection<RandomPolyBeamQ>();

                    if (!string.IsNullOrEmpty(input.SessionData?.RandomPartGuid))
                    {
                        SelectedRandomPart = AllParts.FirstOrDefault(s => s.Guid == input.SessionData.RandomPartGuid);
                        ActivateDirectModification(SelectedRandomPart);
                    }
                }
                else
                {
                    Input = null;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Activate_BritemexTimberFrame_RandomControl in RandomControlViewModel", ex);
            }
        }

        /// <summary>
        /// Shows the handles of one part: its ends or points, its cuts and its boolean parts. A null
        /// part leaves the current handles in place.
        /// </summary>
        private void ActivateDirectModification(IRandomQ part)
        {
            try
            {
                if (part == null)
                {
                    return;
                }

                var manager = Input.EventArgs.Connection.ManipulatorManager;
                manager.Clear();
                Input.EventArgs.Connection.HandleInteractor.Clear();
                SessionHandler.SaveRandomPart(Input.Session, part.Guid);
                switch (part)
                {
                    case RandomBeamQ beam:
                        manager.Attach(new RandomPartManipulator(Input, beam));
                        break;
                    case RandomContourQ contour:
                        manager.Attach(new RandomContourManipulator(Input, contour));
                        break;
                    case RandomPolyBeamQ polyBeam:
                        manager.Attach(new RandomPolyBeamManipulator(Input, polyBeam));
                        break;
                }

                foreach (var cutOperation in part.CutOperations ?? [])
                {
                    manager.Attach(new CutOperationManipulator(Input, part, cutOperation));
                }

                foreach (var booleanBeam in part.BooleanBeams)
                {
                    manager.Attach(new BooleanPartManipulator(Input, part, booleanBeam));
                }

                foreach (var booleanContour in part.BooleanContours)
                {
                    manager.Attach(new BooleanContourManipulator(Input, booleanContour));
                }

                foreach (var booleanPolyBeam in part.BooleanPolyBeams)
                {
                    manager.Attach(new BooleanPolyBeamManipulator(Input, booleanPolyBeam));
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in ActivateDirectModification in RandomControlViewModel", ex);
            }
        }

        [CommandHandler]
        public void SelectionChanged(object args)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                _selectedItems = new Dictionary<string, IRandomQ>();
                if (args is SelectionChangedEventArgs e && e.OriginalSource is DataGrid dataGrid)
                {
                    foreach (var part in dataGrid.SelectedItems.OfType<IRandomQ>())
                    {
                        if (!_selectedItems.ContainsKey(part.Guid))
                        {
                            _selectedItems.Add(part.Guid, part);
                        }
                    }

                    if (dataGrid.SelectedItem is IRandomQ selected)
                    {
                        SelectedRandomPart = selected;
                        ActivateDirectModification(selected);
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SelectionChanged in RandomControlViewModel", ex);
            }
        }

        /// <summary>Adds a default beam between two picked points (stored in local coordinates).</summary>
        [CommandHandler]
        public void AddRandomPart()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var picker = new TwoPointPicker(Input.EventArgs, Input);
                picker.OnPickPointsCompletedEvent += pickedPoints =>
                {
                    var part = RandomBeamQ.GetDefault();
                    part.NegativeEnd = Input.MatrixToLocal.Transform(pickedPoints[0]);
                    part.PositiveEnd = Input.MatrixToLocal.Transform(pickedPoints[1]);
                    AddPart(part);
                    UpdatePluginWithAddedParts();
                };
                picker.StartPicking("Kies twee punten voor een los onderdeel");
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddRandomPart in RandomControlViewModel", ex);
            }
        }

        /// <summary>
        /// Takes a picked beam, contour plate or poly beam of the model, with its boolean parts, as
        /// a new random part. Other picks add nothing.
        /// </summary>
        [CommandHandler]
        public void AddPartFromModel()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var picker = new RandomPartPicker(Input.EventArgs, Input);
                picker.OnPickPointCompletedEvent += args =>
                {
                    var part = PartFromModel(args.Object?.Object);
                    if (part != null)
                    {
                        AddPart(part);
                        UpdatePluginWithAddedParts();
                    }
                };
                picker.StartPicking();
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddPartFromModel in RandomControlViewModel", ex);
            }
        }

        /// <summary>Takes the parts picked in the model at once as new random parts, as AddPartFromModel takes one.</summary>
        [CommandHandler]
        public void AddPartsFromModel()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var picker = new MultiRandomPartPicker(Input.EventArgs);
                picker.OnPickPointCompletedEvent += parts =>
                {
                    foreach (var part in parts.Select(PartFromModel).Where(s => s != null))
                    {
                        AddPart(part);
                    }

                    UpdatePluginWithAddedParts();
                };
                picker.StartPicking("Kies onderdelen uit het model");
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddPartsFromModel in RandomControlViewModel", ex);
            }
        }

        /// <summary>
        /// A beam, contour plate or poly beam of the model with its boolean parts, read in the
        /// wall's coordinates (those the plug-in places random parts in), with a new Guid; other
        /// objects give null.
        /// </summary>
        private IRandomQ PartFromModel(object modelObject)
        {
            var model = new Model();
            var current = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
            model.SetWorkPlane(Input.CoordinateSystem.ToCoordinateSystem());
            (modelObject as ModelObject)?.Select();
            IRandomQ part = modelObject switch
            {
                Beam beam => new AddBeamFromModel(Input, beam).Add(),
                ContourPlate contourPlate => new AddContourFromModel(Input, contourPlate).Add(),
                PolyBeam polyBeam => new AddPolyBeamFromModel(Input, polyBeam).Add(),
                _ => null
            };
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(current);
            if (part != null)
            {
                part.Guid = Guid.NewGuid().ToString();
            }

            return part;
        }

        /// <summary>Adds a stud along the vertical line across the wall at a picked point (stored in local coordinates).</summary>
        [CommandHandler]
        public void AddStanchion()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var picker = new StanchionPicker(Input.EventArgs, Input);
                picker.OnPickPointsCompletedEvent += segments =>
                {
                    var part = RandomBeamQ.GetDefault();
                    part.PartType = PartType.Stanchion;
                    var stud = Input.ViewModel.General.Frame.StanchionQ;
                    (part.Plane, part.Depth, part.Rotation) = (stud.Plane, stud.Depth, stud.Rotation);
                    part.NegativeEnd = Input.MatrixToLocal.Transform(segments[0].NegativeEnd);
                    part.PositiveEnd = Input.MatrixToLocal.Transform(segments[0].PositiveEnd);
                    AddPart(part);
                    UpdatePluginWithAddedParts();
                };
                picker.StartPicking("Kies een punt voor een stijl");
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddStanchion in RandomControlViewModel", ex);
            }
        }

        /// <summary>The wall's list of the part's kind (in the given settings, else in the panel's).</summary>
        private IList ListOf(IRandomQ part, MainWindowViewModel viewModel = null) => part switch
        {
            RandomBeamQ => (viewModel ?? Input.ViewModel).General.RandomParts,
            RandomContourQ => (viewModel ?? Input.ViewModel).General.RandomContours,
            RandomPolyBeamQ => (viewModel ?? Input.ViewModel).General.RandomPolyParts,
            _ => null
        };

        /// <summary>
        /// Runs the wall after parts were added. The run gives a new part the GUID of its model part, so the selected
        /// part takes that GUID from the stored settings, and the session keeps it.
        /// </summary>
        private void UpdatePluginWithAddedParts()
        {
            var index = ListOf(SelectedRandomPart)?.IndexOf(SelectedRandomPart) ?? -1;
            Input.UpdatePlugin();
            if (index < 0)
            {
                return;
            }

            SelectedRandomPart.Guid = ((IRandomQ)ListOf(SelectedRandomPart, Input.Component.GetMainWindowViewModel<MainWindowViewModel>())[index]).Guid;
            SessionHandler.SaveRandomPart(Input.Session, SelectedRandomPart.Guid);
        }

        /// <summary>Adds the part to the list of its kind and selects it.</summary>
        private void AddPart(IRandomQ part)
        {
            ListOf(part)?.Add(part);
            SelectedRandomPart = part;
        }

        [CommandHandler]
        public void RemoveRandomPart()
        {
            try
            {
                if (Input == null || SelectedRandomPart == null)
                {
                    return;
                }

                ListOf(SelectedRandomPart)?.Remove(SelectedRandomPart);
                SelectedRandomPart = AllParts.LastOrDefault();
                Input.UpdatePlugin();
            }
            catch (Exception ex)
            {
                this.LogError("Error in RemoveRandomPart in RandomControlViewModel", ex);
            }
        }

        /// <summary>Copies the selected beam with the copy window; the copies join the random parts.</summary>
        [CommandHandler]
        public void CopyRandomPart()
        {
            try
            {
                if (Input == null || SelectedRandomPart == null)
                {
                    return;
                }

                var result = Host.UI.ShowDialog("Britemex.Timber.Frame.Windows.CopyWindow",
                    new CopyWindowInput() { Input = Input, RandomQ = SelectedRandomPart });
                if (result is CopyWindowOutput output && output.RandomBeams.Any())
                {
                    Input.ViewModel.General.RandomParts.AddRange(output.RandomBeams);
                    Input.UpdatePlugin();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in CopyRandomPart in RandomControlViewModel", ex);
            }
        }

        /// <summary>
        /// Opens the part properties window on the selected part (and the other selected rows); the
        /// window's Modify writes them into the wall.
        /// </summary>
        [CommandHandler]
        public void OpenPartProperties()
        {
            try
            {
                if (Input == null || SelectedRandomPart is not BaseBeamQ part)
                {
                    return;
                }

                var result = Host.UI.ShowDialog("Britemex.Timber.Frame.Windows.PartPropertiesWindow",
                    new PartPropertiesInput()
                    {
                        Input = Input,
                        Part = part,
                        Parts = _selectedItems.Values.OfType<BaseBeamQ>().ToList()
                    });
                if (result != null)
                {
                    Input.UpdatePlugin();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OpenPartProperties in RandomControlViewModel", ex);
            }
        }

        [CommandHandler]
        public void OpenUdaProperties()
        {
            try
            {
                if (Input == null || SelectedRandomPart == null)
                {
                    return;
                }

                var response = Host.UI.ShowDialog("Britemex.Timber.Frame.Windows.UdaWindow",
                    new UdaWindowInput()
                    {
                        Input = Input,
                        UserDefinedAttributes = SelectedRandomPart.UserDefinedAttributes,
                    });
                if (response is UdaWindowOutput output)
                {
                    SelectedRandomPart.UserDefinedAttributes = output.Attributes;
                    SelectedRandomPart.RemovedUserDefinedAttributes = output.RemovedAttributes;
                    Input.UpdatePlugin();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OpenUdaProperties in RandomControlViewModel", ex);
            }
        }

        /// <summary>With no rows selected the previous setting is kept.</summary>
        [CommandHandler]
        public void RandomPreviewSaveCommand()
        {
            try
            {
                if (_selectedItems.Any())
                {
                    var setting = new RandomSubSetting();
                    setting.RandomBeamQs.AddRange(_selectedItems.Values.OfType<RandomBeamQ>());
                    setting.RandomContourQs.AddRange(_selectedItems.Values.OfType<RandomContourQ>());
                    setting.RandomPolyBeamQs.AddRange(_selectedItems.Values.OfType<RandomPolyBeamQ>());
                    RandomSubSetting = setting;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in RandomPreviewSaveCommand in RandomControlViewModel", ex);
            }
        }

        /// <summary>
        /// Adds the loaded parts, each with a new Guid so that loading twice gives distinct parts;
        /// the last one is selected.
        /// </summary>
        [CommandHandler]
        public void SourceChangedCommand(object obj)
        {
            try
            {
                if (Input != null && obj is SubSaveLoadPanelControlEventArgs args && args.Object is RandomSubSetting setting)
                {
                    var parts = setting.RandomBeamQs.Cast<IRandomQ>().Concat(setting.RandomContourQs).Concat(setting.RandomPolyBeamQs).ToList();
                    foreach (var part in parts)
                    {
                        part.Guid = Guid.NewGuid().ToString();
                        AddPart(part);
                    }

                    UpdatePluginWithAddedParts();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SourceChangedCommand in RandomControlViewModel", ex);
            }
        }
    }
}
