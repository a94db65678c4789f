using System.Collections.Generic;
using System.Linq;
using Fusion;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Models;
using TimberFrame.PluginCode.Plugin.ViewModels;
using TimberFrame.Tests.Plugin;

namespace TimberFrame.Tests.DirectModification
{
    /// <summary>
    /// A wall placed through the example host and selected in a fresh direct-modification connection,
    /// as a panel view model gets it (the ViewModelSetup), with a host whose panel records the calls.
    /// </summary>
    public class SelectedWall
    {
        /// <summary>A rectangular wall from the origin, or the wall the example host's input gives.</summary>
        public SelectedWall(string settings = "{}", double length = 6000, double height = 2700, string wall = null)
        {
            App.Current.Features.Clear();
            new Host().Load(Panel);
            Wall = new Wall(wall ?? Wall.Rectangle(length, height, settings));
            Connection = new FeatureConnection();
            Args = new FeatureActivationEventArgs(Connection, new object[] { Wall.Component });
            Setup = new ViewModelSetup(Wall.Component, Args);
        }

        public Panel Panel { get; } = new Panel();

        public Wall Wall { get; }

        public FeatureConnection Connection { get; }

        public FeatureActivationEventArgs Args { get; }

        public ViewModelSetup Setup { get; }

        public void Attach(Manipulator manipulator) => Connection.ManipulatorManager.Attach(manipulator);

        public List<T> Handles<T>() => Connection.HandleInteractor.Handles.OfType<T>().ToList();

        public List<T> Manipulators<T>() => Connection.ManipulatorManager.Manipulators.OfType<T>().ToList();

        /// <summary>The settings stored for the wall now, those its plug-in runs with.</summary>
        public MainWindowViewModel Stored => Wall.Component.GetMainWindowViewModel<MainWindowViewModel>();

        /// <summary>The wall's outline as its component's input holds it now.</summary>
        public List<Vector3> Outline() => Wall.Component.GetInput()[1].GetPolygon().ToVector3List();

        /// <summary>The objects the wall's plug-in made in its last run.</summary>
        public List<ModelObject> Objects() => new Wall(Wall.Component).Objects;

        public List<Beam> Beams(string name) => new Wall(Wall.Component).Beams(name);

        /// <summary>Hovers over the parts, then picks the first: the meshes the hover highlighted.</summary>
        public int HoverAndPick(Vector3 point, params object[] parts)
        {
            Connection.Picker.Hover(point, parts);
            var highlighted = Connection.GraphicsDrawer.Graphics.Count(g => g.Kind == "Mesh");
            Connection.Picker.Pick(point, parts[0]);
            return highlighted;
        }
    }

    /// <summary>The side panel as the host sees it: records each published method called, with its argument.</summary>
    public class Panel : Feature
    {
        public List<(string Method, object Argument)> Calls { get; } = new List<(string, object)>();

        [PublishedMethod] public void Panels_SetIsTabVisible(string viewName, bool tabVisible) => Calls.Add((nameof(Panels_SetIsTabVisible), viewName));
        [PublishedMethod] public void Panels_Show(string viewName, string location = null) => Calls.Add((nameof(Panels_Show), viewName));
        [PublishedMethod] public void Activate_BritemexTimberFrame_OverlayControl(ViewModelSetup input) => Calls.Add((nameof(Activate_BritemexTimberFrame_OverlayControl), input));
        [PublishedMethod] public void Activate_BritemexTimberFrame_MainControl(ViewModelSetup input) => Calls.Add((nameof(Activate_BritemexTimberFrame_MainControl), input));
        [PublishedMethod] public void Activate_BritemexTimberFrame_GeneralControl(ViewModelSetup input) => Calls.Add((nameof(Activate_BritemexTimberFrame_GeneralControl), input));
        [PublishedMethod] public void Activate_BritemexTimberFrame_OpeningControl(ViewModelSetup input) => Calls.Add((nameof(Activate_BritemexTimberFrame_OpeningControl), input));
        [PublishedMethod] public void Activate_BritemexTimberFrame_PlateControl(ViewModelSetup input) => Calls.Add((nameof(Activate_BritemexTimberFrame_PlateControl), input));
        [PublishedMethod] public void Activate_BritemexTimberFrame_ProfileControl(ViewModelSetup input) => Calls.Add((nameof(Activate_BritemexTimberFrame_ProfileControl), input));
        [PublishedMethod] public void Activate_BritemexTimberFrame_RandomControl(ViewModelSetup input) => Calls.Add((nameof(Activate_BritemexTimberFrame_RandomControl), input));
        [PublishedMethod] public void Activate_BritemexTimberFrame_AnchorControl(ViewModelSetup input) => Calls.Add((nameof(Activate_BritemexTimberFrame_AnchorControl), input));
        [PublishedMethod] public void Activate_BritemexTimberFrame_DetailControl(ViewModelSetup input) => Calls.Add((nameof(Activate_BritemexTimberFrame_DetailControl), input));
        [PublishedMethod] public void Activate_BritemexTimberFrame_NailLineControl(ViewModelSetup input) => Calls.Add((nameof(Activate_BritemexTimberFrame_NailLineControl), input));
        [PublishedMethod] public void Activate_BritemexTimberFrame_ElectraControl(ViewModelSetup input) => Calls.Add((nameof(Activate_BritemexTimberFrame_ElectraControl), input));
        [PublishedMethod] public void BritemexTimberFrame_NailLineSender(SingleNailLine singleNailLine) => Calls.Add((nameof(BritemexTimberFrame_NailLineSender), singleNailLine));
    }
}
