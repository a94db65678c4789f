/*
 * Code-behind and view model for a WPF control that links nail line settings to the model view's
 * direct manipulation services. Activation stores the ViewModelSetup, opens a graphics context and
 * attaches a NailLineManipulator for each side, outside and inside, whose OverwriteLogic flag is
 * set. The other handlers depend on that stored Input and return early or fail into the log until
 * activation has run. Selecting a nail line row in a grid draws its position in the model as
 * dashed preview lines through the shared graphics context.
 */
using Fusion;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Tekla.Common.Geometry;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using TimberFrame.PanelCode.SubControls.NailLineControls.SubSetting;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.DirectModification.Manipulators.NailLineManipulators;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Models;
using Tekla.BIM.DirectManipulation.Services;

namespace TimberFrame.PanelCode.SubControls.NailLineControls
{
    /// <summary>
    /// Interaction logic for NailLineControl.xaml
    /// </summary>
    public partial class NailLineControl : UserControl
    {
        public NailLineControl()
        {
            InitializeComponent();
        }
    }

    public class NailLineControlViewModel : WindowViewModel
    {
        /// <summary>
        /// Drawing context opened at activation and shared with SelectionChanged, which reopens it
        /// if it has stopped working.
        /// </summary>
        private IGraphicsContext _graphics;
        private ViewModelSetup _input;
        private NailLineSubSetting _subSetting;
        private SingleNailLine _selectedSingleNailLine;
        private SingleNailLine _selectedSingleNailLineInside;


        /// <summary>
        /// Null until activation supplies a setup. While it is null, the sender and selection
        /// handlers do nothing and direct modification attaches nothing.
        /// </summary>
        public ViewModelSetup Input
        {
            get => _input;
            set => SetValue(ref _input, value);
        }

        public NailLineSubSetting SubSetting
        {
            get => _subSetting;
            set => SetValue(ref _subSetting, value);
        }

        public SingleNailLine SelectedSingleNailLine
        {
            get => _selectedSingleNailLine;
            set => SetValue(ref _selectedSingleNailLine, value);
        }

        public SingleNailLine SelectedSingleNailLineInside
        {
            get => _selectedSingleNailLineInside;
            set => SetValue(ref _selectedSingleNailLineInside, value);
        }

        [PublishedMethod]
        public void Activate_BritemexTimberFrame_NailLineControl(ViewModelSetup input)
        {
            try
            {
                // Cleared first so that a null argument leaves the view model inactive instead of
                // keeping an earlier setup.
                Input = null;
                if (input != null)
                {
                    Input = input;
                    _graphics = input.EventArgs.Connection.GraphicsDrawer.OpenContext();

                    // ActivateDirectModification checks both flags itself. When both are set it
                    // runs twice and ends with the same two manipulators as after a single run.
                    if (Input.ViewModel.General.NailLineOutside.OverwriteLogic)
                    {
                        ActivateDirectModification();
                    }

                    if (Input.ViewModel.General.NailLineInside.OverwriteLogic)
                    {
                        ActivateDirectModification();
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in " + nameof(Activate_BritemexTimberFrame_NailLineControl) + " in NailLineControlViewModel", ex);
            }
        }

        /// <summary>
        /// Rebuilds the manipulator set. Clearing first keeps repeated calls from stacking
        /// duplicates, then one manipulator is attached per side with OverwriteLogic set, giving
        /// zero, one or two in total.
        /// </summary>
        private void ActivateDirectModification()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                Input.EventArgs.Connection.ManipulatorManager.Clear();

                if (Input.ViewModel.General.NailLineOutside.OverwriteLogic)
                {
                    Input.EventArgs.Connection.ManipulatorManager.Attach(new NailLineManipulator(_input, Input.ViewModel.General.NailLineOutside));
                }

                if (Input.ViewModel.General.NailLineInside.OverwriteLogic)
                {
                    Input.EventArgs.Connection.ManipulatorManager.Attach(new NailLineManipulator(_input, Input.ViewModel.General.NailLineInside));
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in " + nameof(ActivateDirectModification) + " in NailLineControlViewModel", ex);
            }
        }

        /// <summary>
        /// Published entry point that makes the given nail line the selected one; it is ignored
        /// before activation.
        /// </summary>
        [PublishedMethod]
        public void BritemexTimberFrame_NailLineSender(SingleNailLine singleNailLine)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                // Setting null first gives the property a real change even when the same instance
                // is sent twice in a row.
                SelectedSingleNailLine = null;
                SelectedSingleNailLine = singleNailLine;
            }
            catch (Exception ex)
            {
                this.LogError("Error in " + nameof(Activate_BritemexTimberFrame_NailLineControl) + " in NailLineControlViewModel", ex);
            }
        }

        /// <summary>
        /// Rebuilds the manipulators from the current OverwriteLogic flags, so turning a side's
        /// flag on or off adds or removes its manipulator.
        /// </summary>
        [CommandHandler]
        public void CheckChanged()
        {
            try
            {
                ActivateDirectModification();
            }
            catch (Exception ex)
            {
                this.LogError("Error in CheckChanged in NailLineControlViewModel", ex);
            }
        }

        [CommandHandler]
        public void PreviewSaveCommand()
        {
            try
            {
            }
            catch (Exception ex)
            {
                this.LogError("Error in PreviewSaveCommand in NailLineControlViewModel", ex);
            }
        }

        /// <summary>
        /// Only a SubSaveLoadPanelControlEventArgs whose Object is a NailLineSubSetting is taken,
        /// and any other argument is ignored. The new setting is stored before the plugin is
        /// updated.
        /// </summary>
        [CommandHandler]
        public void SourceChangedCommand(Object obj)
        {
            try
            {
                SubSaveLoadPanelControlEventArgs subSaveLoadPanelControlEventArgs = obj as SubSaveLoadPanelControlEventArgs;
                if (subSaveLoadPanelControlEventArgs != null)
                {
                    NailLineSubSetting nailLineSubSetting = subSaveLoadPanelControlEventArgs.Object as NailLineSubSetting;
                    if (nailLineSubSetting != null)
                    {
                        SubSetting = nailLineSubSetting;

                        Input.UpdatePlugin();
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SourceChangedCommand in NailLineControlViewModel", ex);
            }
        }

        /// <summary>
        /// Previews a nail line picked in a DataGrid. Selections from other sources or of other
        /// item types are ignored.
        /// </summary>
        [CommandHandler]
        public void SelectionChanged(Object args)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var selectionChangedEventArgs = args as System.Windows.Controls.SelectionChangedEventArgs;

                if (selectionChangedEventArgs != null && selectionChangedEventArgs.OriginalSource is DataGrid dataGrid)
                {
                    if (dataGrid.SelectedItem is SingleNailLine singleNailLine)
                    {
                        // The nail line ends are mapped into global coordinates with
                        // MatrixToGlobal before drawing.
                        Vector3 start = Input.MatrixToGlobal.Transform(singleNailLine.NegativeEnd);
                        Vector3 end = Input.MatrixToGlobal.Transform(singleNailLine.PositiveEnd);

                        Segment3 segment3 = new Segment3(start, end);

                        // Marker line from the segment's origin, .25 * 1000 = 250 times AxisY in
                        // the negative direction, so it is 250 units long when AxisY has unit
                        // length.
                        Segment3 segment3Top = new Segment3(segment3.Origin, segment3.Origin - .25 * 1000 * _input.AxisY);

                        // A throwaway DrawText call tests whether the context still works. If it
                        // throws, a new context is opened in its place.
                        try
                        {
                            _graphics.DrawText(String.Empty, new Vector3(), null);
                        }
                        catch (Exception)
                        {
                            _graphics = Input.EventArgs.Connection.GraphicsDrawer.OpenContext();
                        }

                        // Clearing first leaves only the lines for the current selection visible.
                        _graphics.Clear();
                        _graphics.DrawLine(segment3Top, Tekla.BIM.DirectManipulation.Services.Graphics.CurveType.GrayDash);

                        _graphics.DrawLine(segment3, Tekla.BIM.DirectManipulation.Services.Graphics.CurveType.GrayDash);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged through the host of Input, so nothing is logged when Input is null.
                Input?.Host.LogError("Error in SelectionChanged in NailLineControlViewModel", ex);
            }
        }
    }
}
