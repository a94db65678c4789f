// Stand-in for the direct-manipulation API of the Tekla Structures host (Tekla.BIM.DirectManipulation):
// see README. Interaction: point and segment handles that manipulators create. The host's part
// (dragging, deleting, selecting, highlighting a handle) is done by the caller through the handle's
// Drag, Delete, Select and Highlight, which raise the handle's events.
using System;
using System.Collections.Generic;
using Tekla.BIM.DirectManipulation.Services.Controls;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;

namespace Tekla.BIM.DirectManipulation.Services.Interaction
{
    public enum HandleLocationType
    {
        Absolute,
        BottomLeftBack,
        BottomLeftFront,
        Center,
        CircleCenter,
        EndPoints,
        Face,
        First,
        Interactor,
        Last,
        NegativeCoordinate,
        Normal,
        PointStart,
        PositiveCoordinate,
        RayExtensionRight,
        RectangleWorkPlane,
        Translucent,
        Transparent,
        WorkPlaneConstrained
    }

    public enum HandleTargetType
    {
        Default,
        Basic,
        Generic,
        Model,
        None,
        Object,
        Plane,
        Points,
        ReferenceLine,
        RepresentationBoundingValue,
        Tangible
    }

    public enum HandleCursorType
    {
        Default,
        Crosshair,
        Grab,
        Move,
        MoveThreeWayArrow,
        Translate
    }

    public enum HandleColor
    {
        Default,
        Disabled,
        Gray,
        HandleColor6,
        Highlighted,
        Light,
        Tertiary,
        YELLOW
    }

    /// <summary>
    /// Creates the handles of the manipulators of one connection and keeps them. A manipulator
    /// creates its handles through an interactor of its own, which also shows them in the
    /// connection's and takes them away from there when the manipulator is cleared.
    /// </summary>
    public class HandleInteractor
    {
        private readonly List<IHandle> _handles = new List<IHandle>();
        private readonly HandleInteractor _connection;

        public HandleInteractor()
        {
        }

        internal HandleInteractor(HandleInteractor connection)
        {
            _connection = connection;
        }

        /// <summary>The handles now shown, in the order they were made.</summary>
        public IReadOnlyList<IHandle> Handles => _handles;

        public IPointHandle CreatePointHandle(Vector3 point, HandleLocationType locationType = HandleLocationType.Absolute,
            HandleTargetType targetType = HandleTargetType.Default, HandleCursorType cursorType = HandleCursorType.Default) =>
            Add(new PointHandle(point));

        public ISegmentHandle CreateSegmentHandle(Segment3 segment, HandleLocationType locationType = HandleLocationType.Absolute,
            HandleTargetType targetType = HandleTargetType.Default, bool showEndPoints = false, HandleCursorType cursorType = HandleCursorType.Default) =>
            Add(new SegmentHandle(segment));

        public void Clear() => _handles.Clear();

        /// <summary>Takes this manipulator's handles away from its connection.</summary>
        internal void Remove()
        {
            foreach (var handle in _handles)
            {
                _connection?._handles.Remove(handle);
            }

            _handles.Clear();
        }

        private T Add<T>(T handle) where T : IHandle
        {
            _handles.Add(handle);
            _connection?._handles.Add(handle);
            return handle;
        }
    }

    public interface IHandle
    {
        object Tag { get; set; }

        bool Visible { get; set; }

        bool Snappable { get; set; }

        bool KeepsSelection { get; set; }

        int Priority { get; set; }

        bool Selected { get; }

        Vector3 Location { get; set; }

        HandleType Type { get; }

        HandleDragConfiguration DragConfiguration { get; }
    }

    public interface ITranslationHandle : IHandle
    {
        ITranslationHandleEvents Events { get; }
    }

    public interface IPointHandle : ITranslationHandle
    {
    }

    public interface ISegmentHandle : ITranslationHandle
    {
        Segment3 Segment { get; }

        Vector3 StartPoint { get; }

        Vector3 EndPoint { get; }
    }

    public interface IHandleStateEvents
    {
        /// <summary>A handler returns true when it deleted what the handle stands for.</summary>
        event Func<IHandle, HandleEventArgs, bool> DeleteRequested;

        event Action<IHandle, HandleSelectionEventArgs> SelectedChanged;

        event Action<IHandle, HandleStateEventArgs<bool>> HighlightChanged;

        event Func<IHandle, HandleEventArgs, IControlsGroup> ContextualToolsRequested;
    }

    public interface ITranslationHandleEvents : IHandleStateEvents
    {
        event Action<ITranslationHandle, HandleDragEventArgs> DragOngoing;

        event Action<ITranslationHandle, HandleDragEndedEventArgs> DragEnded;
    }

    public class HandleType
    {
        public HandleColor Color { get; set; }
    }

    public class HandleDragConfiguration
    {
        public bool DrawDragDistance { get; set; }

        public bool DrawTolerationBehavior { get; set; }

        public HandleSnapping Snapping { get; } = new HandleSnapping();
    }

    /// <summary>
    /// How a drag snaps on screen. The stand-in has no screen: the caller's drag translation is
    /// taken as given, so these settings change nothing here.
    /// </summary>
    public class HandleSnapping
    {
        public SnapStepType SnapStep { get; set; }

        public TolerationLimiter Limiter { get; set; }

        public void SetTolerationBehavior(Plane3 plane)
        {
        }

        public void SetTolerationBehavior(Line3 line)
        {
        }
    }

    /// <summary>Keeps a drag on screen within a region (see HandleSnapping).</summary>
    public abstract class TolerationLimiter
    {
    }

    public class SegmentTolerationLimiter : TolerationLimiter
    {
        public SegmentTolerationLimiter(Segment3 segment)
        {
        }
    }

    public class FaceTolerationLimiter : TolerationLimiter
    {
        public FaceTolerationLimiter(Face3 face)
        {
        }
    }

    public class HandleEventArgs : EventArgs
    {
    }

    public class HandleSelectionEventArgs : HandleEventArgs
    {
    }

    public class HandleStateEventArgs<T> : HandleEventArgs
    {
    }

    public class HandleDragEventArgs : HandleEventArgs
    {
        public HandleDragEventArgs(Vector3 translation)
        {
            Translation = new HandleTranslation(translation);
        }

        /// <summary>From where the drag started to where the handle is now.</summary>
        public HandleTranslation Translation { get; }
    }

    public class HandleDragEndedEventArgs : HandleDragEventArgs
    {
        public HandleDragEndedEventArgs(Vector3 translation) : base(translation)
        {
        }

        /// <summary>Nothing interrupts a drag here.</summary>
        public bool Interrupted => false;
    }

    public class HandleTranslation
    {
        private readonly Vector3 _vector;

        public HandleTranslation(Vector3 vector)
        {
            _vector = vector;
        }

        public double Length => _vector.Length();
    }

    /// <summary>What both kinds of handle share, and the host's part: drag, delete, select, highlight.</summary>
    public abstract class Handle : ITranslationHandle, ITranslationHandleEvents
    {
        public object Tag { get; set; }

        public bool Visible { get; set; }

        public bool Snappable { get; set; } = true;

        public bool KeepsSelection { get; set; } = true;

        public int Priority { get; set; }

        public bool Selected { get; private set; }

        public abstract Vector3 Location { get; set; }

        public HandleType Type { get; } = new HandleType();

        public HandleDragConfiguration DragConfiguration { get; } = new HandleDragConfiguration();

        public ITranslationHandleEvents Events => this;

        public event Func<IHandle, HandleEventArgs, bool> DeleteRequested;

        public event Action<IHandle, HandleSelectionEventArgs> SelectedChanged;

        public event Action<IHandle, HandleStateEventArgs<bool>> HighlightChanged;

        public event Func<IHandle, HandleEventArgs, IControlsGroup> ContextualToolsRequested;

        public event Action<ITranslationHandle, HandleDragEventArgs> DragOngoing;

        public event Action<ITranslationHandle, HandleDragEndedEventArgs> DragEnded;

        /// <summary>Drags the handle by the translation: the handle moves, DragOngoing and then DragEnded are raised.</summary>
        public void Drag(Vector3 translation)
        {
            Location += translation;
            DragOngoing?.Invoke(this, new HandleDragEventArgs(translation));
            DragEnded?.Invoke(this, new HandleDragEndedEventArgs(translation));
        }

        /// <summary>The user deletes the handle; true when a handler deleted what it stands for.</summary>
        public bool Delete()
        {
            var deleted = false;
            foreach (Func<IHandle, HandleEventArgs, bool> handler in DeleteRequested?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                deleted |= handler(this, new HandleEventArgs());
            }

            return deleted;
        }

        public void Select(bool selected = true)
        {
            Selected = selected;
            SelectedChanged?.Invoke(this, new HandleSelectionEventArgs());
        }

        /// <summary>The user points at the handle: HighlightChanged is raised.</summary>
        public void Highlight() => HighlightChanged?.Invoke(this, new HandleStateEventArgs<bool>());
    }

    public class PointHandle : Handle, IPointHandle
    {
        public PointHandle(Vector3 location)
        {
            Location = location;
        }

        public override Vector3 Location { get; set; }
    }

    /// <summary>A handle on a segment; its location is the segment's midpoint.</summary>
    public class SegmentHandle : Handle, ISegmentHandle
    {
        public SegmentHandle(Segment3 segment)
        {
            Segment = segment;
        }

        public Segment3 Segment { get; private set; }

        public Vector3 StartPoint => Segment.NegativeEnd;

        public Vector3 EndPoint => Segment.PositiveEnd;

        public override Vector3 Location
        {
            get => Segment.Origin;
            set => Segment = Segment.Translate(value - Segment.Origin);
        }
    }
}
