/*
 * Turns picked points and saved settings into a timber frame model. MainWindowViewModel holds the
 * settings under "General" and copies itself through a JSON round trip. PickerInput converts the
 * picks into local frame geometry: it inserts temporary helper parts, switches the model work
 * plane to one part's coordinate system, reads the points back in that system, applies outside
 * offsets and the plane offset, then deletes the helpers. PluginCreator fills missing frame part
 * settings, resets shared static state, and runs the creators in a fixed order, building
 * assemblies and phases before the nail lines. The two WPF controls load stored attributes and
 * apply them on Enter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Newtonsoft.Json;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Dialog;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.Operations;
using Tekla.Structures.Plugins;
using Point = Tekla.Structures.Geometry3d.Point;
using Frame = TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models.Frame;
using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberFrame.Framework.BaseFramework.ViewModels;
using TimberFrame.PluginCode.Plugin.Creators.ConnectionCreators;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.Plugin.ViewModels;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.Interfaces;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.FrameEdgeCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.InformationCreators;
using TimberFrame.PluginCode.Plugin.Creators.InsulationCreators;
using TimberFrame.PluginCode.Plugin.Creators.PolygonGeometyCreators;
using TimberFrame.PluginCode.Plugin.Creators.RandomCutCreators;
using TimberFrame.PluginCode.Plugin.JsonImporters.Models;
using TimberFrame.PluginCode.Plugin.Profiles.Enums;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.PluginCode.PluginUI;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.ViewModels
{
    /// <summary>
    /// Settings holder for the plugin window; all frame options live in General, and Clone relies
    /// on these members being JSON-serializable.
    /// </summary>
    public class MainWindowViewModel: BaseBritemexViewModel
    {
        /// <summary>
        /// Backing field for General, written only through the setter's SetValue call, which is
        /// also given the property name.
        /// </summary>
        private Models.General _general;
        public override sealed List<TimberFrame.Framework.BaseMappers.ObjectMapperQ> Mappers
        {
            get;
            set;
        }

        /// <summary>
        /// Pins the JSON key to "General", so saved attributes and Clone keep working even if the
        /// C# property is renamed.
        /// </summary>
        [JsonProperty("General")]
        public TimberFrame.PluginCode.Plugin.Models.General General
        {
            get => this._general;
            set => this.SetValue<Models.General>(ref this._general, value, nameof (General));
        }

        public BaseModel BaseModel { get; set; } = new BaseModel();

        /// <summary>
        /// Only General is checked: when IsDefaultValue reports it as default, it is replaced by
        /// Models.General.GetDefault(); all other members are left as they are.
        /// </summary>
        public override void Validate()
        {
            if (IsDefaultValue(General)) General = Models.General.GetDefault();
        }

        /// <summary>
        /// Makes a deep copy by serializing to JSON and reading it back, so the copy shares no
        /// object references with this instance. Members the serializer skips come back with the
        /// values the constructor and initializers give.
        /// </summary>
        public MainWindowViewModel Clone()
        {
            var       json  = JsonConvert.SerializeObject(this);
            var viewModel   = JsonConvert.DeserializeObject<MainWindowViewModel>(json);

            return viewModel;
        }
    }
}

namespace TimberFrame.PluginCode.PluginSetup
{
    /// <summary>
    /// Builds local frame geometry from the picked input; after construction its properties hold
    /// points and axes in the helper beam's coordinate system, shifted by PlaneOffset along local
    /// Y.
    /// </summary>
    public class PickerInput : IPluginInput
    {
        /// <summary>
        /// Model handle, used only to change the work plane in SetMultipleInput.
        /// </summary>
        private readonly Tekla.Structures.Model.Model _model;
        public  Matrix                                MatrixTo { get; set; }
        public  UnitVector3                           AxisX  { get; set; }


        public  UnitVector3                           AxisY           { get; set; }
        public  UnitVector3                           AxisZ           { get; set; }
        public  Vector3                               StartPoint      { get; set; }
        public  Vector3                               EndPoint        { get; set; }
        /// <summary>
        /// Start and end points moved by PlaneOffset along local Y, the same shift that
        /// PolygonPoints and BoundaryPoints receive.
        /// </summary>
        public  Vector3                               StartPointForReordering { get; set; }
        public  Vector3                               EndPointForReordering   { get; set; }
        /// <summary>
        /// Bounding points of the offset polygon, translated by the same plane offset as
        /// PolygonPoints so the two lists stay aligned.
        /// </summary>
        public  List<Vector3>                         BoundaryPoints  { get; set; }
        public  List<Vector3>                         PolygonPoints   { get; set; }

        /// <summary>
        /// Geometry is filled only when exactly two input definitions are given: the first holds
        /// the start and end picks, the second the polygon. With any other count, just the model
        /// handle is set and every geometry property stays null. Any exception is logged and
        /// swallowed, which can leave properties partly set.
        /// </summary>
        public PickerInput(List<PluginBase.InputDefinition> inputDefinitions, Tekla.Structures.Model.Component component, IBritemexViewModel inputViewModel)
        {
            try
            {
                      _model              = new Tekla.Structures.Model.Model();
                var   viewModel          = (MainWindowViewModel) inputViewModel;
                // GetInput returns an ArrayList; each item is cast to Point, and an item of
                // another type throws InvalidCastException, which the catch below logs.
                var   globalPoints       = ((ArrayList) inputDefinitions [0].GetInput()).Cast<Point>().ToList();
                if (inputDefinitions.Count == 2)
                {
                    var globalPoints1 = ((ArrayList) inputDefinitions [1].GetInput()).Cast<Point>().ToList();
                    SetMultipleInput (globalPoints, globalPoints1, viewModel);
                    // The frame height is overwritten with the distance between boundary points 1
                    // and 2, passed through Round(0); for example, a distance of 2400.4 gives
                    // 2400. Fewer than three boundary points throws here and is logged.
                    viewModel.General.Frame.Height = BoundaryPoints[1].DistanceTo(BoundaryPoints[2]).Round(0);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in PickerInput in PickerInput", e);
            }
        }

        /// <summary>
        /// Converts global picks into local coordinates using Tekla's work-plane pattern. Helper
        /// parts are inserted, the work plane is set to the beam's system, and Select then rereads
        /// the parts so their points come back in that plane. Select must come after SetWorkPlane;
        /// otherwise the points would still be global. Requires at least two start/end picks.
        /// </summary>
        private void SetMultipleInput(List<Point> globalPoints, List<Point> polygonPoints, MainWindowViewModel viewModel)
        {
            try
            {
                // The "0*0" profile gives a helper beam with no cross-section; its only job is to
                // supply a coordinate system running from the first pick to the second.
                var startEndPoints = new Beam(globalPoints[0], globalPoints [1]) { Profile = new Profile {ProfileString = "0*0"}, Position = new Position {Rotation = Position.RotationEnum.FRONT}}; 
                startEndPoints.Insert();
                var polyBeam = new PolyBeam
                {
                    Profile = new Profile          { ProfileString = "0*0"                     },
                    Position = new Position { Rotation       = Position.RotationEnum.FRONT }
                };
                
                foreach (Point point in polygonPoints)
                {
                    // Each polygon pick becomes a contour point with no chamfer, kept in pick
                    // order.
                    polyBeam.AddContourPoint(new ContourPoint(point, null));
                }
                
                polyBeam.Insert();

                // The beam's coordinate system starts at its start point with X along the beam; it
                // becomes the frame's local system.
                var coordinateSystem = startEndPoints.GetCoordinateSystem();

                _model.SetWorkPlane(coordinateSystem);

                startEndPoints.Select();
                polyBeam.Select();

                StartPoint = startEndPoints.StartPoint.ToVector3();
                EndPoint   = startEndPoints.EndPoint.ToVector3();
                // Shift given as (0, PlaneOffset, 0), which is local Y because these points are
                // already in work-plane coordinates.
                StartPointForReordering = startEndPoints.StartPoint.ToVector3() + new Vector3(0, viewModel.General.PlaneOffset, 0);
                EndPointForReordering   = startEndPoints.EndPoint.ToVector3()   + new Vector3(0, viewModel.General.PlaneOffset, 0);
                // Read again after the work-plane change, so the axes are expressed relative to
                // the current work plane.
                var cS = startEndPoints.GetCoordinateSystem().ToCoordinateSystem3();
                
                AxisX = cS.UnitX;
                AxisY = cS.UnitY;
                AxisZ = cS.UnitZ;
                var vector3List = polyBeam.Contour.ContourPoints.Cast<Point>().ToVector3List();
                PolygonPoints = vector3List;
                // A null offset list is replaced with an empty one and stored back in the view
                // model, so OffsetCreator always gets a list.
                if (viewModel.General.Frame.OutsideOffsets == null)
                {
                    viewModel.General.Frame.OutsideOffsets = new List<double>();
                }
                // The polygon is replaced by OffsetCreator's result for the frame's OutsideOffsets
                // before the boundary is taken, so the boundary reflects the offsets.
                PolygonPoints = new OffsetCreator(PolygonPoints, viewModel.General.Frame.OutsideOffsets, 0.0).GetPoints();
                BoundaryPoints= PolygonPoints.GetBoundaryPoints();
                PolygonPoints = PolygonPoints.Translate(viewModel.General.PlaneOffset * AxisY);
                BoundaryPoints = BoundaryPoints.Translate(viewModel.General.PlaneOffset * AxisY);
                // Both helpers are removed so they don't remain in the model; the values read from
                // them are already copied into this object.
                startEndPoints.Delete();
                polyBeam.Delete();
            }
            catch (Exception e)
            {
                this.LogError("Error in SetMultipleInput in PickerInput", e);
            }
        }
    }
}

namespace TimberFrame.PluginCode.PluginSetup
{
    /// <summary>
    /// Runs the whole frame build for one PluginInput; all creators receive the same input and the
    /// view model's Frame settings.
    /// </summary>
    public class PluginCreator
    {
        private readonly PluginInput        _input;
        public PluginCreator(PluginInput input)
        {
            _input              = input;
        }

        /// <summary>
        /// Order matters: shared state is reset first, then frame settings are completed, then
        /// parts are created, then assembly and phase are set, then nail lines are added, and
        /// finally the assembly is updated. Any exception stops the remaining steps and is only
        /// logged.
        /// </summary>
        public void Create()
        {
            try
            {
                // PartTracker is static, so it is cleared at the start of each run to avoid
                // carrying parts over from an earlier run.
                PartTracker       .Clear();

                ConnectionCreator .SetDefault(_input);

                // These static segment lists are replaced with empty ones on every run, so
                // segments from an earlier run are not seen by the creators below.
                OutsideProfileCreator.StanchionSegments           = new List<Tekla.Common.Geometry.Segment3>();
                OutsideProfileCreator.VerticalOpeningSegments     = new List<Tekla.Common.Geometry.Segment3>();
                OutsideProfileCreator.HorizontalOpeningSegments   = new List<Tekla.Common.Geometry.Segment3>();

                SetFrameProfiles(_input.ViewModel.General.Frame);

                // Second bottom and top parts are switched off on every run, whatever the saved
                // settings say.
                _input.ViewModel.General.Frame.SecondBottomQ.Create = false;
                _input.ViewModel.General.Frame.SecondTopQ.Create = false;
                
                // Creators run in this listed order on the same input; ConnectionCreator is the
                // last part creator before assembly.
                new PolygonGeometryCreator     (_input).Create();
                new FrameCreator               (_input).Create();
                new RandomCreator              (_input).Create();
                new RandomContourCreator       (_input).Create();
                new RandomPolyBeamCreator      (_input).Create();
                new RandomCutCreator           (_input).Create();
                new AnchorLineCreator          (_input).Create();
                new DetailCreator              (_input).Create();
                new DetailLineCreator          (_input).Create();
                new ElectraCreator             (_input).Create();
                new ElectraRandomPolyBeamCreator(_input).Create();
                new InformationCreator         (_input).Create();
                new InsulationCreator          (_input).Create();
                new ConnectionCreator          (_input).Create();
               
                // Assembly and phase are set only after every part creator above has run, and
                // before the nail lines are created.
                PartTracker       .MakeAssembly (_input);
                PartTracker       .SetPhase     (_input);

                new OutsideNailLineCreator(_input).Create();
                new InsideNailLineCreator(_input).Create();

                // Runs after both nail line creators, as the final step of the build.
                PartTracker.UpdateAssembly (_input);
            }
            catch (Exception e)
            {
                this.LogError("Error in Create in PluginCreator", e);
            }
        }

        /// <summary>
        /// Completes and harmonizes the frame's part settings in place: defaults for missing parts,
        /// a shared profile size, material and class for each part, and names and finishes copied
        /// from main parts. An exception is logged and the remaining steps are skipped, but Create
        /// still goes on to the creators.
        /// </summary>
        private void SetFrameProfiles(Frame frame)
        {
            try
            {
                
                // Class 0 is treated as unset and replaced by 13.
                if (frame.Class == 0)
                {
                    frame.Class = 13;
                }
                
                // Only for predefined heads: a missing stanchion profile becomes 38 × 140, and the
                // default width and height are taken from it. For other options, the existing
                // DefaultProfileWidth and DefaultProfileHeight are used unchanged.
                if (frame.ProfileHeadOption == ProfileHeadOption.PreDefined)
                {
                    if (frame.StanchionProfile == null)
                    {
                        frame.StanchionProfile = new HeadSize { Width = 38, Height = 140 };
                    }
                    
                    frame.DefaultProfileWidth  = frame.StanchionProfile.GetWidth();
                    frame.DefaultProfileHeight = frame.StanchionProfile.GetHeight();
                }

                // Each missing optional part setting gets its default. The second bottom and split
                // parts reuse the bottom default, and the second top ones reuse the top default.
                // BottomQ, EndQ, TopQ, StartQ and StanchionQ are not checked here, so a null one
                // throws below.
                if (_input.ViewModel.General.Frame.EndSkewQ == null)
                {
                    _input.ViewModel.General.Frame.EndSkewQ = Frame.GetDefaultEndSkew();
                }

                if (_input.ViewModel.General.Frame.StartSkewQ == null)
                {
                    _input.ViewModel.General.Frame.StartSkewQ = Frame.GetDefaultStartSkew();
                }

                if (_input.ViewModel.General.Frame.StartSkewBottomQ == null)
                {
                    _input.ViewModel.General.Frame.StartSkewBottomQ = Frame.GetDefaultStartSkewBottom();
                }

                if (_input.ViewModel.General.Frame.EndSkewBottomQ == null)
                {
                    _input.ViewModel.General.Frame.EndSkewBottomQ = Frame.GetDefaultEndSkewBottom();
                }

                if (_input.ViewModel.General.Frame.HorizontalStanchionQ == null)
                {
                    _input.ViewModel.General.Frame.HorizontalStanchionQ = Frame.GetDefaultStanchionHorizontal();
                }
                if (_input.ViewModel.General.Frame.InsideHorizontalStanchionQ == null)
                {
                    _input.ViewModel.General.Frame.InsideHorizontalStanchionQ = Frame.GetDefaultStanchionHorizontalInside();
                }
                if (_input.ViewModel.General.Frame.BottomSplitPartQ == null)
                {
                    _input.ViewModel.General.Frame.BottomSplitPartQ = Frame.GetDefaultBottom();
                }
                if (_input.ViewModel.General.Frame.TopSplitPartQ == null)
                {
                    _input.ViewModel.General.Frame.TopSplitPartQ = Frame.GetDefaultTop();
                }
                if (_input.ViewModel.General.Frame.SecondBottomQ == null)
                {
                    _input.ViewModel.General.Frame.SecondBottomQ = Frame.GetDefaultBottom();
                }

                if (_input.ViewModel.General.Frame.SecondBottomSplitPartQ == null)
                {
                    _input.ViewModel.General.Frame.SecondBottomSplitPartQ = Frame.GetDefaultBottom();
                }
                if (_input.ViewModel.General.Frame.SecondTopQ == null)
                {
                    _input.ViewModel.General.Frame.SecondTopQ = Frame.GetDefaultTop();
                }
                if (_input.ViewModel.General.Frame.SecondTopSplitPartQ == null)
                {
                    _input.ViewModel.General.Frame.SecondTopSplitPartQ = Frame.GetDefaultTop();
                }
            
                // Every part receives the same default width and height, so the frame uses one
                // cross-section unless changed later.
                frame.BottomQ             .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                frame.BottomSplitPartQ    .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                frame.SecondBottomQ       .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                frame.SecondBottomSplitPartQ.SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                frame.EndQ                .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                frame.SecondEndQ          .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                frame.EndSkewQ            .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                frame.EndSkewBottomQ      .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                frame.TopQ                .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                frame.TopSplitPartQ       .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                frame.SecondTopQ          .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                frame.SecondTopSplitPartQ .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);

                // A missing frame edge becomes the default so the checks below can read it.
                if (frame.FrameEdge == null)
                {
                    frame.FrameEdge = FrameEdge.GetDefault();
                }
                
                // Runs after TopQ.SetProfile, so the edge width is taken from the height just set;
                // for example, a height of 140 with an edge width of 45 leaves 95. A manually
                // changed TopQ keeps its height.
                if (frame.FrameEdge.Create)
                {
                    if (!frame.TopQ.IsManuallyChanged)
                    {
                        frame.TopQ.Height -= frame.FrameEdge.Width;
                    }
                }
                
                frame.StartQ              .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                frame.SecondStartQ        .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                frame.StartSkewQ          .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                frame.StartSkewBottomQ    .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                frame.StanchionQ          .SetProfile(frame.DefaultProfileWidth, frame.DefaultProfileHeight);
                
                // All listed parts get the frame's material.
                frame.BottomQ             .SetMaterial(frame.Material);
                frame.BottomSplitPartQ    .SetMaterial(frame.Material);
                frame.SecondBottomQ       .SetMaterial(frame.Material);
                frame.SecondBottomSplitPartQ.SetMaterial(frame.Material);
                frame.EndQ                .SetMaterial(frame.Material);
                frame.SecondEndQ          .SetMaterial(frame.Material);
                frame.EndSkewQ            .SetMaterial(frame.Material);
                frame.EndSkewBottomQ      .SetMaterial(frame.Material);
                frame.TopQ                .SetMaterial(frame.Material);
                frame.TopSplitPartQ       .SetMaterial(frame.Material);
                frame.SecondTopQ          .SetMaterial(frame.Material);
                frame.SecondTopSplitPartQ .SetMaterial(frame.Material);                
                frame.StartQ              .SetMaterial(frame.Material);
                frame.SecondStartQ        .SetMaterial(frame.Material);
                frame.StartSkewQ          .SetMaterial(frame.Material);
                frame.StartSkewBottomQ    .SetMaterial(frame.Material);
                frame.StanchionQ          .SetMaterial(frame.Material);

                // Second start and end parts follow the finish of their main parts unless the user
                // changed them manually.
                if (!frame.SecondStartQ.IsManuallyChanged)
                {
                    frame.SecondStartQ.Finish = frame.StartQ.Finish;
                }
                if (!frame.SecondEndQ.IsManuallyChanged)
                {
                    frame.SecondEndQ.Finish = frame.EndQ.Finish;
                }

                frame.StanchionQ.PartType = PartType.Stanchion;
                
                // The skew parts copy TopQ's name and finish, so they must come after TopQ's own
                // settings.
                frame.EndSkewQ            .SetName(frame.TopQ.Name);
                frame.EndSkewQ            .SetFinish(frame.TopQ.Finish);
                frame.StartSkewQ          .SetName(frame.TopQ.Name);
                frame.StartSkewQ          .SetFinish(frame.TopQ.Finish);

                // Both edge top beams copy TopQ's name, finish and material and the frame class.
                // The material matches the frame's because TopQ.SetMaterial has already run.
                frame.FrameEdge.FrameEdgeTopBeamQ           .SetName(frame.TopQ.Name);
                frame.FrameEdge.FrameEdgeTopBeamQ           .SetFinish(frame.TopQ.Finish);
                frame.FrameEdge.FrameEdgeTopBeamQ           .SetMaterial(frame.TopQ.Material);
                frame.FrameEdge.FrameEdgeTopBeamQ           .SetClass(frame.Class);
                frame.FrameEdge.FrameSecondEdgeTopBeamQ           .SetName(frame.TopQ.Name);
                frame.FrameEdge.FrameSecondEdgeTopBeamQ           .SetFinish(frame.TopQ.Finish);
                frame.FrameEdge.FrameSecondEdgeTopBeamQ           .SetMaterial(frame.TopQ.Material);
                frame.FrameEdge.FrameSecondEdgeTopBeamQ           .SetClass(frame.Class);

                // Every part gets the class fixed above, so none is left with 0.
                frame.BottomQ             .SetClass(frame.Class);
                frame.BottomSplitPartQ    .SetClass(frame.Class);
                frame.SecondBottomQ       .SetClass(frame.Class);
                frame.SecondBottomSplitPartQ.SetClass(frame.Class);
                frame.EndQ                .SetClass(frame.Class);
                frame.SecondEndQ          .SetClass(frame.Class);
                frame.EndSkewQ            .SetClass(frame.Class);
                frame.EndSkewBottomQ      .SetClass(frame.Class);
                frame.TopQ                .SetClass(frame.Class);
                frame.TopSplitPartQ       .SetClass(frame.Class);
                frame.SecondTopQ          .SetClass(frame.Class);
                frame.SecondTopSplitPartQ .SetClass(frame.Class);                
                frame.StartQ              .SetClass(frame.Class);
                frame.SecondStartQ        .SetClass(frame.Class);
                frame.StartSkewQ          .SetClass(frame.Class);
                frame.StartSkewBottomQ    .SetClass(frame.Class);
                frame.StanchionQ          .SetClass(frame.Class);

                // Split parts always mirror their main part's finish and name, with no
                // manual-change check.
                frame.BottomSplitPartQ.SetFinish(frame.BottomQ.Finish);
                frame.BottomSplitPartQ.SetName(frame.BottomQ.Name);
                frame.TopSplitPartQ.SetFinish(frame.TopQ.Finish);
                frame.TopSplitPartQ.SetName(frame.TopQ.Name);
            }
            catch (Exception exception)
            {
                this.LogError("Error in SetFrameProfiles in FrameCreator", exception);
            }
        }

    }
}

namespace TimberFrame.PluginCode.PluginUI
{
    public partial class PluginInterface : UserControl
    {
        /// <summary>
        /// Builds the control's XAML content.
        /// </summary>
        public PluginInterface()
        {
            this.InitializeComponent();
        }
    }
}

namespace TimberFrame.PluginCode.PluginUI
{
	/// <summary>
	/// Interaction logic for MainWindow
	/// </summary>
	public partial class MainWindow : PluginWindowBase
	{
        /// <summary>
        /// Sets OkApply's type so it loads MainWindowViewModel data. When stored attributes are
        /// loaded, DataContext is replaced with the loaded data, but only if a component is found
        /// for this window.
        /// </summary>
        public MainWindow(MainWindowViewModel main )
        {
            InitializeComponent();
            OkApply.Type = typeof(MainWindowViewModel);
            AttributesLoadedFromModel += (s, e) =>
                                         {
                                             var component = TimberFrame.Framework.BaseExtensions.FrameworkExtensions.ExtendPluginWindowBase.GetComponent(this);
                                             if (component != null)
                                             {
                                                 DataContext = OkApply.LoadData();
                                             }
                                         };
        }

        /// <summary>
        /// Enter acts like the modify button and passes the key event through; other keys are
        /// ignored.
        /// </summary>
        void OnKeyUp(object sender, KeyEventArgs e)
        {
	        if (e.Key == Key.Return)
	        {
		        OkApply.OnModifiedClicked(sender, e);
	        }
        }
	}
}
