/*
 * Drives a panel that lists, adds, removes and edits the anchor lines stored in
 * Input.ViewModel.General.AnchorLines. Activate_BritemexTimberFrame_AnchorControl must run first:
 * it stores the input, makes sure the list exists, restores the selected line from session data
 * and fills the attribute file list. The add commands build a line either from the first two
 * global points or from two picked points. Each then stores the new Guid in the session, selects
 * the line and calls Input.UpdatePlugin. Grid selection fills _selectedItemsAnchorLines, which the
 * preview save command copies into AnchorSubSetting, and attaches a viewport manipulator.
 * SelectionChanged copies values from a chosen .ips file onto the selected line's DefaultAnchorQ.
 */
using Fusion;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Dialog.UIControls;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using TimberFrame.PanelCode.SubControls.AnchorControls.SubSetting;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.DirectModification.Manipulators.AnchorManipulators;
using TimberFrame.PluginCode.DirectModification.Pickers;
using TimberFrame.PluginCode.DirectModification.Session;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Models;

namespace TimberFrame.PanelCode.SubControls.AnchorControls
{
    /// <summary>
    /// The main viewmodel of the anchorcontrol
    /// </summary>
    public class AnchorControlViewModel : WindowViewModel
    {
        #region Private Fields

        /// <summary>
        /// the selected anchorlines
        /// </summary>
        private Dictionary<Guid, AnchorLine> _selectedItemsAnchorLines;

        /// <summary>
        /// the current input
        /// </summary>
        private ViewModelSetup _input;

        /// <summary>
        /// the selected anchorline.
        /// </summary>
        private AnchorLine _selectedAnchorLine;

        /// <summary>
        /// The subsetting for connections.
        /// </summary>
        private AnchorSubSetting _anchorSubSetting;

        /// <summary>
        /// collection of Attribute files
        /// </summary>
        private ObservableCollection<string> _attributeFiles;

        /// <summary>
        /// the selected attribute file.
        /// </summary>
        private string _selectedAttributeFile;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Current input of the model
        /// </summary>
        public ViewModelSetup Input
        {
            get { return _input; }
            set { SetValue(ref _input, value); }
        }

        /// <summary>
        /// the selected anchorline
        /// </summary>
        public AnchorLine SelectedAnchorLine
        {
            get { return _selectedAnchorLine; }
            set { SetValue(ref _selectedAnchorLine, value); }
        }

        /// <summary>
        /// the subsettings
        /// </summary>
        public AnchorSubSetting AnchorSubSetting
        {
            get { return _anchorSubSetting; }
            set { SetValue(ref _anchorSubSetting, value); }
        }

        /// <summary>
        /// the attributefiles
        /// </summary>
        public ObservableCollection<string> AttributeFiles
        {
            get { return _attributeFiles; }
            set { SetValue(ref _attributeFiles, value); }
        }

        /// <summary>
        /// the selected attributefile
        /// </summary>
        public string SelectedAttributeFile
        {
            get { return _selectedAttributeFile; }
            set
            {
                if (SetValue(ref _selectedAttributeFile, value))
                {
                }
            }
        }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Activates the AnchorControl with an input from Tekla
        /// </summary>
        /// <param name="input">the input from teklastructures</param>
        [PublishedMethod]
        public void Activate_BritemexTimberFrame_AnchorControl(ViewModelSetup input)
        {
            try
            {
                // A null input clears Input. The add and selection commands all check Input, so
                // they do nothing until a real input arrives.
                if (input != null)
                {
                    // Any multi-selection from an earlier activation is dropped here.
                    // SelectionAnchorChanged rebuilds this Guid-keyed dictionary on the next grid
                    // selection.
                    _selectedItemsAnchorLines = new Dictionary<Guid, AnchorLine>();
                    Input = input;

                    // Creating the list here means later Add, Remove and LastOrDefault calls never
                    // meet a null list.
                    if (input.ViewModel.General.AnchorLines == null) //we should always work with a in list
                    {
                        input.ViewModel.General.AnchorLines = new List<AnchorLine>();
                    }

                    if (input.SessionData != null)
                    {
                        if (input.ViewModel.General.AnchorLines.Any())
                        {
                            // The session holds the Guid of the last line touched by an add, a
                            // load or a manipulator activation. If that Guid is Guid.Empty or no
                            // longer matches any line, SelectedAnchorLine is left unchanged.
                            if (input.SessionData.AnchorLineGuid != Guid.Empty)
                            {
                                var anchorline = Input.ViewModel.General.AnchorLines.FirstOrDefault(s => s.Guid.Equals(input.SessionData.AnchorLineGuid));
                                if (anchorline != null)
                                {
                                    SelectedAnchorLine = anchorline;
                                }
                            }
                        }
                    }

                    // The list is rebuilt on every activation with the fixed placeholder entry
                    // first and selected. SelectionChanged ignores that entry until the user picks
                    // a real file, and the property file names are appended after it.
                    AttributeFiles = new ObservableCollection<string>() { "Geen setting gebruiken" };
                    SelectedAttributeFile = "Geen setting gebruiken";
                    AttributeFiles.AddRange(GetPropertyFiles());
                    // AttributeFiles is announced explicitly once the range has been appended to
                    // the collection.
                    RaisePropertyChanged("AttributeFiles");
                }
                else
                {
                    Input = null;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Activate_BritemexTimberFrame_AnchorControl in AnchorControlViewModel", ex);
            }
        }

        /// <summary>
        /// Gets a list of tekla property files
        /// </summary>
        /// <returns></returns>
        private List<string> GetPropertyFiles()
        {
            // Collects the files with the ips extension from every standard property file
            // directory. SelectionChanged later looks up the chosen entry with ".ips" appended.
            var standardPropertyFileDirectories = EnvironmentFiles.GetStandardPropertyFileDirectories();
            var files = EnvironmentFiles.GetMultiDirectoryFileList(standardPropertyFileDirectories, "ips");
            return files;
        }

        /// <summary>
        /// the command for the selected attribute file changed command.
        /// </summary>
        [CommandHandler]
        public void SelectionChanged()
        {
            try
            {
                // Nothing is copied unless a line is selected. An empty file name, as set by
                // SourceChangedCommand, or the placeholder entry also stops the copy.
                if (SelectedAnchorLine == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(SelectedAttributeFile))
                {
                    return;
                }

                if (SelectedAttributeFile.Equals("Geen setting gebruiken"))
                {
                    return;
                }

                var attributeFile = EnvironmentFiles.GetAttributeFile(SelectedAttributeFile + ".ips");
                if (attributeFile != null)
                {
                    // The file is read before the parser's own try block, so a read failure lands
                    // in this method's catch and is logged.
                    var allProperties = GetPropertiesFromFile(attributeFile.FullName);

                    // A key missing from the file yields an empty string, so these text fields are
                    // overwritten with empty values rather than kept.
                    SelectedAnchorLine.DefaultAnchorQ.Name = GetValueFromDictionary(allProperties, "name");
                    SelectedAnchorLine.DefaultAnchorQ.Profile = GetValueFromDictionary(allProperties, "profile");
                    SelectedAnchorLine.DefaultAnchorQ.Material = GetValueFromDictionary(allProperties, "material");
                    SelectedAnchorLine.DefaultAnchorQ.Finish = GetValueFromDictionary(allProperties, "finish");
                    
                    // Numeric fields are assigned only when parsing succeeds. A missing key or the
                    // int.MaxValue sentinel gives an empty string, which fails TryParse and keeps
                    // the previous Class or PartNumber; for example "part_group 2147483647" leaves
                    // Class unchanged.
                    if (int.TryParse(GetValueFromDictionary(allProperties, "part_group"), out int c))
                    {
                        SelectedAnchorLine.DefaultAnchorQ.Class = c;
                    }

                    SelectedAnchorLine.DefaultAnchorQ.PartPrefix = GetValueFromDictionary(allProperties, "part_number_prefix");
                    if (int.TryParse(GetValueFromDictionary(allProperties, "part_number_start_no"), out int partNumber))
                    {
                        SelectedAnchorLine.DefaultAnchorQ.PartNumber = partNumber;
                    }

#pragma warning disable CS0618 // Type or member is obsolete
                    // The values were changed in place on DefaultAnchorQ, so the whole
                    // SelectedAnchorLine is re-announced for its bindings to refresh.
                    RaisePropertyChanged("SelectedAnchorLine");
#pragma warning restore CS0618 // Type or member is obsolete
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SelectionChanged in AnchorControlViewModel", ex);
            }
        }

        /// <summary>
        /// gets a valiue from the dictionary
        /// </summary>
        /// <param name="slabProperties">the properties</param>
        /// <param name="name">the key</param>
        /// <returns></returns>
        private string GetValueFromDictionary(Dictionary<string, string> slabProperties, string name)
        {
            try
            {
                // Returns an empty string in three cases: a missing key, a value equal to
                // int.MaxValue as text ("2147483647"), or a lookup that throws. Any other value is
                // returned unchanged.
                if (slabProperties.TryGetValue(name, out var value))
                {
                    if (value.Equals(int.MaxValue.ToString()))
                    {
                        return string.Empty;
                    }

                    return value;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in GetValueFromDictionary in AnchorControlViewModel", ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// gets the properties from a attributefile.ips
        /// </summary>
        /// <param name="fullPath">the full path to the file</param>
        /// <returns></returns>
        private Dictionary<string, string> GetPropertiesFromFile(string fullPath)
        {
            string[] tags = System.IO.File.ReadAllLines(fullPath);
            var replace = new Dictionary<string, string>();

            try
            {
                // A line is kept only if splitting on single spaces gives exactly two parts, and
                // the first occurrence of a key wins. For example "profile D12" maps profile to
                // D12. "name ANCHOR A" has three parts and is skipped, and so is any line
                // containing a double space.
                foreach (string tag in tags)
                {
                    var value = tag.Split(' ');
                    if (value.Length == 2)
                    {
                        if (!replace.ContainsKey(value[0]))
                        {
                            // Surrounding quotes are trimmed, so a quoted "S235" becomes S235.
                            replace.Add(value[0], value[1].Trim('"'));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in GetPropertiesFromFile in AnchorControlViewModel", ex);
            }

            return replace;
        }

        /// <summary>
        /// the command for the anchorsave command
        /// </summary>
        [CommandHandler]
        public void AnchorPreviewSaveCommand()
        {
            try
            {
                // Relies on the dictionary created by activation or by grid selection. With
                // nothing selected, AnchorSubSetting keeps its previous value.
                if (_selectedItemsAnchorLines.Any())
                {
                    // The new setting holds the same AnchorLine instances as the grid selection,
                    // with null entries skipped.
                    var anchorSubSetting = new AnchorSubSetting();
                    foreach (var pair in _selectedItemsAnchorLines)
                    {
                        var anchorLine = pair.Value;
                        if (anchorLine != null)
                        {
                            anchorSubSetting.AnchorLines.Add(anchorLine);
                        }
                    }

                    AnchorSubSetting = anchorSubSetting;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in " + nameof(AnchorPreviewSaveCommand) + " in PartPropertiesWindowViewModel", ex);
            }
        }

        /// <summary>
        /// the command for the sourcechanged
        /// </summary>
        /// <param name="obj">the event</param>
        [CommandHandler]
        public void SourceChangedCommand(object obj)
        {
            try
            {
                // Only a SubSaveLoadPanelControlEventArgs carrying an AnchorSubSetting is handled;
                // any other argument is ignored.
                if (obj is SubSaveLoadPanelControlEventArgs args)
                {
                    if (args.Object is AnchorSubSetting anchorSubSetting)
                    {
                        foreach (var anchorLine in anchorSubSetting.AnchorLines)
                        {
                            // Loaded lines get fresh Guids so they stay distinct from the lines
                            // already in the list, even when the same setting is loaded twice.
                            // This matters because the selection and the session are keyed by
                            // Guid.
                            anchorLine.Guid = Guid.NewGuid();
                            Input.ViewModel.General.AnchorLines.Add(anchorLine);
                        }

                        // Last() takes the final entry of the whole list, which is the last loaded
                        // line if the setting held any. On an entirely empty list it throws, and
                        // the catch logs it.
                        SelectedAnchorLine = Input.ViewModel.General.AnchorLines.Last();
                        SessionHandler.SaveAnchorLine(Input.Session, ActiveControl.AnchorLine, SelectedAnchorLine.Guid);
                        // Clearing the file name stops SelectionChanged from copying attribute
                        // values onto the newly selected line.
                        SelectedAttributeFile = string.Empty;
                        Input.UpdatePlugin();
                    }
                }
            }
            catch (Exception ex)
            {
                Input?.Host.LogError("Error in SourceChangedCommand in " + nameof(SourceChangedCommand), ex);
            }
        }

        /// <summary>
        /// selectionchanged in the anchorlines
        /// </summary>
        /// <param name="args">the event args.</param>
        [CommandHandler]
        public void SelectionAnchorChanged(object args)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                // The multi-selection is rebuilt from scratch on each change, and duplicate Guids
                // are skipped.
                _selectedItemsAnchorLines = new Dictionary<Guid, AnchorLine>();
                if (args is System.Windows.Controls.SelectionChangedEventArgs arg)
                {
                    // Only events raised by a DataGrid are read; any other source leaves the
                    // dictionary empty.
                    if (arg.OriginalSource is System.Windows.Controls.DataGrid dataGrid)
                    {
                        foreach (var item in dataGrid.SelectedItems)
                        {
                            if (item is AnchorLine anchorLine)
                            {
                                if (!_selectedItemsAnchorLines.ContainsKey(anchorLine.Guid))
                                {
                                    _selectedItemsAnchorLines.Add(anchorLine.Guid, anchorLine);
                                }
                            }
                        }

                        // Only the grid's primary SelectedItem gets the viewport manipulator, even
                        // when several lines are selected.
                        if (dataGrid.SelectedItem is AnchorLine anchor)
                        {
                            ActivateDirectModification(anchor);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Input?.Host.LogError("Error in SelectionAnchorChanged in OpeningControlViewModel", ex);
            }
        }

        /// <summary>
        /// Activates the direct modification in the viewport for the selected anchorline
        /// </summary>
        /// <param name="selected">the selected anchorline</param>
        private void ActivateDirectModification(AnchorLine selected)
        {
            try
            {
                if (selected == null)
                {
                    return;
                }

                // Existing manipulators and handles are cleared first, so only the manipulator for
                // this line stays attached.
                Input.EventArgs.Connection.ManipulatorManager.Clear();
                Input.EventArgs.Connection.HandleInteractor.Clear();

                // Storing the Guid lets a later activation reselect this line from session data.
                SessionHandler.SaveAnchorLine(Input.Session, ActiveControl.AnchorLine, selected.Guid);
                Input.EventArgs.Connection.ManipulatorManager.Attach(new AnchorManipulator(Input, selected));
            }
            catch (Exception ex)
            {
                this.LogError("Error in ActivateDirectModification in AnchorControlViewModel", ex);
            }
        }

        /// <summary>
        /// Adds a anchorline
        /// </summary>
        [CommandHandler]
        public void AddAnchorLineStart()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                // At least two global points are needed; with fewer, the indexing throws and the
                // error is logged. The segment runs from point 0 to point 1 and is shifted by
                // DefaultProfileHeight along AxisY, and a copy is shifted further by Frame.Height
                // along AxisZ. For example, p1 (0,0,0), p2 (1000,0,0), AxisY (0,1,0), AxisZ
                // (0,0,1), profile height 50 and frame height 2600 give (0,50,0)-(1000,50,0) and
                // (0,50,2600)-(1000,50,2600).
                var p1 = Input.GlobalPoints[0];
                var p2 = Input.GlobalPoints[1];

                Segment3 newSegment = new Segment3(p1, p2);
                newSegment = newSegment.Translate(Input.ViewModel.General.Frame.DefaultProfileHeight * _input.AxisY);
                var newSegment2 = newSegment.Translate(Input.ViewModel.General.Frame.Height * Input.AxisZ);

                var anchorLine = AnchorLine.GetDefault();
                anchorLine.AnchorPlacing = AnchorPlacing.Start;
                anchorLine.Name = "ANKERLIJN START";
                // The start line is vertical at point 0, running from (0,50,0) to (0,50,2600) in
                // the example, and both ends are converted to local coordinates.
                anchorLine.NegativeEnd = Input.MatrixToLocal.Transform(newSegment.NegativeEnd);
                anchorLine.PositiveEnd = Input.MatrixToLocal.Transform(newSegment2.NegativeEnd);

                // The session Guid is saved before the line is added. LastOrDefault then returns
                // the new line because Add appends it to the end.
                SessionHandler.SaveAnchorLine(Input.Session, ActiveControl.AnchorLine, anchorLine.Guid);
                Input.ViewModel.General.AnchorLines.Add(anchorLine);
                SelectedAnchorLine = Input.ViewModel.General.AnchorLines.LastOrDefault();
                Input.UpdatePlugin();
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddAnchorLineStart in AnchorControlViewModel", ex);
            }
        }

        /// <summary>
        /// Adds a anchorline
        /// </summary>
        [CommandHandler]
        public void AddAnchorLineTop()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var p1 = Input.GlobalPoints[0];
                var p2 = Input.GlobalPoints[1];

                Segment3 newSegment = new Segment3(p1, p2);
                newSegment = newSegment.Translate(Input.ViewModel.General.Frame.DefaultProfileHeight * _input.AxisY);
                var newSegment2 = newSegment.Translate(Input.ViewModel.General.Frame.Height * Input.AxisZ);

                var anchorLine = AnchorLine.GetDefault();
                anchorLine.AnchorPlacing = AnchorPlacing.Top;
                anchorLine.Name = "ANKERLIJN BOVEN";
                anchorLine.PlacingDirection = PlacingDirection.NegativeZ;
                // The top line runs along the raised segment from point 1 back to point 0, for
                // example (1000,50,2600) to (0,50,2600), with placing direction NegativeZ.
                anchorLine.NegativeEnd = Input.MatrixToLocal.Transform(newSegment2.PositiveEnd);
                anchorLine.PositiveEnd = Input.MatrixToLocal.Transform(newSegment2.NegativeEnd);

                SessionHandler.SaveAnchorLine(Input.Session, ActiveControl.AnchorLine, anchorLine.Guid);
                Input.ViewModel.General.AnchorLines.Add(anchorLine);
                SelectedAnchorLine = Input.ViewModel.General.AnchorLines.LastOrDefault();
                Input.UpdatePlugin();
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddAnchorLineTop in AnchorControlViewModel", ex);
            }
        }

        /// <summary>
        /// Adds a anchorline
        /// </summary>
        [CommandHandler]
        public void AddAnchorLineEnd()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var p1 = Input.GlobalPoints[0];
                var p2 = Input.GlobalPoints[1];

                Segment3 newSegment = new Segment3(p1, p2);
                newSegment = newSegment.Translate(Input.ViewModel.General.Frame.DefaultProfileHeight * _input.AxisY);
                var newSegment2 = newSegment.Translate(Input.ViewModel.General.Frame.Height * Input.AxisZ);

                var anchorLine = AnchorLine.GetDefault();
                anchorLine.AnchorPlacing = AnchorPlacing.End;
                anchorLine.Name = "ANKERLIJN EIND";
                // The end line is vertical at point 1, for example (1000,50,0) to (1000,50,2600).
                anchorLine.NegativeEnd = Input.MatrixToLocal.Transform(newSegment.PositiveEnd);
                anchorLine.PositiveEnd = Input.MatrixToLocal.Transform(newSegment2.PositiveEnd);

                SessionHandler.SaveAnchorLine(Input.Session, ActiveControl.AnchorLine, anchorLine.Guid);
                Input.ViewModel.General.AnchorLines.Add(anchorLine);
                SelectedAnchorLine = Input.ViewModel.General.AnchorLines.LastOrDefault();
                Input.UpdatePlugin();
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddAnchorLineEnd in AnchorControlViewModel", ex);
            }
        }

        /// <summary>
        /// Adds a anchorline
        /// </summary>
        [CommandHandler]
        public void AddAnchorLineBottom()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var p1 = Input.GlobalPoints[0];
                var p2 = Input.GlobalPoints[1];

                Segment3 newSegment = new Segment3(p1, p2);
                // Only the AxisY shift is applied, so the bottom line follows the base segment
                // from point 0 to point 1, for example (0,50,0) to (1000,50,0).
                newSegment = newSegment.Translate(Input.ViewModel.General.Frame.DefaultProfileHeight * _input.AxisY);

                var anchorLine = AnchorLine.GetDefault();
                anchorLine.AnchorPlacing = AnchorPlacing.Bottom;
                anchorLine.Name = "ANKERLIJN ONDER";
                anchorLine.PlacingDirection = PlacingDirection.NegativeZ;
                anchorLine.NegativeEnd = Input.MatrixToLocal.Transform(newSegment.NegativeEnd);
                anchorLine.PositiveEnd = Input.MatrixToLocal.Transform(newSegment.PositiveEnd);

                SessionHandler.SaveAnchorLine(Input.Session, ActiveControl.AnchorLine, anchorLine.Guid);
                Input.ViewModel.General.AnchorLines.Add(anchorLine);
                SelectedAnchorLine = Input.ViewModel.General.AnchorLines.LastOrDefault();
                Input.UpdatePlugin();
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddAnchorLineBottom in AnchorControlViewModel", ex);
            }
        }

        /// <summary>
        /// Adds a anchorline
        /// </summary>
        [CommandHandler]
        public void AddAnchorLine()
        {
            try
            {
                if (Input != null)
                {
                    // The line is created now but stored only inside the handler. The handler
                    // captures it and converts the two picked points from global to local
                    // coordinates.
                    var anchorLine = AnchorLine.GetDefault();
                    anchorLine.AnchorPlacing = AnchorPlacing.Free;

                    var twoPointPicker = new TwoPointPicker(Input.EventArgs, Input);
                    twoPointPicker.OnPickPointsCompletedEvent += (System.Collections.Generic.List<Vector3> pickedPoints) =>
                    {
                        anchorLine.NegativeEnd = _input.MatrixToLocal.Transform(pickedPoints[0]);
                        anchorLine.PositiveEnd = _input.MatrixToLocal.Transform(pickedPoints[1]);

                        SessionHandler.SaveAnchorLine(Input.Session, ActiveControl.AnchorLine, anchorLine.Guid);
                        Input.ViewModel.General.AnchorLines.Add(anchorLine);
                        SelectedAnchorLine = Input.ViewModel.General.AnchorLines.LastOrDefault();
                        Input.UpdatePlugin();
                    };

                    // The save, add, select and update steps all live in the handler above and run
                    // once the picker reports its points.
                    twoPointPicker.StartPicking("Kies punten voor een ankerlijn");
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in AddAnchorLine in AnchorControlViewModel", ex);
            }
        }

        /// <summary>
        /// Removes a anchorline
        /// </summary>
        [CommandHandler]
        public void RemoveAnchorLine()
        {
            try
            {
                if (Input != null && SelectedAnchorLine != null)
                {
                    // After removal the last remaining line becomes selected, or null when the
                    // list is empty. The session Guid is not changed here.
                    Input.ViewModel.General.AnchorLines.Remove(SelectedAnchorLine);
                    SelectedAnchorLine = Input.ViewModel.General.AnchorLines.LastOrDefault();
                    Input.UpdatePlugin();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in RemoveAnchorLine in AnchorControlViewModel", ex);
            }
        }

        #endregion Public Methods
    }
}
