/*
 * A WPF user control that shows a 3D model workspace inside an overlay host and changes how the
 * mouse acts on it from buttons. The constructor builds the workspace and loads a reference file
 * from a fixed path when that file exists. It then adds navigation, highlight and select
 * behaviors, puts the workspace viewport into the overlay, takes input from the overlay window and
 * sets the display options. The click handlers replace the behavior list to enter clip-plane or
 * area-select modes, and the reset handler removes the clip planes. A static helper animates any
 * workspace's camera to one of seven predefined views framed on the world bounding box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using Fusion.UI;
using Tekla.Common.Geometry;
using Brimeto.Technology.ModelViewerCore.Data;
using Brimeto.Technology.ModelViewerCore.GeometricModel;
using Brimeto.Technology.ModelViewerCore.Workspace;
using Brimeto.Technology.ModelViewerCore.Workspace.Graphics;
using Brimeto.Technology.ModelViewerCore.Workspace.Graphics.Manipulation.Behaviors;
using Brimeto.Technology.ModelViewerCore.Workspace.Graphics.Manipulation.Navigation3D;
using Brimeto.Technology.ModelViewerCore.Wpf;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;

namespace TimberFrame.DashboardCode.TrimBim
{
    /// <summary>
    /// Interaction logic for OverlayViewport.xaml
    /// </summary>
    public partial class OverlayViewport : UserControl
    {
        /// <summary>
        /// Set once in the constructor; the selection handler and every click handler act on this
        /// same instance.
        /// </summary>
        public Workspace RightWorkspace { get; }

        /// <summary>
        /// Builds a new list on each read, so two callers never share behavior instances; the
        /// clip-plane drag uses the predicate below.
        /// </summary>
        public static IEnumerable<IBehavior> DefaultBehaviors =>
            new List<IBehavior>
            {
                new DragClipPlane(DragClipPlane),
                new Navigation(),
                new Highlight(),
                new Select()
            };

        /// <summary>
        /// Returns true for every argument combination, so this predicate accepts any workspace,
        /// plane, vector and direction it is given.
        /// </summary>
        private static bool DragClipPlane(IWorkspace arg1, IClipPlane arg2, Vector3 arg3, UnitVector3 arg4)
        {
            return true;
        }

        public OverlayViewport()
        {
            // Must run first so that named XAML elements such as ViewportOverlay exist before the
            // viewport is placed into them below.
            this.InitializeComponent();
            RightWorkspace = new Workspace(ViewportType.Control3D);
            var modelPath = @"C:\TeklaStructuresModels\#Customers\DralaRix\2022\DRALARIX - FRAME NIEUW\IFC\TrimBIM.trb";
            // When the file is absent, the workspace stays empty but still gets its behaviors,
            // input and display setup.
            if (System.IO.File.Exists(modelPath))
            {
                var stream = new ReferenceFileTrimBim(modelPath);

                //test trimbim load ; attribute storage
                var trimBimReader = AttributeStorageBuilder.FromTrimBim(stream);
                var fullNames = trimBimReader.FindFullyQualifiedAttributeNames();

                // The identity transform keeps the model in its own coordinates, and the object is
                // added with the NotLoaded view loading option.
                RightWorkspace.Objects.Add(stream, AffineTransform3.Identity, ViewLoadingBehaviour.NotLoaded);
            }
            
            // Frames whatever objects were added above; without the file this runs on an empty
            // workspace.
            RightWorkspace.ZoomToWorldArea();
            RightWorkspace.Behaviors.Add(new Navigation());
            RightWorkspace.Behaviors.Add(new Highlight());
            RightWorkspace.Behaviors.Add(new Select());
            // The manipulator is detached and then attached to the overlay window, so it takes
            // input from that window instead of the provider it started with.
            ViewportOverlay.Child = RightWorkspace.Viewport3D;
            RightWorkspace.Manipulator.DeattachInputProvider();
            RightWorkspace.Manipulator.AttachInputProvider(ViewportOverlay.Window);
            // The handler receives plain EventArgs and filters them by type itself.
            RightWorkspace.ItemsSelectionChanging += SelectionChanged;
            
            var image = RightWorkspace.RenderToBitmap(new Size(100, 100));
            
            RightWorkspace.ViewportProperties.ShowRenderingStatistics = false;
            RightWorkspace.ViewportProperties.CompassSymbol = Compass.XYZ;
            RightWorkspace.ViewportProperties.UseSkybox = true;
            RightWorkspace.ViewportProperties.BackgroundSampler = Sampler.Skybox;
        }

        private void AreaSelected(IWorkspace arg1, AreaSelectResults arg2)
        {
        }

        private void SelectionChanged(object sender, EventArgs e)
        {
            // Only visual-state arguments for reference objects are examined; any other argument
            // type leaves the handler with no effect.
            if (e is VisualStateChangingEventArgs<ReferenceObject> args)
            {
                foreach (var refObject in args.VisibleHighlightedSelected)
                {
                    if (refObject.CustomData is ReferenceFileTrimBim refFile)
                    {
                    }
                }

                foreach (var refObject in args.VisibleSelected)
                {
                    if (refObject.CustomData is ReferenceFileTrimBim refFile)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Clearing first drops highlight and select, so in clip-plane mode clicks add or drag
        /// planes while navigation still works.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            RightWorkspace.Behaviors.Clear();
            RightWorkspace.Behaviors.Add(new DragClipPlane());
            RightWorkspace.Behaviors.Add(new AddClipPlane());
            RightWorkspace.Behaviors.Add(new Navigation());
        }

        private void ResetClicked(object sender, RoutedEventArgs e)
        {
            // Removes every clip plane but keeps the current behaviors, so clip-plane mode stays
            // active if it was on.
            RightWorkspace.ClipPlanes.Clear();
        }

        /// <summary>
        /// Area-select mode replaces all other behaviors and keeps navigation, the same pattern as
        /// the clip-plane button.
        /// </summary>
        private void MarkerClicked(object sender, RoutedEventArgs e)
        {
            RightWorkspace.Behaviors.Clear();
            RightWorkspace.Behaviors.Add(new ModalAreaSelect());
            RightWorkspace.Behaviors.Add(new Navigation());
        }

        /// <summary>
        /// Picks a reference point and a direction for the requested view, aligns a camera to them,
        /// zooms it to the world box and animates over 300 ms. An option without a case leaves
        /// geometry null, and the camera is then left unchanged.
        /// </summary>
        public static void SetCameraToPredefinedView(IWorkspace workspace, PredefinedViewOption viewOption)
        {
            GeometryPoint geometry = null;

            var worldBoundingBox = workspace.Manipulator.WorldBoundingBox;

            switch (viewOption)
            {
                case PredefinedViewOption.AxonView:
                {
                    // The axon point takes ExtentX as its X and the box centre's Y and Z; the
                    // fixed direction is normalized before use.
                    var direction = new Vector3(worldBoundingBox.ExtentX, worldBoundingBox.Center.Y, worldBoundingBox.Center.Z);
                    var vector = new Vector3(0.6983180075293379, -0.6515900587784215, 0.29628087292531874).GetNormalized();
                    geometry = new GeometryPoint(direction, vector);
                    break;
                }
                // Each axis view uses the box centre with one unit axis, and opposite views use
                // opposite signs, for example +Z for Top and -Z for Bottom.
                case PredefinedViewOption.TopView:
                    geometry = new GeometryPoint(workspace.Manipulator.WorldBoundingBox.Center,
                        new UnitVector3(0, 0, 1));
                    break;
                case PredefinedViewOption.FrontView:
                    geometry = new GeometryPoint(workspace.Manipulator.WorldBoundingBox.Center,
                        new UnitVector3(0, 1, 0));
                    break;
                case PredefinedViewOption.LeftView:
                    geometry = new GeometryPoint(workspace.Manipulator.WorldBoundingBox.Center,
                        new UnitVector3(1, 0, 0));
                    break;
                case PredefinedViewOption.BackView:
                    geometry = new GeometryPoint(workspace.Manipulator.WorldBoundingBox.Center,
                        new UnitVector3(0, -1, 0));
                    break;
                case PredefinedViewOption.RightView:
                    geometry = new GeometryPoint(workspace.Manipulator.WorldBoundingBox.Center,
                        new UnitVector3(-1, 0, 0));
                    break;
                case PredefinedViewOption.BottomView:
                    geometry = new GeometryPoint(workspace.Manipulator.WorldBoundingBox.Center,
                        new UnitVector3(0, 0, -1));
                    break;
            }

            if (geometry != null)
            {
                var cameraZoomTo = workspace.GetCameraZoomTo(worldBoundingBox, workspace.GetCameraAlignedToGeometry(geometry));
                workspace.Manipulator.AnimateCamera(cameraZoomTo, TimeSpan.FromMilliseconds(300.0));
            }
        }
    }
}
