// Stand-in for Tekla.Structures.Model (the model of the Tekla Structures host): see README.
// An in-memory model: objects are kept in global coordinates and read back in the current work
// plane. The model folder comes from the environment variable TEKLA_MODEL_PATH (default: a folder
// under the temporary folder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures
{
    public class Identifier
    {
        public Identifier()
        {
        }

        public Identifier(int id)
        {
            ID = id;
            GUID = Model.ModelStore.Objects.TryGetValue(id, out var stored) ? stored.Identifier.GUID : Guid.Empty;
        }

        public Identifier(Guid guid)
        {
            GUID = guid;
            ID = Model.ModelStore.Objects.Values.FirstOrDefault(o => o.Identifier.GUID == guid)?.Identifier.ID ?? 0;
        }

        public Identifier(string guid) : this(Guid.TryParse(guid, out var parsed) ? parsed : Guid.Empty)
        {
        }

        public int ID { get; set; }

        public Guid GUID { get; set; } = Guid.Empty;

        public bool IsValid() => ID > 0;
    }

    /// <summary>Base of the host's enumerators (model objects, drawings, solids, catalogs): a list read one item at a time.</summary>
    public class Enumerator<T>
    {
        private readonly List<T> _items;
        private int _index = -1;

        internal Enumerator(IEnumerable<T> items)
        {
            _items = items.ToList();
        }

        public T Current => _index >= 0 && _index < _items.Count ? _items[_index] : default;

        public bool MoveNext() => ++_index < _items.Count;

        public void Reset() => _index = -1;
    }
}

namespace Tekla.Structures.Model
{
    /// <summary>The in-memory model shared by every <see cref="Model"/> instance.</summary>
    internal static class ModelStore
    {
        internal static readonly Dictionary<int, ModelObject> Objects = new Dictionary<int, ModelObject>();
        internal static int NextId = 1000;
        internal static TransformationPlane Plane = new TransformationPlane();
        internal static readonly List<Phase> Phases = new List<Phase> { new Phase(1, "Phase 1", "", 0) };
        internal static readonly Stack<BaseComponent> Running = new Stack<BaseComponent>();

        /// <summary>Per component: the types and identifiers of what its last run inserted, in order.</summary>
        internal static readonly Dictionary<int, List<(Type Type, Identifier Identifier)>> Inserted = new Dictionary<int, List<(Type, Identifier)>>();
        internal static readonly Dictionary<int, List<(Type Type, Identifier Identifier)>> InsertedBefore = new Dictionary<int, List<(Type, Identifier)>>();

        internal static Matrix ToGlobal => MatrixFactory.FromCoordinateSystem(Plane.CoordinateSystem);

        internal static Matrix ToLocal => MatrixFactory.ToCoordinateSystem(Plane.CoordinateSystem);

        internal static IEnumerable<ModelObject> All => Objects.Values.OrderBy(o => o.Identifier.ID).ToList();

        /// <summary>A copy of the stored object in the current work plane.</summary>
        internal static ModelObject Read(int id)
        {
            if (!Objects.TryGetValue(id, out var stored))
            {
                return null;
            }

            var copy = stored.Clone();
            copy.Transform(ToLocal);
            return copy;
        }

        /// <summary>The stored objects that match, in the order of their identifiers, each read as <see cref="Read"/> reads it.</summary>
        internal static ModelObjectEnumerator ReadAll(Func<ModelObject, bool> match) =>
            new ModelObjectEnumerator(All.Where(match).Select(o => Read(o.Identifier.ID)));

        /// <summary>
        /// The identifier of the object of <paramref name="type"/> that the component's previous run inserted at the same place in
        /// its order of insertion (per type), else <paramref name="fresh"/>.
        /// </summary>
        internal static Identifier Keep(int componentId, Type type, Identifier fresh)
        {
            var inserted = Inserted[componentId];
            var kept = InsertedBefore[componentId].Where(i => i.Type == type).Select(i => i.Identifier)
                .ElementAtOrDefault(inserted.Count(i => i.Type == type)) ?? fresh;
            inserted.Add((type, kept));
            return new Identifier { ID = kept.ID, GUID = kept.GUID };
        }

        internal static void Write(ModelObject local)
        {
            var copy = local.Clone();
            copy.Transform(ToGlobal);
            Objects[local.Identifier.ID] = copy;
        }

        /// <summary>Copies every field of <paramref name="source"/> into <paramref name="target"/> of the same type.</summary>
        internal static void CopyFields(object source, object target)
        {
            for (var type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(target, field.GetValue(source));
                }
            }
        }
    }

    public class ModelInfo
    {
        public string ModelPath { get; set; }
    }

    public class Model
    {
        /// <summary>
        /// Always true in this stub, whereas the host returns false when no running Tekla
        /// Structures model can be reached.
        /// </summary>
        public bool GetConnectionStatus() => true;

        public ModelInfo GetInfo()
        {
            var path = Environment.GetEnvironmentVariable("TEKLA_MODEL_PATH") ?? Path.Combine(Path.GetTempPath(), "TeklaModel");
            // Creating the attributes folder is a side effect of this stub only; the host just
            // reports the folder of the model that is open.
            Directory.CreateDirectory(Path.Combine(path, "attributes"));
            return new ModelInfo { ModelPath = path };
        }

        /// <summary>
        /// Nothing is committed or redrawn here, because every insert and modify is already held in
        /// ModelStore; the host returns false when the commit fails.
        /// </summary>
        public bool CommitChanges() => true;

        /// <summary>
        /// The undo name is ignored in this stub, whereas the host uses it as the name of the undo
        /// step.
        /// </summary>
        public bool CommitChanges(string undoName) => true;

        public WorkPlaneHandler GetWorkPlaneHandler() => new WorkPlaneHandler();

        public ModelObject SelectModelObject(Identifier identifier) => ModelStore.Read(identifier.ID) ??
            (identifier.GUID != Guid.Empty ? ModelStore.Read(new Identifier(identifier.GUID).ID) : null);

        public PhaseCollection GetPhases() => new PhaseCollection(ModelStore.Phases);

        public ModelSelector GetModelObjectSelector() => new ModelSelector();
    }

    /// <summary>Selects objects of the whole model by their type.</summary>
    public class ModelSelector
    {
        /// <summary>The objects of the given kind (the assemblies, the only kind asked for).</summary>
        public ModelObjectEnumerator GetAllObjectsWithType(ModelObject.ModelObjectEnum type) => GetAllObjectsWithType(new[] { typeof(Assembly) });

        /// <summary>The objects of the given types (or types derived from them).</summary>
        public ModelObjectEnumerator GetAllObjectsWithType(Type[] types) => ModelStore.ReadAll(o => types.Any(t => t.IsInstanceOfType(o)));
    }

    public class ModelObjectEnumerator : Enumerator<ModelObject>, IEnumerator, IEnumerable
    {
        public ModelObjectEnumerator(IEnumerable<ModelObject> items) : base(items)
        {
        }

        /// <summary>Whether objects are read all at once (they always are here).</summary>
        public static bool AutoFetch { get; set; }

        object IEnumerator.Current => Current;

        public IEnumerator GetEnumerator() => this;
    }

    /// <summary>A work plane: its coordinate system in global coordinates.</summary>
    public class TransformationPlane
    {
        public TransformationPlane() : this(new CoordinateSystem())
        {
        }

        public TransformationPlane(CoordinateSystem coordinateSystem)
        {
            CoordinateSystem = coordinateSystem;
        }

        internal CoordinateSystem CoordinateSystem { get; }
    }

    public class WorkPlaneHandler
    {
        public TransformationPlane GetCurrentTransformationPlane() => ModelStore.Plane;

        public bool SetCurrentTransformationPlane(TransformationPlane plane)
        {
            ModelStore.Plane = plane;
            return true;
        }
    }

    public class Phase
    {
        public Phase()
        {
        }

        public Phase(int number) : this(number, string.Empty, string.Empty, 0)
        {
        }

        public Phase(int number, string name, string comment, int isCurrent)
        {
            PhaseNumber = number;
            PhaseName = name;
            PhaseComment = comment;
            IsCurrentPhase = isCurrent;
        }

        public int PhaseNumber { get; set; }

        public string PhaseName { get; set; }

        public string PhaseComment { get; set; }

        public int IsCurrentPhase { get; set; }

        public bool Insert()
        {
            if (ModelStore.Phases.Any(p => p.PhaseNumber == PhaseNumber))
            {
                return false;
            }

            ModelStore.Phases.Add(this);
            return true;
        }
    }

    public class PhaseCollection : IEnumerable
    {
        private readonly List<Phase> _phases;

        internal PhaseCollection(IEnumerable<Phase> phases)
        {
            _phases = phases.ToList();
        }

        public IEnumerator GetEnumerator() => _phases.GetEnumerator();
    }

    /// <summary>Base of everything the model holds.</summary>
    public abstract class ModelObject
    {
        public enum ModelObjectEnum
        {
            ASSEMBLY
        }

        private Dictionary<string, object> _userProperties = new Dictionary<string, object>();
        internal int FatherId;

        public Identifier Identifier { get; set; } = new Identifier();

        internal bool IsInserted => Identifier.ID > 0 && ModelStore.Objects.ContainsKey(Identifier.ID);

        public virtual bool Insert()
        {
            Identifier = new Identifier { ID = ModelStore.NextId++, GUID = Guid.NewGuid() };
            if (ModelStore.Running.Count > 0 && !(this is Assembly))
            {
                FatherId = ModelStore.Running.Peek().Identifier.ID;
                Identifier = ModelStore.Keep(FatherId, GetType(), Identifier);
            }

            OnStore();
            ModelStore.Write(this);
            return true;
        }

        public virtual bool Modify()
        {
            if (!IsInserted)
            {
                return false;
            }

            _userProperties = new Dictionary<string, object>(ModelStore.Objects[Identifier.ID]._userProperties);
            OnStore();
            ModelStore.Write(this);
            return true;
        }

        public virtual bool Select()
        {
            var stored = IsInserted ? ModelStore.Read(Identifier.ID) : null;
            if (stored == null || stored.GetType() != GetType())
            {
                return false;
            }

            ModelStore.CopyFields(stored, this);
            return true;
        }

        public virtual bool Delete()
        {
            if (!IsInserted)
            {
                return false;
            }

            foreach (var dependent in ModelStore.Objects.Values.Where(o => o.FatherId == Identifier.ID || o.DependsOn(Identifier.ID)).ToList())
            {
                dependent.Delete();
            }

            ModelStore.Objects.Remove(Identifier.ID);
            return true;
        }

        /// <summary>The component that created this object, or null.</summary>
        public ModelObject GetFatherComponent() => FatherId > 0 ? ModelStore.Read(FatherId) : null;

        public ModelObjectEnumerator GetChildren() => ModelStore.ReadAll(o => o.FatherId == Identifier.ID && Identifier.ID > 0);

        public virtual CoordinateSystem GetCoordinateSystem() => new CoordinateSystem();

        public bool SetUserProperty(string name, string value) => SetProperty(name, value);

        public bool SetUserProperty(string name, int value) => SetProperty(name, value);

        public bool SetUserProperty(string name, double value) => SetProperty(name, value);

        public bool GetUserProperty(string name, ref string value) => GetProperty(name, ref value);

        public bool GetUserProperty(string name, ref int value) => GetProperty(name, ref value);

        public bool GetUserProperty(string name, ref double value) => GetProperty(name, ref value);

        public Hashtable GetAllUserProperties() => new Hashtable((IDictionary)new Dictionary<string, object>(Properties));

        public bool GetDynamicStringProperty(string name, ref string value) => GetProperty(name, ref value);

        public bool SetDynamicStringProperty(string name, string value) => SetProperty(name, value);

        /// <summary>Report properties: the object's computed values, then its user properties.</summary>
        public bool GetReportProperty(string name, ref string value) => GetReport(name, ref value);

        public bool GetReportProperty(string name, ref double value) => GetReport(name, ref value);

        public bool GetReportProperty(string name, ref int value) => GetReport(name, ref value);

        internal IDictionary<string, object> Properties =>
            IsInserted ? ModelStore.Objects[Identifier.ID]._userProperties : _userProperties;

        internal virtual object ReportProperty(string name) => null;

        internal virtual bool DependsOn(int id) => false;

        /// <summary>Called before the object is written to the model.</summary>
        internal virtual void OnStore()
        {
        }

        internal virtual void Transform(Matrix matrix)
        {
        }

        internal virtual ModelObject Clone()
        {
            var copy = (ModelObject)MemberwiseClone();
            copy._userProperties = new Dictionary<string, object>(_userProperties);
            copy.Identifier = new Identifier { ID = Identifier.ID, GUID = Identifier.GUID };
            return copy;
        }

        private bool SetProperty(string name, object value)
        {
            Properties[name] = value;
            if (!ReferenceEquals(Properties, _userProperties))
            {
                _userProperties[name] = value;
            }

            return true;
        }

        private bool GetReport<T>(string name, ref T value)
        {
            var report = ReportProperty(name);
            if (report == null)
            {
                return GetProperty(name, ref value);
            }

            value = (T)Convert.ChangeType(report, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            return true;
        }

        private bool GetProperty<T>(string name, ref T value)
        {
            if (!Properties.TryGetValue(name, out var stored) || stored == null)
            {
                return false;
            }

            try
            {
                value = (T)Convert.ChangeType(stored, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        internal static Point Move(Matrix matrix, Point point) => point == null ? null : matrix.Transform(point);

        internal static Vector Turn(Matrix matrix, Vector vector)
        {
            if (vector == null)
            {
                return null;
            }

            var origin = matrix.Transform(new Point(0, 0, 0));
            return new Vector(matrix.Transform(vector) - origin);
        }
    }
}
