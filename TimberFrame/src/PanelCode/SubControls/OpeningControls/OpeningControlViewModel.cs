/*
 * Backs the panel that edits a frame's openings: it keeps the panel setup in Input, the opening
 * being edited in SelectedOpening and the grid's multi-selection in a Guid-keyed dictionary.
 * Activation picks the opening to edit, either from the stored session or the first one, and
 * attaches the direct-modification manipulators for it; grid selection changes repeat that step.
 * Add, copy and load commands start a point picker. Its completion handler projects the picks onto
 * the panel plane, converts them to local coordinates, builds an opening, re-sorts the list by
 * local X and saves the selection to the session before calling UpdatePlugin. Other commands
 * remove openings, edit attributes, copy a binding path to the clipboard and highlight the parts
 * on one side of the selected opening. Most commands return early while Input is null, so
 * activation with a setup has to come first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Fusion;
using Newtonsoft.Json;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Plugins;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using TimberFrame.PanelCode.SubControls.OpeningControls.SubSetting;
using TimberFrame.PanelCode.SubControls.OpeningControls.SubWindows.Enums;
using TimberFrame.PanelCode.SubControls.OpeningControls.SubWindows.Models;
using TimberFrame.PanelCode.SubWindows.UdaWindows.Models;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.DirectModification.Manipulators.OpeningManipulators;
using TimberFrame.PluginCode.DirectModification.Pickers;
using TimberFrame.PluginCode.DirectModification.Session;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.OpeningDummyCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using UdaProperty = System.Collections.Generic.List<string>;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode.SubControls.OpeningControls
{
    public class OpeningControlViewModel : WindowViewModel
    {
        #region Properties

        /// <summary>
        /// Rows selected in the openings grid, keyed by Guid so each opening is held once. It is
        /// emptied on activation, rebuilt by SelectionChanged and read by OpeningPreviewSaveCommand
        /// to build the setting that gets saved.
        /// </summary>
        private Dictionary<Guid, Opening> _selectedItemsOpening;
        private ViewModelSetup _input;
        private Opening _selectedOpening;
        private OpeningSubSetting _openingSubSetting;
        private WindowSubSetting _windowSubSetting;

        public ViewModelSetup Input
        {
            get => _input;
            set => SetValue(ref _input, value);
        }

        public Opening SelectedOpening
        {
            get => _selectedOpening;
            set => SetValue(ref _selectedOpening, value);
        }

        public OpeningSubSetting OpeningSubSetting
        {
            get => _openingSubSetting;
            set => SetValue(ref _openingSubSetting, value);
        }

        public WindowSubSetting WindowSubSetting
        {
            get => _windowSubSetting;
            set => SetValue(ref _windowSubSetting, value);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Entry point that receives the panel setup. A null setup clears Input, so the guarded
        /// commands do nothing. Otherwise the multi-selection and the current opening are reset
        /// before a new opening is chosen.
        /// </summary>
        [PublishedMethod]
        public void Activate_BritemexTimberFrame_OpeningControl(ViewModelSetup input)
        {
            try
            {
                if (input != null)
                {
                    _selectedItemsOpening = new Dictionary<Guid, Opening>();
                    Input = input;
                    SelectedOpening = null;
                    // Without session data no opening is selected and no manipulators are
                    // attached.
                    if (input.SessionData != null)
                    {
                        if (input.ViewModel.General.Openings.Any())
                        {
                            // Restores the opening the session last recorded, so the same opening
                            // stays in edit when the panel is activated again. An empty Guid, or a
                            // Guid no longer in the list, falls through to the default below.
                            if (input.SessionData.OpeningGuid != Guid.Empty)
                            {
                                var opening = Input.ViewModel.General.Openings.FirstOrDefault(s => s.Guid.Equals(input.SessionData.OpeningGuid));
                                if (opening != null)
                                {
                                    SelectedOpening = opening;
                                    ActivateDirectModification(SelectedOpening);
                                }
                            }
                        }

                        // Fallback to the first opening. When the list is empty this is null, and
                        // ActivateDirectModification returns without touching the manipulators.
                        if (SelectedOpening == null)
                        {
                            SelectedOpening = Input.ViewModel.General.Openings.FirstOrDefault();
                            ActivateDirectModification(SelectedOpening);
                        }
                    }
                }
                else
                {
                    Input = null;
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in Activate_BritemexTimberFrame_OpeningControl in OpeningControlViewModel", e);
            }
        }

        /// <summary>
        /// Copies the openings chosen in the grid into a fresh OpeningSubSetting and assigns it as
        /// a new object. Null entries are skipped, and with nothing selected the previous setting
        /// stays as it is.
        /// </summary>
        [CommandHandler]
        public void OpeningPreviewSaveCommand()
        {
            try
            {
                if (_selectedItemsOpening.Any())
                {
                    var openingSubSetting = new OpeningSubSetting();
                    foreach (var selectedItemOpening in _selectedItemsOpening)
                    {
                        var opening = selectedItemOpening.Value;
                        if (opening != null)
                        {
                            openingSubSetting.Openings.Add(opening);
                        }
                    }
                    OpeningSubSetting = openingSubSetting;
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OpeningPreviewSaveCommand in OpeningControlViewModel", e);
            }
        }

        /// <summary>
        /// Handles a load from the save/load panel. When the loaded object is an OpeningSubSetting,
        /// a dialog lets the user choose how to apply it. A null result changes nothing, and an
        /// option not listed in the switch is ignored.
        /// </summary>
        [CommandHandler]
        public void PreviewLoadCommand(object obj)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                if (obj is SubSaveLoadPanelControlEventArgs e)
                {
                    if (e.Object is OpeningSubSetting o)
                    {
                        var result = (OpeningLoadWindowOutput)Host.UI.ShowDialog("Britemex.Timber.Frame.Windows.OpeningLoadWindow",
                            new OpeningLoadWindowInput()
                            {
                                Input = Input, Setting = o
                            });
                        if (result != null)
                        {
                            // NewWithDefault ignores the loaded setting and picks a default
                            // opening. NewWithLoaded and OverwriteSelected use the first opening
                            // in the dialog's result.
                            switch (result.LoadOpeningOption)
                            {
                                case LoadOpeningOption.NewWithDefault:
                                    AddWindowWithPicker();
                                    break;

                                case LoadOpeningOption.NewWithLoaded:
                                    NewWithLoaded(result);
                                    break;

                                case LoadOpeningOption.OverwriteSelected:
                                    OverwriteSelected(result);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in PreviewLoadCommand in OpeningControlViewModel", ex);
            }
        }

        /// <summary>
        /// Adds the first loaded opening at a place the user picks. Its size and position come from
        /// the picks; all its other settings come from the loaded data.
        /// </summary>
        private void NewWithLoaded(OpeningLoadWindowOutput result)
        {
            try
            {
                // Total thickness of the outside plates. The picking plane is moved by this amount
                // against AxisY from the first global point; for example, plates of 12 and 18
                // shift it by 30.
                var outsideThickness = Input.ViewModel.General.Frame.OutsidePlates.Sum(s => s.PlateQ.Thickness);
                var basePoint = _input.GlobalPoints[0] - outsideThickness * Input.AxisY;
                var basePlane = new Plane3(_input.AxisY, basePoint);
                var picker = new DiagonalPointPicker(Input.EventArgs, Input, basePlane);
                // Runs when the picker raises its completion event. At least three points are
                // used: points 0 to 1 give the width and points 1 to 2 give the height.
                picker.OnPickPointsCompletedEvent += pickedPoints =>
                {
                    // The picks are projected onto the plane through the first global point
                    // itself, not onto the shifted picking plane. They are then transformed into
                    // panel-local coordinates, so width, height and centre are measured in the
                    // panel's own system.
                    Plane3 base_plane = new Plane3(Input.AxisY, Input.GlobalPoints[0]);

                    var listPlanePoints = pickedPoints.Select(s => DistancePlane3.ClosestPointTo(base_plane, s)).ToList();
                    var newList = listPlanePoints.Select(s => ExtendVector3List.Transform(_input.MatrixToLocal, s)).ToList();

                    // Example: local points (0,0,0), (900,0,0) and (900,0,1200) give a width of
                    // 900 and a height of 1200, both rounded.
                    var width = DistanceVector3.DistanceTo(newList[0], newList[1]).Round();
                    var height = DistanceVector3.DistanceTo(newList[1], newList[2]).Round();

                    var opening = result.Openings.First();
                    opening.Height = height;
                    opening.Width = width;
                    // A fresh Guid keeps the loaded opening from sharing an identity with one
                    // already in the list, because selection and session both go by Guid.
                    opening.Guid = Guid.NewGuid();

                    var mainSegment = new Segment3(Input.GlobalPoints[0], Input.GlobalPoints[1]);

                    opening.CenterPoint = newList.GetCentroid();
                    // TopLevel is the distance from the segment between the first two global
                    // points to the raw, unprojected third pick.
                    opening.TopLevel = DistanceSegment3.DistanceTo(mainSegment, pickedPoints[2]).Round();
                    // The openings are rebuilt into a new list sorted by local X and assigned as a
                    // new collection, so the grid order follows position along the panel.
                    var openings = new List<Opening>(Input.ViewModel.General.Openings) { opening };
                    openings = openings.OrderBy(s => s.CenterPoint.X).ToList();
                    Input.ViewModel.General.Openings = new ObservableCollection<Opening>(openings);
                    SelectedOpening = opening;
                    // Recording the Guid in the session lets a later activation reselect this
                    // opening. UpdatePlugin then runs with the changed list.
                    SessionHandler.SaveOpening(Input.Session, ActiveControl.Opening, opening.Guid);
                    Input.UpdatePlugin();
                };

                // Picking starts here; the opening is only added once the handler above receives
                // the points.
                picker.StartPicking("Kies twee punten voor nieuwe opening met geladen instelling.");
            }
            catch (Exception e)
            {
                this.LogError("Error in NewWithLoaded in OpeningControlViewModel", e);
            }
        }

        /// <summary>
        /// Replaces the selected opening's settings with the first loaded opening. The selected
        /// opening's size, top level, position and Guid are kept, so it stays in place and the
        /// session entry still matches it. Nothing happens when no opening is selected or the
        /// result is empty.
        /// </summary>
        private void OverwriteSelected(OpeningLoadWindowOutput result)
        {
            try
            {
                if (SelectedOpening == null)
                {
                    return;
                }

                if (result.Openings.Any())
                {
                    // These values are read before the slot is overwritten; afterwards the
                    // loaded opening in that slot becomes SelectedOpening.
                    var height = SelectedOpening.Height;
                    var width = SelectedOpening.Width;
                    var topLevel = SelectedOpening.TopLevel;
                    var guid = SelectedOpening.Guid;
                    var centerPoint = SelectedOpening.CenterPoint;
                    // If the selected opening is not in the list, IndexOf returns -1, the indexer
                    // throws and the catch logs it.
                    var indexOf = Input.ViewModel.General.Openings.IndexOf(SelectedOpening);
                    Input.ViewModel.General.Openings[indexOf] = result.Openings.First();
                    Input.ViewModel.General.Openings[indexOf].Height = height;
                    Input.ViewModel.General.Openings[indexOf].Width = width;
                    Input.ViewModel.General.Openings[indexOf].TopLevel = topLevel;
                    Input.ViewModel.General.Openings[indexOf].Guid = guid;
                    Input.ViewModel.General.Openings[indexOf].CenterPoint = centerPoint;
                    // Set on the field and raised by hand: Opening equality is by Guid, which
                    // the loaded opening now shares, so the setter would keep the old object.
                    _selectedOpening = Input.ViewModel.General.Openings[indexOf];
                    this.RaisePropertyChanged(nameof(SelectedOpening));
                    Input.UpdatePlugin();
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OverwriteSelected in OpeningControlViewModel", e);
            }
        }

        /// <summary>
        /// Appends every opening of a loaded setting with a new Guid. The same instances are added,
        /// so the setting's openings carry the new Guids too. Unlike the pickers, this does not
        /// re-sort the list, and the last opening in the list becomes the selection.
        /// </summary>
        [CommandHandler]
        public void SourceChangedOpeningCommand(object obj)
        {
            try
            {
                if (obj is SubSaveLoadPanelControlEventArgs e)
                {
                    if (e.Object is OpeningSubSetting o)
                    {
                        foreach (var opening in o.Openings)
                        {
                            opening.Guid = Guid.NewGuid();
                            Input.ViewModel.General.Openings.Add(opening);
                        }

                        SelectedOpening = Input.ViewModel.General.Openings.Last();
                        SessionHandler.SaveOpening(Input.Session, ActiveControl.Opening, SelectedOpening.Guid);
                        Input.UpdatePlugin();
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SourceChangedOpeningCommand in OpeningControlViewModel", ex);
            }
        }

        /// <summary>
        /// Handles grid selection changes. The multi-selection is cleared first, so an event whose
        /// source is not a DataGrid leaves it empty. Rows are added once per Guid, and the grid's
        /// current item becomes SelectedOpening with its manipulators attached.
        /// </summary>
        [CommandHandler]
        public void SelectionChanged(object args)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                _selectedItemsOpening = new Dictionary<Guid, Opening>();

                if (args is SelectionChangedEventArgs e)
                {
                    if (e.OriginalSource is DataGrid dataGrid)
                    {
                        foreach (var item in dataGrid.SelectedItems)
                        {
                            if (item is Opening opening)
                            {
                                if (!_selectedItemsOpening.ContainsKey(opening.Guid))
                                {
                                    _selectedItemsOpening.Add(opening.Guid, opening);
                                }
                            }
                        }

                        if (dataGrid.SelectedItem is Opening selectedOpening)
                        {
                            SelectedOpening = selectedOpening;
                            ActivateDirectModification(selectedOpening);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Input?.Host.LogError("Error in SelectionChanged in OpeningControlViewModel", ex);
            }
        }

        /// <summary>
        /// Switches direct modification to one opening. Existing manipulators and handles are
        /// cleared first so that none stay bound to the previous opening; then the Guid is saved to
        /// the session and four manipulators for this opening are attached. A null opening leaves
        /// everything unchanged.
        /// </summary>
        private void ActivateDirectModification(Opening selectedOpening)
        {
            try
            {
                if (selectedOpening == null)
                {
                    return;
                }

                Input.EventArgs.Connection.ManipulatorManager.Clear();
                Input.EventArgs.Connection.HandleInteractor.Clear();
                SessionHandler.SaveOpening(Input.Session, ActiveControl.Opening, selectedOpening.Guid);
                Input.EventArgs.Connection.ManipulatorManager.Attach(new OpeningContourManipulator(Input, selectedOpening));
                Input.EventArgs.Connection.ManipulatorManager.Attach(new WindowManipulator(Input, selectedOpening));
                Input.EventArgs.Connection.ManipulatorManager.Attach(new OpeningManipulator(Input, selectedOpening));
                Input.EventArgs.Connection.ManipulatorManager.Attach(new OpeningWidthManipulator(Input, selectedOpening));
            }
            catch (Exception e)
            {
                this.LogError("Error in ActivateDirectModification in OpeningControlViewModel", e);
            }
        }

        /// <summary>
        /// Starts picking a new default opening. It uses the same plane, projection and sorting as
        /// NewWithLoaded, but the opening comes from Opening.GetDefault and no new Guid is set
        /// here. The NewWithDefault load option also calls this method.
        /// </summary>
        [CommandHandler]
        public void AddWindowWithPicker()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var outsideThickness = Input.ViewModel.General.Frame.OutsidePlates.Sum(s => s.PlateQ.Thickness);
                var basePoint = _input.GlobalPoints[0] - outsideThickness * Input.AxisY;
                var basePlane = new Plane3(_input.AxisY, basePoint);
                var picker = new DiagonalPointPicker(Input.EventArgs, Input, basePlane);
                picker.OnPickPointsCompletedEvent += pickedPoints =>
                {
                    Plane3 base_plane = new Plane3(Input.AxisY, Input.GlobalPoints[0]);

                    var listPlanePoints = pickedPoints.Select(s => DistancePlane3.ClosestPointTo(base_plane, s)).ToList();
                    var newList = listPlanePoints.Select(s => ExtendVector3List.Transform(_input.MatrixToLocal, s)).ToList();

                    var width = DistanceVector3.DistanceTo(newList[0], newList[1]).Round();
                    var height = DistanceVector3.DistanceTo(newList[1], newList[2]).Round();

                    var opening = Opening.GetDefault();
                    opening.Height = height;
                    opening.Width = width;

                    var mainSegment = new Segment3(Input.GlobalPoints[0], Input.GlobalPoints[1]);

                    opening.CenterPoint = newList.GetCentroid();
                    // Measured, as in NewWithLoaded, from the base segment to the unprojected
                    // third pick.
                    opening.TopLevel = DistanceSegment3.DistanceTo(mainSegment, pickedPoints[2]).Round();
                    var openings = new List<Opening>(Input.ViewModel.General.Openings) { opening };
                    openings = openings.OrderBy(s => s.CenterPoint.X).ToList();
                    Input.ViewModel.General.Openings = new ObservableCollection<Opening>(openings);
                    SelectedOpening = opening;
                    SessionHandler.SaveOpening(Input.Session, ActiveControl.Opening, opening.Guid);
                    Input.UpdatePlugin();
                };

                picker.StartPicking("Start picking");
            }
            catch (Exception e)
            {
                this.LogError("Error in AddWindowWithPicker in OpeningControlViewModel", e);
            }
        }

        /// <summary>
        /// Picks an opening whose top and bottom levels come from the picker rather than from the
        /// points. The points give only the width and the centre.
        /// </summary>
        [CommandHandler]
        public void AddWindowWithLevelPicker()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var outsideThickness = Input.ViewModel.General.Frame.OutsidePlates.Sum(s => s.PlateQ.Thickness);
                var basePoint = _input.GlobalPoints[0] - outsideThickness * Input.AxisY;
                var basePlane = new Plane3(_input.AxisY, basePoint);
                var picker = new OpeningWithLevelPicker(Input.EventArgs, Input, basePlane);
                picker.OnPickPointsCompletedEvent += (pickedPoints, topLevel, bottomLevel) =>
                {
                    var base_plane = new Plane3(Input.AxisY, Input.GlobalPoints[0]);

                    var listPlanePoints = pickedPoints.Select(s => DistancePlane3.ClosestPointTo(base_plane, s)).ToList();
                    var newList = listPlanePoints.Select(s => ExtendVector3List.Transform(_input.MatrixToLocal, s)).ToList();

                    var width = DistanceVector3.DistanceTo(newList[0], newList[1]).Round();

                    var opening = Opening.GetDefault();
                    opening.TopLevel = topLevel;
                    // Example: top 2100 and bottom 0 give a door 2100 high. Bottom 900 gives an
                    // opening 1200 high that keeps the default window type.
                    if (bottomLevel < 1)
                    {
                        opening.WindowType = WindowType.Door;
                    }

                    // Unlike the sizes measured from points, this height is not rounded.
                    opening.Height = (topLevel - bottomLevel);
                    opening.Width = width;

                    opening.CenterPoint = newList.GetCentroid();
                    var openings = new List<Opening>(Input.ViewModel.General.Openings) { opening };
                    openings = openings.OrderBy(s => s.CenterPoint.X).ToList();
                    Input.ViewModel.General.Openings = new ObservableCollection<Opening>(openings);
                    SelectedOpening = opening;
                    SessionHandler.SaveOpening(Input.Session, ActiveControl.Opening, opening.Guid);
                    Input.UpdatePlugin();
                };

                picker.StartPicking("Start picking");
            }
            catch (Exception e)
            {
                this.LogError("Error in AddWindowWithLevelPicker in OpeningControlViewModel", e);
            }
        }

        /// <summary>
        /// Removes the selected opening from the collection in place and selects the last one left,
        /// or null when none remain.
        /// </summary>
        [CommandHandler]
        public void RemoveOpening()
        {
            try
            {
                if (Input != null && SelectedOpening != null)
                {
                    Input.ViewModel.General.Openings.Remove(SelectedOpening);
                    SelectedOpening = Input.ViewModel.General.Openings.LastOrDefault();
                    Input.UpdatePlugin();
                }
            }
            catch (Exception e)
            {
                Input?.Host.LogError("Error in RemoveOpening in OpeningControlViewModel", e);
            }
        }

        /// <summary>
        /// Edits the user-defined attributes of the selected opening's dummy in a dialog. A null
        /// result keeps the current attributes. Otherwise both the new attributes and the list of
        /// removed ones are stored on the dummy.
        /// </summary>
        [CommandHandler]
        public void OpenUdaProperties()
        {
            try
            {
                if (Input == null || SelectedOpening == null)
                {
                    return;
                }

                var result = (UdaWindowOutput)Host.UI.ShowDialog("Britemex.Timber.Frame.Windows.UdaWindow",
                    new UdaWindowInput()
                    {
                        Input = Input,
                        UserDefinedAttributes = SelectedOpening.OpeningDummy.OpeningDummyQ.UserDefinedAttributes
                    });
                if (result != null)
                {
                    SelectedOpening.OpeningDummy.OpeningDummyQ.UserDefinedAttributes = result.Attributes;
                    SelectedOpening.OpeningDummy.OpeningDummyQ.RemovedUserDefinedAttributes = result.RemovedAttributes;
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OpenUdaProperties in OpeningControlViewModel", e);
            }
        }

        /// <summary>
        /// Highlights the bottom parts. The bottom profiles and BottomQ are looked up in the model
        /// by their Guid strings, empty Guids are skipped, and the solid faces of each Part found
        /// are drawn.
        /// </summary>
        [CommandHandler]
        public void NameChangedBottom(object parameter)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                Model m = new Model();
                var allGuids = SelectedOpening.BottomProfiles.Select(s => s.Guid).ToList();
                allGuids.Add(SelectedOpening.BottomQ.Guid);
                var allFaces = new List<Face3>();
                foreach (var guid in allGuids)
                {
                    if (string.IsNullOrEmpty(guid))
                    {
                        continue;
                    }

                    // Objects that are not Parts, and a null result, fail the type test and are
                    // skipped.
                    if (m.SelectModelObject(new Identifier(guid)) is Part part)
                    {
                        var faces = part.GetObjectSolid().GetSolidFaces();
                        allFaces.AddRange(faces);
                    }
                }

                DrawGraphics(allFaces);
            }
            catch (Exception e)
            {
                this.LogError("Error in NameChangedBottom in OpeningControlViewModel", e);
            }
        }

        /// <summary>
        /// Same steps as NameChangedBottom, for the top profiles and TopQ.
        /// </summary>
        [CommandHandler]
        public void NameChangedTop(object parameter)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                Model m = new Model();
                var allGuids = SelectedOpening.TopProfiles.Select(s => s.Guid).ToList();
                allGuids.Add(SelectedOpening.TopQ.Guid);
                var allFaces = new List<Face3>();
                foreach (var guid in allGuids)
                {
                    if (string.IsNullOrEmpty(guid))
                    {
                        continue;
                    }

                    if (m.SelectModelObject(new Identifier(guid)) is Part part)
                    {
                        var faces = part.GetObjectSolid().GetSolidFaces();
                        allFaces.AddRange(faces);
                    }
                }

                DrawGraphics(allFaces);
            }
            catch (Exception e)
            {
                this.LogError("Error in NameChangedTop in OpeningControlViewModel", e);
            }
        }

        /// <summary>
        /// Collects the right profiles plus the right, top-right, short top-right and bottom-right
        /// parts. It also returns when no opening is selected, and it draws inline with the same
        /// steps as DrawGraphics.
        /// </summary>
        [CommandHandler]
        public void NameChangedRight(object parameter)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                if (SelectedOpening == null)
                {
                    return;
                }

                Model m = new Model();
                var allGuids = SelectedOpening.RightProfiles.Select(s => s.Guid).ToList();
                allGuids.Add(SelectedOpening.RightQ.Guid);
                allGuids.Add(SelectedOpening.TopRightQ.Guid);
                allGuids.Add(SelectedOpening.TopRightShortQ.Guid);
                allGuids.Add(SelectedOpening.BottomRightQ.Guid);
                var allFaces = new List<Face3>();
                foreach (var guid in allGuids)
                {
                    if (string.IsNullOrEmpty(guid))
                    {
                        continue;
                    }

                    if (m.SelectModelObject(new Identifier(guid)) is Part part)
                    {
                        var faces = part.GetObjectSolid().GetSolidFaces();
                        allFaces.AddRange(faces);
                    }
                }

                try
                {
                    // Same probe and reopen of the graphics context as in DrawGraphics.
                    Input.Graphics.DrawText("",new Vector3(), null);
                }
                catch (Exception)
                {
                    Input.Graphics = Input.EventArgs.Connection.GraphicsDrawer.OpenContext();
                }
                Input.Graphics.Clear();
                foreach (var face3 in allFaces)
                {
                    Input.Graphics.DrawMesh(face3, FaceType.Relation, true);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in NameChangedRight in OpeningControlViewModel", e);
            }
        }

        /// <summary>
        /// Left-side counterpart of NameChangedRight, drawing through DrawGraphics.
        /// </summary>
        [CommandHandler]
        public void NameChangedLeft(object parameter)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                if (SelectedOpening == null)
                {
                    return;
                }

                Model m = new Model();
                var allGuids = SelectedOpening.LeftProfiles.Select(s => s.Guid).ToList();
                allGuids.Add(SelectedOpening.LeftQ.Guid);
                allGuids.Add(SelectedOpening.TopLeftQ.Guid);
                allGuids.Add(SelectedOpening.TopLeftShortQ.Guid);
                allGuids.Add(SelectedOpening.BottomLeftQ.Guid);
                var allFaces = new List<Face3>();
                foreach (var guid in allGuids)
                {
                    if (string.IsNullOrEmpty(guid))
                    {
                        continue;
                    }

                    if (m.SelectModelObject(new Identifier(guid)) is Part part)
                    {
                        var faces = part.GetObjectSolid().GetSolidFaces();
                        allFaces.AddRange(faces);
                    }
                }

                DrawGraphics(allFaces);
            }
            catch (Exception e)
            {
                this.LogError("Error in NameChangedLeft in OpeningControlViewModel", e);
            }
        }

        /// <summary>
        /// Replaces the highlight with the given faces. An empty text draw probes the graphics
        /// context, and a new context is opened when that throws. Clear then removes the earlier
        /// highlight, so an empty list simply erases it.
        /// </summary>
        private void DrawGraphics(List<Face3> allFaces)
        {
            try
            {
                try
                {
                    Input.Graphics.DrawText("",new Vector3(), null);
                }
                catch (Exception)
                {
                    Input.Graphics = Input.EventArgs.Connection.GraphicsDrawer.OpenContext();
                }
                Input.Graphics.Clear();
                foreach (var face3 in allFaces)
                {
                    Input.Graphics.DrawMesh(face3, FaceType.Relation, true);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in DrawGraphics in OpeningControlViewModel", e);
            }
        }

        /// <summary>
        /// Copies the selected opening to a picked place. The clone is taken when the command
        /// starts, so edits made during picking are not in the copy; the copy's size and position
        /// come from the picks.
        /// </summary>
        [CommandHandler]
        public void CopyOpening()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                if (SelectedOpening == null)
                {
                    return;
                }

                var opening = SelectedOpening.Clone();
                var outsideThickness = Input.ViewModel.General.Frame.OutsidePlates.Sum(s => s.PlateQ.Thickness);
                var basePoint = _input.GlobalPoints[0] - outsideThickness * Input.AxisY;
                var basePlane = new Plane3(_input.AxisY, basePoint);
                var picker = new DiagonalPointPicker(Input.EventArgs, Input, basePlane);
                picker.OnPickPointsCompletedEvent += pickedPoints =>
                {
                    Plane3 base_plane = new Plane3(Input.AxisY, Input.GlobalPoints[0]);
                    var listPlanePoints = pickedPoints.Select(s => DistancePlane3.ClosestPointTo(base_plane, s)).ToList();
                    // Reorders the projected picks along AxisX from the first global point before
                    // the local transform, so the point order follows the panel direction.
                    listPlanePoints = listPlanePoints.GetReorderedPointsInDirection(Input.GlobalPoints[0], Input.AxisX);
                    var newList = listPlanePoints.Select(s => ExtendVector3List.Transform(_input.MatrixToLocal, s)).ToList();

                    var width = DistanceVector3.DistanceTo(newList[0], newList[1]).Round();
                    var height = DistanceVector3.DistanceTo(newList[1], newList[2]).Round();

                    opening.Height = height;
                    opening.Width = width;
                    // Here the top level is the highest local Z among the picks, not the distance
                    // to the base segment used by the other pickers.
                    opening.TopLevel = newList.Max(s => s.Z).Round();
                    opening.CenterPoint = newList.GetCentroid();
                    var openings = new List<Opening>(Input.ViewModel.General.Openings) { opening };
                    openings = openings.OrderBy(s => s.CenterPoint.X).ToList();
                    Input.ViewModel.General.Openings = new ObservableCollection<Opening>(openings);
                    SelectedOpening = opening;
                    SessionHandler.SaveOpening(Input.Session, ActiveControl.Opening, opening.Guid);
                    Input.UpdatePlugin();
                };
                picker.StartPicking("Kies twee punten om kopie van huidige opening te maken.");
            }
            catch (Exception e)
            {
                this.LogError("Error in CopyOpening in OpeningControlViewModel", e);
            }
        }

        [CommandHandler]
        public void ControlKeyDown(object parameter)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                if (SelectedOpening == null)
                {
                    return;
                }

                if (parameter is KeyEventArgs e)
                {
                    if (e.Key == Key.LeftCtrl)
                    {
                        var indexOf = Input.ViewModel.General.Openings.IndexOf(SelectedOpening);
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in ControlKeyDown in OpeningControlViewModel", ex);
            }
        }

        /// <summary>
        /// While left Ctrl is held, copies to the clipboard a path built from the parameter's text
        /// and the selected opening's index in the list.
        /// </summary>
        [CommandHandler]
        public void FocusChanged(object parameter)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                if (SelectedOpening == null)
                {
                    return;
                }

                if (Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    var theString = parameter.ToString();

                    if (!string.IsNullOrEmpty(theString))
                    {
                        var indexOf = theString.IndexOf("SelectedOpening", StringComparison.Ordinal);
                        if (indexOf != -1)
                        {
                            // Example: text "Path=SelectedOpening.Width" with the opening at index
                            // 2 copies "General.Openings[2].SelectedOpening.Width".
                            var substring = theString.Substring(indexOf);
                            var indexOfOpenings = Input.ViewModel.General.Openings.IndexOf(SelectedOpening);
                            var copyValue = $"General.Openings[{indexOfOpenings}].{substring}";
                            Clipboard.SetDataObject(copyValue);
                        }
                        else
                        {
                            var index = Input.ViewModel.General.Openings.IndexOf(SelectedOpening);
                            var copyValue = $"General.Openings{index}.{theString}";
                            Clipboard.SetDataObject(copyValue);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in FocusChanged in OpeningControlViewModel", e);
            }
        }

        /// <summary>
        /// Replaces the selected opening's dummy with a loaded one. The property itself is not
        /// reassigned, so the change is raised by hand for bindings that go through
        /// SelectedOpening.
        /// </summary>
        [CommandHandler]
        public void PreviewDummyLoadCommand(object obj)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                if (SelectedOpening == null)
                {
                    return;
                }

                if (obj is SubSaveLoadPanelControlEventArgs e)
                {
                    if (e.Object is OpeningDummy o)
                    {
                        SelectedOpening.OpeningDummy = o;
                        this.RaisePropertyChanged(nameof(SelectedOpening));
                    }
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in PreviewDummyLoadCommand in OpeningControlViewModel", exception);
            }
        }

        #endregion
    }
}
