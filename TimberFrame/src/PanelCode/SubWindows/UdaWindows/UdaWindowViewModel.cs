/*
 * Drives the UDA editing window. The constructor copies the caller's list into a new collection,
 * so adding or removing rows does not change the caller's list; the attribute objects themselves
 * are still shared. SubModel wraps that same Attributes collection so a save/load control can
 * store it. SourceChangedCommand swaps in a loaded SubModel and adopts its list as Attributes, and
 * PreviewSaveClicked rebuilds the wrapper before a save. Pressing Delete outside an editing cell
 * records the selected rows in RemovedAttributes. OK closes the window returning both collections,
 * and Cancel closes it returning null.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using Fusion;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using TimberFrame.PanelCode.Controls;
using TimberFrame.PanelCode.SubControls.GeneralControls;
using TimberFrame.PanelCode.SubControls.NailLineControls;
using TimberFrame.PanelCode.SubControls.OpeningControls;
using TimberFrame.PanelCode.SubControls.OpeningControls.SubWindows;
using TimberFrame.PanelCode.SubControls.PlateControls;
using TimberFrame.PanelCode.SubControls.ProfilesControls;
using TimberFrame.PanelCode.SubControls.RandomControls;
using TimberFrame.PanelCode.SubWindows.PartPropertiesWindows;
using TimberFrame.PanelCode.SubWindows.PartPropertiesWindows.Models;
using TimberFrame.PanelCode.SubWindows.UdaWindows.Models;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode.SubWindows.UdaWindows
{
    internal class UdaWindowViewModel : WindowViewModel
    {
        /// <summary>
        /// This is the collection the grid edits. When a saved set is loaded, it is replaced
        /// entirely rather than merged.
        /// </summary>
        public ObservableCollection<UserDefinedAttribute> Attributes
        {
            get { return _attributes; }
            set { SetValue(ref _attributes, value); }
        }

        public ObservableCollection<UserDefinedAttribute> RemovedAttributes
        {
            get { return _removedAttributes; }
            set { SetValue(ref _removedAttributes, value); }
        }

        public SubModel SubModel
        {
            get { return _subModel; }
            set { SetValue(ref _subModel, value); }
        }

        private ObservableCollection<UserDefinedAttribute> _attributes;
        private ObservableCollection<UserDefinedAttribute> _removedAttributes;
        private SubModel _subModel;

        public UdaWindowViewModel(UdaWindowInput partInput)
        {
            try
            {
                // The empty list is written back onto the caller's input object, not just used
                // locally.
                if (partInput.UserDefinedAttributes == null)
                {
                    partInput.UserDefinedAttributes = new ObservableCollection<UserDefinedAttribute>();
                }

                //Create a new collection where we can edit the udas without going back to the original udas
                Attributes = new ObservableCollection<UserDefinedAttribute>(partInput.UserDefinedAttributes);

                // Starts empty and is filled only by the Delete key handler.
                RemovedAttributes = new ObservableCollection<UserDefinedAttribute>();

                // The wrapper holds the same collection instance as Attributes, so edits show
                // through both until one of them is replaced.
                SubModel = new SubModel()
                {
                    UserDefinedAttributes = Attributes
                };
            }
            catch (Exception ex)
            {
                // A null input ends up here, leaving Attributes, RemovedAttributes and SubModel
                // all null.
                this.LogError("Error in UdaWindowViewModel in UdaWindowViewModel", ex);
            }
        }


        [CommandHandler]
        public void SourceChangedCommand(object obj)
        {
            try
            {
                // An argument of any other type, or a payload that is not a SubModel, leaves the
                // window unchanged.
                var args = obj as SubSaveLoadPanelControlEventArgs;
                if (args != null)
                {
                    var subModel = args.Object as SubModel;
                    if (subModel != null)
                    {
                     
                        // Clearing first means the next assignment is always a change from null,
                        // even when the loaded object is already the current one.
                        this.SubModel = null;
                        this.SubModel = subModel;

                        //Refresh the Attributes
                        Attributes = subModel.UserDefinedAttributes;
                          this.RaisePropertyChanged("Attributes");
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SourceChangedCommand in UdaWindowViewModel", ex);
            }
        }

        [CommandHandler]
        public void OK(object parameter)
        {
            // The view model's own collections are passed out, not copies.
            UdaWindowOutput output = new UdaWindowOutput()
            {
                Attributes = Attributes,
                RemovedAttributes = RemovedAttributes
            };

            //Close window passing the attributes back
            Window.Close(output);
        }

        /// <summary>
        /// Closing with null lets the caller tell Cancel apart from OK, whose result is never null.
        /// </summary>
        [CommandHandler]
        public void Cancel(object parameter)
        {
            //Close window back
            Window.Close(null);
        }


        /// <summary>
        /// The new wrapper still points at the live Attributes collection, not at a snapshot of it.
        /// </summary>
        [CommandHandler]
        public void PreviewSaveClicked()
        {
            try
            {
                //Create a new submodel everytime the user make clicks on the save me button, this way the preview
                //will always work
                SubModel = new SubModel()
                {
                    UserDefinedAttributes = Attributes
                };
            }
            catch (Exception ex)
            {
                this.LogError("Error in PreviewSaveClicked in UdaWindowViewModel", ex);
            }
        }

        [CommandHandler]
        public void PreviewKeyDown(object parameter)
        {
            try
            {
                var keyEventArgs = parameter as KeyEventArgs;
                if (keyEventArgs != null)
                {
                    // Because this is the preview pass, it runs before the grid's own key
                    // handling, so SelectedItems still lists the rows the key applies to.
                    if (keyEventArgs.Key == Key.Delete)
                    {
                        var dataGrid = keyEventArgs.Source as DataGrid;
                        // While a cell is being edited, Delete acts on its text and no row is removed.
                        var editedElement = keyEventArgs.OriginalSource as DependencyObject;
                        // Climbs visual parents until it reaches a DataGridCell or a non-visual
                        // element. A key pressed inside an editing cell's text box stops at that
                        // cell. A key pressed on the grid itself climbs past it, and editedCell
                        // ends up null.
                        while (editedElement is Visual && !(editedElement is DataGridCell))
                        {
                            editedElement = VisualTreeHelper.GetParent(editedElement);
                        }
                        var editedCell = editedElement as DataGridCell;
                        if (dataGrid != null && (editedCell == null || !editedCell.IsEditing))
                        {
                            var selectedItems = dataGrid.SelectedItems;
                            // There is no duplicate check, so pressing Delete twice on the same
                            // selection records the same attribute twice.
                            foreach (var selectedItem in selectedItems)
                            {
                                var userDefinedAttribute = selectedItem as UserDefinedAttribute;
                                if (userDefinedAttribute != null)
                                {
                                    // RemovedAttributes is null only if the constructor failed
                                    // before creating it.
                                    if (RemovedAttributes == null)
                                    {
                                        RemovedAttributes = new ObservableCollection<UserDefinedAttribute>();
                                    }
                                    RemovedAttributes.Add(userDefinedAttribute);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in PreviewKeyDown in UdaWindowViewModel", ex);
            }
        }
    }
}
