/*
 * View model for the general panel of the timber frame plugin.
 * Activate_BritemexTimberFrame_GeneralControl stores the ViewModelSetup, builds the stanchion
 * profile and phase lists, attaches a FrameManipulator and fills in default Information and
 * RcValues. Every command handler returns early while Input is null, so nothing happens before a
 * non-null activation. PickPoints and ResetPolygon rebuild the input polygon and push it through
 * Input.UpdatePlugin. RcValuesSaveCommand and SourceChangedCommand move RcValues between the model
 * and an InformationSubSetting. NameChanged draws a part's faces through the shared _graphics
 * context.
 */
using Fusion;
using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.Framework.BaseBehaviors;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PanelCode.SubControls.GeneralControls.SubSettings;
using TimberFrame.PanelCode.SubWindows.UdaWindows.Models;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.DirectModification.Manipulators.FrameManipulators;
using TimberFrame.PluginCode.DirectModification.Pickers;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.InformationCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper;
using TimberFrame.PluginCode.Plugin.JsonImporters.Models;
using TimberFrame.PluginCode.Plugin.Models;
using TimberFrame.PluginCode.Plugin.Profiles;
using Tekla.BIM.DirectManipulation.Services;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Geometry3d;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode.SubControls.GeneralControls
{
    public class GeneralControlViewModel : WindowViewModel
    {
        /// <summary>
        /// Opened once on activation and reused. NameChanged replaces it when a test draw on it
        /// throws.
        /// </summary>
        private IGraphicsContext? _graphics;

        private ViewModelSetup? _input;
        public ViewModelSetup? Input
        {
            get => _input;
            set => SetValue(ref _input, value, nameof(Input));
        }

        /// <summary>
        /// Reset on every activation to three fixed heads, each 38 wide.
        /// </summary>
        private List<HeadSize>? _stanchionProfiles;
        public List<HeadSize>? StanchionProfiles
        {
            get => _stanchionProfiles;
            set => SetValue(ref _stanchionProfiles, value, nameof(StanchionProfiles));
        }

        /// <summary>
        /// Sorted by phase number, with a blank entry of number 0 built by SetPhases.
        /// </summary>
        private List<CustomPhase>? _phases;
        public List<CustomPhase>? Phases
        {
            get => _phases;
            set => SetValue(ref _phases, value, nameof(Phases));
        }

        private bool _showHeightProperty;
        public bool ShowHeightProperty
        {
            get => _showHeightProperty;
            set => SetValue(ref _showHeightProperty, value, nameof(ShowHeightProperty));
        }

        /// <summary>
        /// Replaced by RcValuesSaveCommand with a new instance that wraps the model's current
        /// RcValues.
        /// </summary>
        private InformationSubSetting? _informationSubSetting;
        public InformationSubSetting? InformationSubSetting
        {
            get => _informationSubSetting;
            set => SetValue(ref _informationSubSetting, value, nameof(InformationSubSetting));
        }

        /// <summary>
        /// A null input clears Input, which turns every command into a no-op. The order matters
        /// here. Input is set before SetPhases, which reads Input.ViewModel. The manager is cleared
        /// before the attach, so repeated activations leave only the new FrameManipulator attached.
        /// </summary>
        [PublishedMethod]
        public void Activate_BritemexTimberFrame_GeneralControl(ViewModelSetup input)
        {
            try
            {
                if (input != null)
                {
                    Input = input;
                    StanchionProfiles = new List<HeadSize>()
                {
                    new HeadSize(){Width=38, Height=140},
                    new HeadSize(){Width=38, Height=184},
                    new HeadSize(){Width=38, Height=235},
                };
                    SetPhases();
                    Input.EventArgs.Connection.ManipulatorManager.Clear();
                    Input.EventArgs.Connection.ManipulatorManager.Attach(new FrameManipulator(Input));
                    // The graphics context is opened only the first time and is kept across later
                    // activations.
                    if (_graphics == null)
                    {
                        _graphics = input.EventArgs.Connection.GraphicsDrawer.OpenContext();
                    }

                    if (Input.ViewModel.General.Information == null)
                    {
                        Input.ViewModel.General.Information = Information.GetDefault();
                    }

                    // This check relies on Information having been filled in just above.
                    if (Input.ViewModel.General.Information.RcValues == null)
                    {
                        Input.ViewModel.General.Information.RcValues = Information.GetDefaultRcValues();
                    }
                }
                else
                {
                    Input = null;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Activate_BritemexTimberFrame_GeneralControl in GeneralControlViewModel", ex);
            }
        }

        /// <summary>
        /// Reacts only to SubSaveLoadPanelControlEventArgs that carry an InformationSubSetting. It
        /// copies that setting's RcValues into the model and updates the plugin. Raising the change
        /// for Input afterwards makes bindings under Input read the new values.
        /// </summary>
        [CommandHandler]
        public void SourceChangedCommand(object? obj)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                if (obj is SubSaveLoadPanelControlEventArgs args)
                {
                    if (args.Object is InformationSubSetting setting)
                    {
                        // The setting's collection object itself is assigned, not a copy of its
                        // items, so the model and the setting share one collection.
                        Input.ViewModel.General.Information.RcValues = setting.RcValues;
                        Input?.UpdatePlugin();
                        RaisePropertyChanged("Input");
                    }
                }
            }
            catch (Exception ex)
            {
                // This handler logs through Input.Host, unlike the others, which log through
                // this.LogError.
                Input?.Host.LogError("Error in SourceChangedCommand in GeneralControlViewModel", ex);
            }
        }

        /// <summary>
        /// Wraps the model's current RcValues collection, by reference, in a new setting and
        /// exposes it through InformationSubSetting.
        /// </summary>
        [CommandHandler]
        public void RcValuesSaveCommand()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var setting = new InformationSubSetting()
                {
                    RcValues = Input.ViewModel.General.Information.RcValues,
                };
                InformationSubSetting = setting;
            }
            catch (Exception ex)
            {
                this.LogError("Error in RcValuesSaveCommand in GeneralControlViewModel", ex);
            }
        }

        /// <summary>
        /// Builds the phase list from the model's phases plus a blank placeholder of number 0. It
        /// picks a default only when none is selected yet.
        /// </summary>
        private void SetPhases()
        {
            try
            {
                var phase = new List<CustomPhase>()
                {
                    new CustomPhase(){Name = string.Empty, Phase = new Phase(0)}
                };
                var model = new Model();
                var phases = model.GetPhases();
                foreach (Phase p in phases)
                {
                    phase.Add(new CustomPhase() { Name = p.PhaseName, Phase = p });
                }

                // OrderBy is stable, so the placeholder stays ahead of any model phase that also
                // has number 0.
                Phases = phase.OrderBy(s => s.Phase.PhaseNumber).ToList();
                if (Phases.Any())
                {
                    if (Input.ViewModel.General.SelectedPhase == null)
                    {
                        // Index 1 skips the placeholder. With model phases 1 and 2, the list is
                        // [blank 0, 1, 2] and phase 1 becomes the default. With no model phases,
                        // the selection stays null.
                        if (Phases.Count > 1)
                        {
                            Input.ViewModel.General.SelectedPhase = Phases[1];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in SetPhases in GeneralControlViewModel", ex);
            }
        }

        /// <summary>
        /// When the parameter carries a FrameBeamQ whose Guid selects a Part, this clears the
        /// previous drawing and draws each face of the part's solid as a mesh.
        /// </summary>
        [CommandHandler]
        public void NameChanged(object parameter)
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                if (parameter is CommandParameters commandObject)
                {
                    var model = new Model();
                    if (commandObject.Parameter is FrameBeamQ beamQ)
                    {
                        if (model.SelectModelObject(new Identifier(beamQ.Guid)) is Part part)
                        {
                            var faces = part.GetObjectSolid().GetSolidFaces();
                            // An empty text draw tests whether the held context still works. Any
                            // exception, including a null _graphics, makes it open a fresh context
                            // before drawing.
                            try
                            {
                                _graphics.DrawText("", new Vector3(), null);
                            }
                            catch (Exception)
                            {
                                _graphics = Input.EventArgs.Connection.GraphicsDrawer.OpenContext();
                            }

                            _graphics.Clear();
                            foreach (Face3 face in faces)
                            {
                                _graphics.DrawMesh(face, Tekla.BIM.DirectManipulation.Services.Graphics.FaceType.NonPlanarSolid, true, null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in NameChanged in GeneralControlViewModel", ex);
            }
        }

        /// <summary>
        /// Opens the UDA window by name with the current attributes. Only a UdaWindowOutput
        /// response writes back both the kept and the removed attributes. Any other response leaves
        /// them unchanged.
        /// </summary>
        [CommandHandler]
        public void OpenUdaProperties()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var response = Host.UI.ShowDialog("Britemex.Timber.Frame.Windows.UdaWindow",
                    new UdaWindowInput()
                    {
                        Input = Input,
                        UserDefinedAttributes = Input.ViewModel.General.AssemblyProperty.UserDefinedAttributes,
                    });
                if (response is UdaWindowOutput output)
                {
                    Input.ViewModel.General.AssemblyProperty.UserDefinedAttributes = output.Attributes;
                    Input.ViewModel.General.AssemblyProperty.RemovedUserDefinedAttributes = output.RemovedAttributes;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OpenUdaProperties in RandomControlViewModel", ex);
            }
        }

        [CommandHandler]
        public void PickPoints()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var picker = new TwoPointPicker(Input.EventArgs, Input);
                // This runs after both points are picked and reads _input at that moment. The
                // picks are projected onto the polygon's plane, and the line through them is cut
                // against the polygon edges. The polygon is then split along that cut, and the
                // largest piece becomes the new input polygon.
                picker.OnPickPointsCompletedEvent += pickedPoints =>
                {
                    var globalPoints = _input.GlobalPoints;
                    // The current polygon is preferred over the two base points whenever it has
                    // points.
                    if (_input.GlobalPolygonPoints != null && _input.GlobalPolygonPoints.Any())
                    {
                        globalPoints = _input.GlobalPolygonPoints;
                    }

                    var poly = new Face3(globalPoints);
                    var pickedOnPoly = pickedPoints.Select(s => poly.Plane.ClosestPointTo(s)).ToList();
                    // The line through the two picks is stretched so that it can reach the polygon
                    // edges even when both picks fall inside.
                    var seg = new Segment3(pickedOnPoly[0], pickedOnPoly[1]).ResizeFromOrigin(10000);
                    var points = seg.IntersectionPointsWith(poly.GetEdgeSegments()).ToList();
                    // A single cut needs exactly two edge crossings. Any other count only logs a
                    // warning and keeps the old polygon.
                    if (points.Count == 2)
                    {
                        try
                        {
                            var insideCut = new List<Segment3>() { new Segment3(points[0], points[1]) };
                            var splitContour = new SplitContourCreator(globalPoints, new List<List<Vector3>>(), insideCut, 0, true, 0);
                            var y = splitContour.GetContours();

                            // The piece kept is the first one whose area is within 5 of the
                            // largest. With areas 12000 and 3000, the threshold is 11995, so the
                            // 12000 piece is kept.
                            var maxArea = y.Max(s => s.Area()) - 5;
                            var chosenPoly = y.FirstOrDefault(s => s.Area() > maxArea);
                            chosenPoly.RemoveDuplicates(GeometryTolerance.Graphics);
                            var inputSetup = new ComponentInput();
                            // The input positions stay at the two base GlobalPoints. Only the
                            // polygon changes.
                            inputSetup.AddTwoInputPositions(Input.GlobalPoints[0].ToPoint(), Input.GlobalPoints[1].ToPoint());
                            inputSetup.AddInputPolygon(new Polygon() { Points = chosenPoly.ToPointArrayList() });
                            Input.UpdatePlugin(inputSetup);
                        }
                        catch (Exception ex)
                        {
                            this.LogError("Error in defining a new polygon in PickPoints in GeneralControlViewModel. Old points are used.", ex);
                        }
                    }
                    else
                    {
                        this.LogWarning("Not enough points to recalculate the polygon shape in PickPoints in GeneralControlViewModel.");
                    }
                };
                picker.StartPicking("Start picking");
            }
            catch (Exception ex)
            {
                Input?.Host.LogError("PickPoints in GeneralControlViewModel", ex);
            }
        }

        /// <summary>
        /// Restores the rectangle standing on the base line, raised by the frame height along Z.
        /// With base points (0,0,0) and (4000,0,0) and a height of 2400, the polygon is (0,0,0),
        /// (4000,0,0), (4000,0,2400), (0,0,2400).
        /// </summary>
        [CommandHandler]
        public void ResetPolygon()
        {
            try
            {
                if (Input == null)
                {
                    return;
                }

                var inputSetup = new ComponentInput();
                // The GlobalPoints are used here, and any stored polygon points are ignored, so
                // earlier cuts from PickPoints are dropped.
                var points = Input.GlobalPoints;
                var seg = new Segment3(points[0], points[1]);
                var otherSeg = seg.Translate(Input.ViewModel.General.Frame.Height * UnitVector3.UnitZ);
                var poly = new List<Vector3>() { seg.NegativeEnd, seg.PositiveEnd, otherSeg.PositiveEnd, otherSeg.NegativeEnd };
                inputSetup.AddTwoInputPositions(points[0].ToPoint(), points[1].ToPoint());
                inputSetup.AddInputPolygon(new Polygon() { Points = poly.ToPointArrayList() });
                Input.UpdatePlugin(inputSetup);
            }
            catch (Exception ex)
            {
                this.LogError("Error in ResetPolygon in GeneralControlViewModel", ex);
            }
        }
    }
}
