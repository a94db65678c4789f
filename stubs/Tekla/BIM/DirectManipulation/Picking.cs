// Stand-in for the direct-manipulation API of the Tekla Structures host (Tekla.BIM.DirectManipulation):
// see README. Picking: a feature starts a single or multi pick with its callbacks; the host's part
// (picks, ending, hovering) is fed by the caller through PickerService.
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.Common.Geometry;

namespace Tekla.BIM.DirectManipulation.Services.Picking
{
    public enum PickType
    {
        Click,
        FACE,
        Faces,
        Lines,
        OBJECT,
        Objects,
        PICK_POINT,
        PickPoints,
        Point,
        Points,
        Visible
    }

    /// <summary>A prompt shown while picking.</summary>
    public class LocalizedString
    {
        public LocalizedString(string text)
        {
        }

        public static implicit operator LocalizedString(string text) => new LocalizedString(text);
    }

    public interface IPickerService
    {
        IPickerListener StartSinglePick(PickType pickType, LocalizedString prompt,
            Action<IPickerListener, SinglePickCompletedEventArgs> completed,
            Action<IPickerListener, PickDeltaEventArgs> picked,
            Action<IPickerListener, PickerEndingEventArgs> ending,
            Action<IPickerListener, PickPointResolveEventArgs> tolerated);

        IPickerListener StartMultiPick(PickType pickType, LocalizedString prompt,
            Action<IPickerListener, PickDeltaEventArgs> picked,
            Action<IPickerListener, PickerEndingEventArgs> ending,
            Action<IPickerListener, PickEventArgs> undone,
            Action<IPickerListener, PickPointResolveEventArgs> tolerated);

        void StopPicking();
    }

    /// <summary>The running pick: its callbacks and what it tolerates.</summary>
    public interface IPickerListener
    {
        PickerConfiguration Configuration { get; }
    }

    public class PickerConfiguration
    {
        public TolerationListenerConfiguration TolerationListenerConfiguration { get; } = new TolerationListenerConfiguration();
    }

    public class TolerationListenerConfiguration
    {
        public TolerationDefinitionValue Points { get; set; }

        public TolerationDefinitionValue Faces { get; set; }

        public TolerationDefinitionValue Objects { get; set; }

        public TolerationDefinitionValue Lines { get; set; }
    }

    /// <summary>
    /// The picker of one connection. One pick runs at a time; starting another replaces it. The
    /// methods after StopPicking are the host's part: the caller picks, ends and hovers, and the
    /// running pick's callbacks get the events.
    /// </summary>
    public class PickerService : IPickerService
    {
        private PickerListener _current;

        /// <summary>The pick now running, or null.</summary>
        public IPickerListener Current => _current;

        public IPickerListener StartSinglePick(PickType pickType, LocalizedString prompt,
            Action<IPickerListener, SinglePickCompletedEventArgs> completed,
            Action<IPickerListener, PickDeltaEventArgs> picked,
            Action<IPickerListener, PickerEndingEventArgs> ending,
            Action<IPickerListener, PickPointResolveEventArgs> tolerated)
        {
            _current = new PickerListener { Completed = completed, Picked = picked, Ending = ending, Tolerated = tolerated };
            return _current;
        }

        public IPickerListener StartMultiPick(PickType pickType, LocalizedString prompt,
            Action<IPickerListener, PickDeltaEventArgs> picked,
            Action<IPickerListener, PickerEndingEventArgs> ending,
            Action<IPickerListener, PickEventArgs> undone,
            Action<IPickerListener, PickPointResolveEventArgs> tolerated)
        {
            _current = new PickerListener { Picked = picked, Ending = ending, Tolerated = tolerated };
            return _current;
        }

        public void StopPicking() => _current = null;

        /// <summary>A pick at the point, on the object when one is given.</summary>
        public void Pick(Vector3 point, object pickedObject = null)
        {
            var listener = Running();
            var target = pickedObject == null ? null : new ToleratedObject(pickedObject);
            listener.Picked?.Invoke(listener, new PickDeltaEventArgs(point, target));
            listener.Completed?.Invoke(listener, new SinglePickCompletedEventArgs(point, target));
        }

        /// <summary>The user ends the pick (middle button or Enter).</summary>
        public void End()
        {
            var listener = Running();
            _current = null;
            listener.Ending?.Invoke(listener, new PickerEndingEventArgs());
        }

        /// <summary>The cursor rests at the point, over the given objects.</summary>
        public void Hover(Vector3 point, params object[] objects)
        {
            var listener = Running();
            listener.Tolerated?.Invoke(listener, new PickPointResolveEventArgs(point, objects.Select(o => new ToleratedObject(o))));
        }

        private PickerListener Running() => _current ?? throw new InvalidOperationException("No pick is running.");

        private class PickerListener : IPickerListener
        {
            public PickerConfiguration Configuration { get; } = new PickerConfiguration();

            public Action<IPickerListener, SinglePickCompletedEventArgs> Completed { get; set; }

            public Action<IPickerListener, PickDeltaEventArgs> Picked { get; set; }

            public Action<IPickerListener, PickerEndingEventArgs> Ending { get; set; }

            public Action<IPickerListener, PickPointResolveEventArgs> Tolerated { get; set; }
        }
    }

    /// <summary>A picked or hovered point: as snapped, and as the picker's behaviour placed it.</summary>
    public class PickedPoint
    {
        public PickedPoint(Vector3 point)
        {
            BehavedPoint = new ToleratedPoint(point);
            SnappedPoint = new ToleratedPoint(point);
        }

        public ToleratedPoint BehavedPoint { get; }

        public ToleratedPoint SnappedPoint { get; }
    }

    public class PickEventArgs : EventArgs
    {
        /// <summary>The object picked, when the pick has one.</summary>
        public ToleratedObject Object { get; protected set; }
    }

    /// <summary>One pick of a multi pick.</summary>
    public class PickDeltaEventArgs : PickEventArgs
    {
        public PickDeltaEventArgs(Vector3 point, ToleratedObject pickedObject)
        {
            Point = new PickedPoint(point);
            Object = pickedObject;
        }

        public PickedPoint Point { get; }
    }

    /// <summary>The end of a single pick.</summary>
    public class SinglePickCompletedEventArgs : PickEventArgs
    {
        public SinglePickCompletedEventArgs(Vector3 point, ToleratedObject pickedObject)
        {
            Point = new PickedPoint(point);
            Object = pickedObject;
        }

        public PickedPoint Point { get; }

        /// <summary>Nothing interrupts a pick here.</summary>
        public bool Interrupted => false;
    }

    public class PickerEndingEventArgs : PickEventArgs
    {
        /// <summary>Nothing interrupts a pick here.</summary>
        public bool Interrupted => false;
    }

    /// <summary>The cursor's point and the objects under it.</summary>
    public class PickPointResolveEventArgs : PickEventArgs
    {
        public PickPointResolveEventArgs(Vector3 point, IEnumerable<ToleratedObject> objects)
        {
            SnappedPoint = new PickedPoint(point);
            Objects = objects.ToList();
        }

        public PickedPoint SnappedPoint { get; }

        public List<ToleratedObject> Objects { get; }
    }
}
