/*
 * Drives the profile panel. It keeps the selected frame beam, lists the beams that are not
 * generated or were changed by hand, and highlights a beam in the model view. Activation stores
 * the setup data, rebuilds that list, opens one graphics context and restores the beam recorded in
 * the session. Picking a part or selecting a grid row clears the manipulators and redraws into the
 * shared graphics context. Picking also saves the beam to the session and attaches a profile
 * manipulator. The cut commands add or remove cut operations on the selected beam and then call
 * UpdatePlugin, and each command logs its exceptions instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Fusion;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.DirectModification.Manipulators.ProfileManipulators;
using TimberFrame.PluginCode.DirectModification.Pickers;
using TimberFrame.PluginCode.DirectModification.Pickers.CutOperationPickers;
using TimberFrame.PluginCode.DirectModification.Session;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using TimberFrame.PluginCode.Plugin.Profiles;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode.SubControls.ProfilesControls;

public class ProfileControlViewModel : WindowViewModel
{
    /// <summary>
    /// One drawing context is shared by picking and row selection. It is opened on first activation
    /// and reopened whenever a probe draw on it throws.
    /// </summary>
    private Tekla.BIM.DirectManipulation.Services.Graphics.IGraphicsContext _graphics;
    
    /// <summary>
    /// Holds the setup data from the last activation. Every command reads the connection, the
    /// matrices and the axes from it, and most commands return early while it is null.
    /// </summary>
    private ViewModelSetup _input;

    public ViewModelSetup Input
    {
        get => _input;
        set => SetValue(ref _input, value);
    }
    
    private FrameBeamQ _beamQ;

    public FrameBeamQ BeamQ
    {
        get => _beamQ;
        set => SetValue(ref _beamQ, value);
    }
    
    /// <summary>
    /// Beams with Create false, followed by beams with IsManuallyChanged set. A beam that matches
    /// both filters appears twice.
    /// </summary>
    private ObservableCollection<FrameBeamQ> _beamsThatAreNotGenerated;

    public ObservableCollection<FrameBeamQ> BeamsThatAreNotGenerated
    {
        get => _beamsThatAreNotGenerated;
        set => SetValue(ref _beamsThatAreNotGenerated, value);
    }
    
    /// <summary>
    /// Holds the cut that RemoveCut deletes from the selected beam's cut list.
    /// </summary>
    private CutOperation _selectedCutOperation;

    public CutOperation SelectedCutOperation
    {
        get => _selectedCutOperation;
        set => SetValue(ref _selectedCutOperation, value);
    }

    /// <summary>
    ///  Initialize the control with Data.
    /// </summary>
    [PublishedMethod]
    public void Activate_BritemexTimberFrame_ProfileControl(ViewModelSetup input)
    {
        try
        {
            // Both properties are cleared first, so a null input leaves no stale beam or setup
            // from an earlier activation.
            Input = null;
            BeamQ = null;
            // Do here all the actions that are necessary for start up.
            if (input != null)
            {
                Input = input;
                
                List<FrameBeamQ> beams = input.ViewModel.General.GetGeneratedFrameBeams();
                
                BeamsThatAreNotGenerated = new ObservableCollection<FrameBeamQ>();
            
                // The ObservableCollection wrapper is converted straight back to a List; only the
                // filter on Create matters here.
                List<FrameBeamQ> beamThatAreNotGenerated =
                    new ObservableCollection<FrameBeamQ>(
                        beams.Where(s => !s.Create)).ToList();
                
                List<FrameBeamQ> beamThatNotStandard =
                               beams.Where(s => s.IsManuallyChanged).ToList();
                
                BeamsThatAreNotGenerated.AddRange(beamThatAreNotGenerated);
                BeamsThatAreNotGenerated.AddRange(beamThatNotStandard);
                
                // The context is opened only on the first activation. Later activations reuse it.
                if (_graphics == null)
                {
                    _graphics = input.EventArgs.Connection.GraphicsDrawer.OpenContext();
                }

                // Restores the beam saved in the session by a previous pick, matched by GUID
                // string. If no generated beam has that GUID, BeamQ stays null and no manipulator
                // is attached.
                if (input.SessionData != null)
                {
                    if (!string.IsNullOrEmpty(input.SessionData.GeneratedPartGuid))
                    {
                        if (BeamQ == null)
                        {
                            var selectedBeam = beams.FirstOrDefault(s
                                => s.Guid.Equals(input.SessionData.GeneratedPartGuid));

                            if (selectedBeam != null)
                            {
                                BeamQ = selectedBeam;
                                // Its handles again, as the pick attaches them.
                                input.EventArgs.Connection.ManipulatorManager.Attach(new ProfilePartManipulator(input, selectedBeam));
                            }
                        }
                    }
                }
            }
            else
            {
                BeamQ = null;
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in Activate_BritemexTimberFrame_ProfileControl in ProfileControlViewModel", e);
        }
    }

    /// <summary>
    /// Picker to select a beam in TD/TF
    /// </summary>
    [CommandHandler] 
    public void PickObject()
    {
        try
        {
            if (Input == null)
            {
                return;
            } 
            
            // The picker reports asynchronously. The handler below runs when a point is picked,
            // not during this method.
            PartPicker picker = new PartPicker(_input.EventArgs,_input);
            picker.OnPickPointCompletedEvent += (args =>
            {
                // Picks that do not hit a Part give null and are ignored, as are parts with no
                // matching frame beam.
                var beam = (((PickEventArgs)args).Object.Object as Part);
                
                if (beam != null)
                {
                    // Existing manipulators are removed before the new beam's manipulator is
                    // attached, so only one beam carries handles.
                    Input.EventArgs.Connection.ManipulatorManager.Clear();
                    Guid guid =  beam.Identifier.GUID;
                    FrameBeamQ frameBeamQ = Input.ViewModel.General.GetBeam(guid.ToString());
                    
                    if (frameBeamQ != null)
                    {
                        // Setting null and then the beam gives two property changes, so listeners
                        // react even when the same beam is picked again.
                        BeamQ = null;
                        BeamQ = frameBeamQ;
                        // Stores the beam GUID in the session, which is what activation reads back
                        // to restore the selection.
                        SessionHandler.SaveGeneratedPart(Input.Session, BeamQ.Guid);

                        try
                        {
                            // The empty-text draw acts as a probe. If it throws, the context is
                            // replaced by a freshly opened one before clearing and drawing.
                            _graphics.DrawText("", frameBeamQ.DummyNegativeEnd, null);
                        }
                        catch (Exception e)
                        {
                            _graphics = Input.EventArgs.Connection.GraphicsDrawer.OpenContext();
                        }

                        _graphics.Clear();
                        // The dummy end points are in local coordinates and are moved to global
                        // coordinates, so the "Start" and "Eind" labels sit at the beam's negative
                        // and positive ends in the model.
                        _graphics.DrawText("Start", Input.MatrixToGlobal.Transform(frameBeamQ.DummyNegativeEnd), null);
                        _graphics.DrawText("Eind", Input.MatrixToGlobal.Transform(frameBeamQ.DummyPositiveEnd), null);

                        Input.EventArgs.Connection.ManipulatorManager.Attach(
                            new ProfilePartManipulator(Input, frameBeamQ));
                    }
                }
            });
            picker.StartPicking();
        }
        catch (Exception e)
        {
            this.LogError("Error in PickObject in ProfileControlViewModel", e);
        }
    }

    /// <summary>
    /// Selectionchanged command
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
            
            // The row change arrives as a raw event argument. Anything that is not a DataGrid
            // selection holding a FrameBeamQ does nothing.
            SelectionChangedEventArgs y = args as SelectionChangedEventArgs;

            if (y != null)
            {
                DataGrid dataGrid = y.OriginalSource as DataGrid;

                if (dataGrid != null)
                {
                    FrameBeamQ openingQ = dataGrid.SelectedItem as FrameBeamQ;
                    
                    if (openingQ != null)
                    {
                        Input.EventArgs.Connection.ManipulatorManager.Clear();
                        
                        try
                        {
                            _graphics.DrawText("", new Vector3(),null);
                        }
                        catch (Exception e)
                        {
                            _graphics = Input.EventArgs.Connection.GraphicsDrawer.OpenContext();
                        }

                        _graphics.Clear();

                        // Beams that do not exist in the model yet are outlined from their dummy
                        // axis and their Width and Height. Existing beams are drawn from their
                        // real solid below.
                        if (!openingQ.Create)
                        {
                            Vector3 start = Input.MatrixToGlobal.Transform(openingQ.DummyNegativeEnd);
                            
                            Vector3 end = Input.MatrixToGlobal.Transform(openingQ.DummyPositiveEnd);

                            Segment3 seg = new Segment3(start, end);
                                
                            UnitVector3 unitcrossX;
                                
                            // A perpendicular to the beam axis is taken from AxisY, falling back
                            // to AxisX and then to AxisZ. For example, a beam running along AxisY
                            // gives no cross product with AxisY, so AxisX supplies the
                            // perpendicular.
                            if (!Input.AxisY.TryGetUnitCross(seg.Direction, out unitcrossX))
                            {
                                if (!Input.AxisX.TryGetUnitCross(seg.Direction, out unitcrossX))
                                {
                                    if (Input.AxisZ.TryGetUnitCross(seg.Direction, out unitcrossX))
                        
                                    { }
                                }
                            }

                            // The axis segment is shifted by Width across the beam. The original
                            // and shifted ends make the first side face.
                            Segment3 seg1 = seg.Translate(unitcrossX * openingQ.Width);
                                
                            List<Vector3> corners1 = new List<Vector3>()
                            {
                                seg.NegativeEnd,
                                seg.PositiveEnd,
                                seg1.PositiveEnd,
                                seg1.NegativeEnd
                            };
                                
                            _graphics.DrawMesh(corners1, FaceType.BackAndForward, true);

                            // The second side direction is perpendicular to both the beam axis and
                            // the first offset, so the two faces meet at a right angle along the
                            // axis.
                            UnitVector3 unitcross2 = seg.Direction.UnitCross(unitcrossX);
                                  
                            Segment3 seg2 = seg.Translate(unitcross2 * openingQ.Height);
                            
                            List<Vector3> corners2 = new List<Vector3>()
                            {
                                seg.NegativeEnd,
                                seg.PositiveEnd,
                                seg2.PositiveEnd,
                                seg2.NegativeEnd
                            };
                            
                            _graphics.DrawMesh(corners2, FaceType.BackAndForward, true);
                            
                            // The two remaining sides are copies of the first two faces, moved by
                            // Height and by Width. Together the four faces form the long sides of
                            // a Width-by-Height box, with no end caps.
                            List<Vector3> corners3 = corners1.Translate(openingQ.Height *unitcross2);
                            _graphics.DrawMesh(corners3, FaceType.BackAndForward, true);
                            
                            List<Vector3> corners4 = corners2.Translate(openingQ.Width * unitcrossX);
                            _graphics.DrawMesh(corners4, FaceType.BackAndForward, true);
                        }

                        if (openingQ.Create)
                        {
                            // Generated beams are looked up in the model by GUID. Each face of
                            // their actual solid is drawn, and nothing is drawn if the object is
                            // not a Beam.
                            Model model = new Model();
                            Beam beam = model.SelectModelObject(new Identifier(openingQ.Guid)) as Beam;

                            if (beam != null)
                            {
                                var faces = beam.GetObjectSolid().GetFaces();

                                foreach (Face3 item in faces)
                                {
                                    _graphics.DrawMesh(item, FaceType.BackAndForward, true);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in SelectionChanged in ProfileControlViewModel", e);
        }
    }

    /// <summary>
    /// Pick points to cut a Beam
    /// </summary>
    [CommandHandler] 
    public void PickPointsForCut()
    {
        try
        {
            if (BeamQ == null)
            {
                return;
            } 
            
            if (Input == null)
            {
                return;
            } 
            
            // The picker collects points in the model. The handler reads the first three as start,
            // end and third point, so it needs at least three.
            CutOperationPicker picker = new CutOperationPicker(_input);
            picker.OnPickPointsCompletedEvent += (pickedPoints =>
            {
                // Picked points are global and are converted into the local frame that the beam's
                // cut data uses.
                List<Vector3> points =
                    pickedPoints.Select(s => _input.MatrixToLocal.Transform(s)).ToList();

                // The cut list is created lazily, so the first cut on a beam also creates its
                // list.
                if (BeamQ.CutOperations == null)
                {
                    BeamQ.CutOperations = new List<CutOperation>();
                }

                CutOperation op = new CutOperation()
                {
                    StartPoint = points[0],
                    EndPoint = points[1],
                    ThirdPoint = points[2],

                    CutType = TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums.CutType.Fitting
                };
                // The new cut is stored on the selected beam itself, then UpdatePlugin is called
                // with that changed beam data in place.
                BeamQ.CutOperations.Add(op);

                Input.UpdatePlugin();
            });
            picker.Create();
            
        }
        catch (Exception e)
        {
            this.LogError("Error in PickPointsForCut in ProfileControlViewModel", e);
        }
    }

    /// <summary>
    /// Remove a Cut from a beam
    /// </summary>
    [CommandHandler] 
    public void RemoveCut()
    {
        try
        {
            if (SelectedCutOperation == null)
            {
                return;
            } 
            
            if (BeamQ == null)
            {
                return;
            } 
            
            // If the beam has never had a cut list, Remove throws on null and the error is only
            // logged.
            BeamQ.CutOperations.Remove(SelectedCutOperation);
            
            // Input is not checked here. A null Input throws after the removal and is logged.
            Input.UpdatePlugin();
        }
        catch (Exception e)
        {
            this.LogError("Error in RemoveCut in ProfileControlViewModel", e);
        }
    }
}
