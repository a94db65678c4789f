// Stand-in for the direct-manipulation API of the Tekla Structures host (Tekla.BIM.DirectManipulation):
// see README. Manipulators: attached to the manager of a connection, they are initialised and drawn
// at once and create their handles and dimensions there. A dimension's new measure is fed by the
// caller through ChangeMeasure.
using System;
using System.Collections.Generic;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.Common.Geometry;

namespace Tekla.BIM.DirectManipulation.Services.Manipulators
{
    public enum DimensionInputDirection
    {
        AUTOMATIC,
        AccordingToPreviewDirection,
        All,
        Direct,
        DirectLengthAndDirection,
        End
    }

    /// <summary>Base of the manipulators: OnInitialize and UpdateView run when it is attached.</summary>
    public abstract class Manipulator : IDisposable
    {
        protected Manipulator()
        {
        }

        protected Manipulator(object owner)
        {
        }

        protected ManipulatorManager ManipulatorManager { get; private set; }

        protected HandleInteractor HandleInteractor { get; private set; }

        protected IGraphicsContext GraphicsContext { get; private set; }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void UpdateView()
        {
        }

        internal void Attach(ManipulatorManager manager, HandleInteractor handleInteractor, IGraphicsContext graphicsContext)
        {
            ManipulatorManager = manager;
            HandleInteractor = new HandleInteractor(handleInteractor);
            GraphicsContext = graphicsContext;
            OnInitialize();
            UpdateView();
        }

        internal void Detach()
        {
            HandleInteractor.Remove();
            GraphicsContext.Clear();
        }

        /// <summary>Detaches the manipulator from its manager: what it drew and its handles go.</summary>
        public void Dispose()
        {
            ManipulatorManager?.Remove(this);
        }
    }

    /// <summary>The manipulators of one connection.</summary>
    public class ManipulatorManager
    {
        private readonly GraphicsDrawer _graphicsDrawer;
        private readonly HandleInteractor _handleInteractor;
        private readonly List<Manipulator> _manipulators = new List<Manipulator>();

        public ManipulatorManager(GraphicsDrawer graphicsDrawer, HandleInteractor handleInteractor)
        {
            _graphicsDrawer = graphicsDrawer;
            _handleInteractor = handleInteractor;
        }

        /// <summary>The attached manipulators, in the order they were attached.</summary>
        public IReadOnlyList<Manipulator> Manipulators => _manipulators;

        public void Attach(Manipulator manipulator)
        {
            _manipulators.Add(manipulator);
            manipulator.Attach(this, _handleInteractor, _graphicsDrawer.OpenContext());
        }

        internal void Remove(Manipulator manipulator)
        {
            if (_manipulators.Remove(manipulator))
            {
                manipulator.Detach();
            }
        }

        /// <summary>Detaches every manipulator: what they drew and their handles go.</summary>
        public void Clear()
        {
            foreach (var manipulator in _manipulators)
            {
                manipulator.Detach();
            }

            _manipulators.Clear();
        }
    }

    public static class ManipulatorFactory
    {
        /// <summary>A dimension between two points, offset in the direction; attached to the manager.</summary>
        public static LinearDimensionManipulator CreateLinearDimensionManipulator(ManipulatorManager manager, object owner,
            Vector3 startPoint, Vector3 endPoint, UnitVector3 direction)
        {
            var manipulator = new LinearDimensionManipulator(new Segment3(startPoint, endPoint));
            manager.Attach(manipulator);
            return manipulator;
        }

        /// <summary>A dimension along the segment, offset in the direction; attached to the manager.</summary>
        public static DimensionManipulator CreateDimensionManipulator(ManipulatorManager manager, object owner,
            Segment3 segment, UnitVector3 direction)
        {
            var manipulator = new DimensionManipulator(segment);
            manager.Attach(manipulator);
            return manipulator;
        }
    }

    /// <summary>A dimension the user can type or drag: its measure is the length of its segment.</summary>
    public abstract class DimensionManipulatorBase : Manipulator
    {
        protected DimensionManipulatorBase(Segment3 segment)
        {
            StartPoint = new DimensionPoint(segment.NegativeEnd);
            EndPoint = new DimensionPoint(segment.PositiveEnd);
        }

        public event Action<DimensionManipulatorBase> MeasureChanged;

        public object Tag { get; set; }

        public DimensionPoint StartPoint { get; }

        public DimensionPoint EndPoint { get; }

        public Segment3 Segment => new Segment3(StartPoint.Location, EndPoint.Location);

        public double Dimension => Segment.Length();

        public DimensionConfiguration Configuration { get; } = new DimensionConfiguration();

        public double MinOffset { get; set; }

        public double MaxOffset { get; set; }

        public double MaxOffsetThreshold { get; set; }

        public DimensionInputDirection InputDirection { get; set; }

        public DimensionInputDirection VisibleInputDirection { get; set; }

        /// <summary>
        /// The user types a new measure: the end point moves along the dimension (the start point
        /// when only it is enabled) and MeasureChanged is raised.
        /// </summary>
        public void ChangeMeasure(double measure)
        {
            var direction = Segment.Direction;
            if (EndPoint.Enabled || !StartPoint.Enabled)
            {
                EndPoint.Location = StartPoint.Location + measure * direction;
            }
            else
            {
                StartPoint.Location = EndPoint.Location - measure * direction;
            }

            MeasureChanged?.Invoke(this);
        }
    }

    public class LinearDimensionManipulator : DimensionManipulatorBase
    {
        public LinearDimensionManipulator(Segment3 segment) : base(segment)
        {
        }
    }

    public class DimensionManipulator : DimensionManipulatorBase
    {
        public DimensionManipulator(Segment3 segment) : base(segment)
        {
        }
    }

    public class DimensionPoint
    {
        public DimensionPoint(Vector3 location)
        {
            Location = location;
        }

        public Vector3 Location { get; set; }

        public bool Enabled { get; set; } = true;

        public static implicit operator Vector3(DimensionPoint point) => point.Location;
    }

    public class DimensionConfiguration
    {
        public SnapStepType SnapStep { get; set; }
    }
}
