// Stand-in for Tekla.Structures.Model components and Tekla.Structures.Plugins (the Tekla Structures
// host): see README. Inserting or modifying a component runs the plug-in class whose [Plugin] name
// is the component's name, in the global work plane; the objects it inserts become the component's
// children and are replaced on the next run, each taking the identifier (ID and GUID) of the object of its
// type that the previous run inserted at the same place in the order of insertion (new ones get new
// identifiers; old ones not made again are gone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Plugins;

namespace Tekla.Structures.Model
{
    public class InputItem
    {
        public enum InputTypeEnum
        {
            INPUT_1_POINT,
            INPUT_2_POINTS,
            INPUT_POLYGON,
            INPUT_1_OBJECT
        }

        private readonly InputTypeEnum _type;
        private object _data;

        internal InputItem(InputTypeEnum type, object data)
        {
            _type = type;
            _data = data;
        }

        public InputTypeEnum GetInputType() => _type;

        /// <summary>An ArrayList of points.</summary>
        public object GetData() => _data;

        internal InputItem Map(Matrix matrix) =>
            new InputItem(_type, new ArrayList(((ArrayList)_data).Cast<Point>().Select(matrix.Transform).ToList()));
    }

    public class ComponentInput : IEnumerable
    {
        internal List<InputItem> Items = new List<InputItem>();

        public bool AddTwoInputPositions(Point point1, Point point2) =>
            Add(InputItem.InputTypeEnum.INPUT_2_POINTS, new ArrayList { new Point(point1), new Point(point2) });

        public bool AddInputPolygon(Polygon polygon) =>
            Add(InputItem.InputTypeEnum.INPUT_POLYGON, new ArrayList(polygon.Points.Cast<Point>().Select(p => new Point(p)).ToList()));

        public IEnumerator GetEnumerator() => Items.GetEnumerator();

        internal ComponentInput Map(Matrix matrix) => new ComponentInput { Items = Items.Select(i => i.Map(matrix)).ToList() };

        private bool Add(InputItem.InputTypeEnum type, object data)
        {
            Items.Add(new InputItem(type, data));
            return true;
        }
    }

    public abstract class BaseComponent : ModelObject
    {
        public const int PLUGIN_OBJECT_NUMBER = -100000;

        public string Name { get; set; } = string.Empty;

        public int Number { get; set; } = PLUGIN_OBJECT_NUMBER;
    }

    public class Component : BaseComponent
    {
        private ComponentInput _input = new ComponentInput();

        public ComponentInput GetComponentInput() => _input;

        public bool SetComponentInput(ComponentInput input)
        {
            _input = input;
            return true;
        }

        public bool SetPhase(Phase phase) => SetUserProperty("PHASE", phase.PhaseNumber);

        public override bool Insert() => base.Insert() && Run();

        public override bool Modify() => base.Modify() && Run();

        internal override void Transform(Matrix matrix) => _input = _input.Map(matrix);

        /// <summary>Runs the plug-in of this component: its children are replaced by what the run inserts.</summary>
        private bool Run()
        {
            var pluginType = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null).ToArray();
                    }
                })
                .FirstOrDefault(t => typeof(PluginBase).IsAssignableFrom(t) && t.GetCustomAttribute<PluginAttribute>()?.Name == Name);
            if (pluginType == null)
            {
                return true;
            }

            foreach (var child in ModelStore.Objects.Values.Where(o => o.FatherId == Identifier.ID).ToList())
            {
                child.Delete();
            }

            ModelStore.InsertedBefore[Identifier.ID] = ModelStore.Inserted.TryGetValue(Identifier.ID, out var before) ? before : new List<(Type, Identifier)>();
            ModelStore.Inserted[Identifier.ID] = new List<(Type, Identifier)>();
            var stored = (Component)ModelStore.Objects[Identifier.ID];
            var plane = ModelStore.Plane;
            ModelStore.Plane = new TransformationPlane();
            ModelStore.Running.Push(stored);
            try
            {
                var plugin = (PluginBase)Activator.CreateInstance(pluginType);
                plugin.Component = (Component)ModelStore.Read(Identifier.ID);
                var inputs = stored._input.Items.Select(i => new PluginBase.InputDefinition(i.GetData())).ToList();
                return plugin.Run(inputs);
            }
            finally
            {
                ModelStore.Running.Pop();
                ModelStore.Plane = plane;
            }
        }
    }
}

namespace Tekla.Structures.Plugins
{
    using Tekla.Structures.Model;

    /// <summary>Base of a plug-in that the host runs for each of its components.</summary>
    public abstract class PluginBase
    {
        /// <summary>The component being run (set by the host before <see cref="Run"/>).</summary>
        public Component Component { get; internal set; }

        public abstract List<InputDefinition> DefineInput();

        public abstract bool Run(List<InputDefinition> input);

        public class InputDefinition
        {
            private readonly object _input;

            public InputDefinition(object input)
            {
                _input = input;
            }

            public object GetInput() => _input;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginUserInterfaceAttribute : Attribute
    {
        public PluginUserInterfaceAttribute(string description)
        {
        }
    }
}

namespace Tekla.Structures.Model
{
    /// <summary>A custom part (a component that builds one part-like object).</summary>
    public class CustomPart : BaseComponent
    {
    }
}
