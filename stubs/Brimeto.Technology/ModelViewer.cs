// Stand-in for the maker's model viewer (Brimeto.Technology.*): see README. Compile only.
// The viewer: a workspace that shows reference model files with behaviours (navigation, selection,
// clip planes). Nothing is rendered here: what would need the renderer throws NotSupportedException.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using Brimeto.Technology.ModelViewerCore.Data;
using Brimeto.Technology.ModelViewerCore.GeometricModel;
using Brimeto.Technology.ModelViewerCore.Workspace.Graphics;
using Brimeto.Technology.ModelViewerCore.Workspace.Graphics.Manipulation.Behaviors;
using Brimeto.Technology.ModelViewerCore.Workspace.Graphics.Manipulation.Navigation3D;
using Brimeto.Technology.ModelViewerCore.Wpf;
using Tekla.Common.Geometry;

namespace Brimeto.Technology.ModelViewerCore.Data
{
    /// <summary>A model file shown as a reference: read from a path or from its bytes.</summary>
    public class ReferenceFileTrimBim
    {
        public ReferenceFileTrimBim(string path)
        {
        }

        public ReferenceFileTrimBim(byte[] data, string name)
        {
        }
    }

    /// <summary>An object of a reference file, with what its shower attached to it.</summary>
    public class ReferenceObject
    {
        public object CustomData { get; }
    }

    public class GuidIdentifier
    {
        public GuidIdentifier(Guid guid)
        {
        }
    }

    public class EntityInformation
    {
        public EntityInformation(GuidIdentifier identifier, string entityClass, AffineTransform3 transform)
        {
        }
    }

    public enum ViewLoadingBehaviour
    {
        NotLoaded
    }

    /// <summary>The attributes stored in a model file.</summary>
    public class AttributeStorage
    {
        public IEnumerable<string> FindFullyQualifiedAttributeNames() => throw new NotSupportedException("The viewer is not served here.");
    }

    public static class AttributeStorageBuilder
    {
        public static AttributeStorage FromTrimBim(ReferenceFileTrimBim file) => throw new NotSupportedException("The viewer is not served here.");
    }
}

namespace Brimeto.Technology.ModelViewerCore.GeometricModel
{
    /// <summary>A point to look at and the direction to look from.</summary>
    public class GeometryPoint
    {
        public GeometryPoint(Vector3 point, UnitVector3 direction)
        {
        }
    }

    public class BoundingBox
    {
        public double ExtentX { get; }

        public Vector3 Center { get; }
    }

    public class Camera
    {
    }
}

namespace Brimeto.Technology.ModelViewerCore.Wpf
{
    /// <summary>The control the workspace draws in.</summary>
    public class ViewportControl
    {
    }
}

namespace Brimeto.Technology.ModelViewerCore.Workspace
{
    public enum ViewportType
    {
        Control3D
    }

    public class AreaSelectResults
    {
    }

    public class WorkspaceObjects
    {
        public void Add(ReferenceFileTrimBim file, AffineTransform3 transform, ViewLoadingBehaviour loading) =>
            throw new NotSupportedException("The viewer is not served here.");
    }

    public interface IWorkspace
    {
        WorkspaceManipulator Manipulator { get; }

        Camera GetCameraAlignedToGeometry(GeometryPoint geometry);

        Camera GetCameraZoomTo(BoundingBox box, Camera camera);
    }

    public class Workspace
    {
        public Workspace(ViewportType type) => throw new NotSupportedException("The viewer is not served here.");

        public event EventHandler ItemsSelectionChanging;

        public WorkspaceObjects Objects { get; } = new WorkspaceObjects();

        public List<IBehavior> Behaviors { get; } = new List<IBehavior>();

        public List<IClipPlane> ClipPlanes { get; } = new List<IClipPlane>();

        public ViewportControl Viewport3D { get; } = new ViewportControl();

        public WorkspaceManipulator Manipulator { get; } = new WorkspaceManipulator();

        public ViewportProperties ViewportProperties { get; } = new ViewportProperties();

        public void ZoomToWorldArea() => throw new NotSupportedException("The viewer is not served here.");

        public Bitmap RenderToBitmap(System.Drawing.Size size) => throw new NotSupportedException("The viewer is not served here.");
    }
}

namespace Brimeto.Technology.ModelViewerCore.Workspace.Graphics
{
    public enum Compass
    {
        XYZ
    }

    public enum Sampler
    {
        Skybox
    }

    public class ViewportProperties
    {
        public bool ShowRenderingStatistics { get; set; }

        public Compass CompassSymbol { get; set; }

        public bool UseSkybox { get; set; }

        public Sampler BackgroundSampler { get; set; }
    }

    public interface IClipPlane
    {
    }

    /// <summary>The objects whose look changes: those visible, highlighted and selected.</summary>
    public class VisualStateChangingEventArgs<T> : EventArgs
    {
        public IEnumerable<T> VisibleHighlightedSelected { get; } = new List<T>();

        public IEnumerable<T> VisibleSelected { get; } = new List<T>();
    }
}

namespace Brimeto.Technology.ModelViewerCore.Workspace.Graphics.Manipulation.Navigation3D
{
    /// <summary>Moves the camera and takes the mouse from an input provider.</summary>
    public class WorkspaceManipulator
    {
        public BoundingBox WorldBoundingBox { get; } = new BoundingBox();

        public void AttachInputProvider(Window window) => throw new NotSupportedException("The viewer is not served here.");

        public void DeattachInputProvider() => throw new NotSupportedException("The viewer is not served here.");

        public void AnimateCamera(Camera camera, TimeSpan duration) => throw new NotSupportedException("The viewer is not served here.");
    }

    public class Navigation : Behaviors.IBehavior
    {
    }
}

namespace Brimeto.Technology.ModelViewerCore.Workspace.Graphics.Manipulation.Behaviors
{
    public interface IBehavior
    {
    }

    public class Highlight : IBehavior
    {
    }

    public class Select : IBehavior
    {
    }

    public class AddClipPlane : IBehavior
    {
    }

    public class ModalAreaSelect : IBehavior
    {
    }

    /// <summary>Drags clip planes; the check says whether a drag may go on.</summary>
    public class DragClipPlane : IBehavior
    {
        public DragClipPlane()
        {
        }

        public DragClipPlane(Func<IWorkspace, IClipPlane, Vector3, UnitVector3, bool> check)
        {
        }
    }
}
