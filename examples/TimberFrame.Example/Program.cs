using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tekla.Common.Geometry;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.ObjectDimensioningModel;
using Tekla.Structures.ObjectDimensioningPluginInterface;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using TimberFrame.PluginCode.DirectModification.Features;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.Plugin.ViewModels;
using Vector3 = Tekla.Common.Geometry.Vector3;

namespace TimberFrame.Example
{
    /// <summary>
    /// Does what Tekla Structures does for the wall plug-in: puts a wall component with its two base
    /// points and outline into a fresh model, stores its settings, runs the plug-in and prints what it
    /// made. Usage: TimberFrame.Example.exe wall.json. With "dimension" before the file it then loads
    /// the dimensioning plug-in through MEF, as the host does for a drawing view, and prints the front
    /// view dimensions of the wall's assembly. Placing the wall by picking, as the wall's create
    /// command does: TimberFrame.Example.exe place x,y,z x,y,z [x,y,z]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var dimension = args.Length == 2 && args[0] == "dimension";
            var place = args.Length is 3 or 4 && args[0] == "place";
            if (args.Length != 1 && !dimension && !place)
            {
                Console.Error.WriteLine("Usage: TimberFrame.Example.exe [dimension] <wall.json> | place x,y,z x,y,z [x,y,z]");
                return 2;
            }

            var modelPath = Path.Combine(Path.GetTempPath(), "TimberFrameExample", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TEKLA_MODEL_PATH", modelPath);

            var component = place
                ? PlaceByPicking(args.Skip(1).Select(a => a.Split(',').Select(c => double.Parse(c, CultureInfo.InvariantCulture)).ToArray())
                    .Select(c => new Vector3(c[0], c[1], c[2])).ToList())
                : PlaceWall(JObject.Parse(File.ReadAllText(args[args.Length - 1])));
            if (component == null)
            {
                Console.Error.WriteLine("No wall was placed.");
                return 1;
            }

            if (dimension)
            {
                PrintDimensions(DimensionFrontView(component));
                return 0;
            }

            Print(component);
            return 0;
        }

        /// <summary>The front view of the wall's assembly: X along its main part, Y up, Z towards the viewer.</summary>
        public static ObjectDimensioningModel DimensionFrontView(Component wall)
        {
            var assembly = wall.GetChildren().Cast<ModelObject>().OfType<Part>().First().GetAssembly();
            var mainPart = (Beam)assembly.GetMainPart();
            var axisX = (mainPart.EndPoint - mainPart.StartPoint).ToVector3().GetNormal();
            var plane = new AffineTransform3(axisX, UnitVector3.UnitZ, axisX.Cross(UnitVector3.UnitZ).GetNormal(), mainPart.StartPoint.ToVector3());
            var rule = new ObjectProjectionRule();
            rule.Planes.Add(new ObjectProjectionPlane(plane));
            return Dimension(assembly.Identifier.ID, rule);
        }

        /// <summary>
        /// Finds the dimensioning plug-ins exported in TimberDimensions.dll next to this program (the
        /// host's plug-in folder) and asks the timber frame one for the object's dimensions.
        /// </summary>
        public static ObjectDimensioningModel Dimension(int objectId, ObjectProjectionRule rule)
        {
            using (var catalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "TimberDimensions.dll"))
            using (var container = new CompositionContainer(catalog))
            {
                var plugin = container.GetExports<IObjectDimensioningPlugin, IDictionary<string, object>>()
                    .First(e => Equals(e.Metadata["DimensioningType"], "TekniqTimberFrameDimension")).Value;
                return plugin.CreateObjectDimensioningModel(objectId, rule, "front view");
            }
        }

        private static void PrintDimensions(ObjectDimensioningModel model)
        {
            foreach (var group in model?.DimensionedPlanes.SelectMany(p => p.DimensionsInPlane) ?? Enumerable.Empty<DimensionGroup>())
            {
                foreach (var set in group.DimensionSets)
                {
                    Console.WriteLine($"Dimension set '{set.PresentationAttributes}' towards {group.Direction}");
                    foreach (var dimension in set.Dimensions)
                    {
                        var (start, end) = (dimension.Start.Point, dimension.End.Point);
                        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "    ({0:0.#}, {1:0.#}) - ({2:0.#}, {3:0.#}): {4:0.#}",
                            start.X, start.Y, end.X, end.Y, start.DistanceTo(end)));
                    }
                }
            }
        }

        /// <summary>
        /// The host's part of the wall's create command: activates CreateFeature, picks the points
        /// (a third sets the height), ends a pick of two, and returns the wall that was inserted.
        /// </summary>
        public static Component PlaceByPicking(IList<Vector3> picks, FeatureConnection connection = null)
        {
            connection ??= new FeatureConnection();
            new CreateFeature().Activate(new FeatureActivationEventArgs(connection));
            foreach (var pick in picks)
            {
                connection.Picker.Pick(pick);
            }

            if (picks.Count == 2)
            {
                connection.Picker.End();
            }

            return PartTracker.GetMainPart()?.GetFatherComponent() as Component;
        }

        /// <summary>Inserts the wall, stores its settings (the code's defaults where the input is silent) and runs it again.</summary>
        public static Component PlaceWall(JObject input)
        {
            var component = new Component { Name = "Britemex_Timber_Frame", Number = BaseComponent.PLUGIN_OBJECT_NUMBER };
            var inputs = new ComponentInput();
            var basePoints = ToPoints(input["basePoints"]);
            inputs.AddTwoInputPositions(basePoints[0], basePoints[1]);
            inputs.AddInputPolygon(new Polygon { Points = new ArrayList(ToPoints(input["outline"])) });
            component.SetComponentInput(inputs);
            component.Insert();
            component.UpdateDatabase(Settings(input["settings"] as JObject));
            component.Modify();
            return component;
        }

        /// <summary>The item a list of the settings starts a new entry from, as the settings window adds one.</summary>
        private static readonly Dictionary<string, Func<object>> ItemDefaults = new Dictionary<string, Func<object>>
        {
            ["Openings"] = Opening.GetDefault,
            ["RandomParts"] = RandomBeamQ.GetDefault,
            ["RandomContours"] = RandomContourQ.GetDefault,
            ["RandomPolyParts"] = RandomPolyBeamQ.GetDefault,
            ["CutOperations"] = CutOperation.GetDefault,
            ["AnchorLines"] = AnchorLine.GetDefault,
            ["Details"] = Detail.GetDefault,
            ["DetailLines"] = DetailLine.GetDefault,
            ["ElectraGroups"] = ElectraMainGroup.GetDefault,
            ["ElectraRandomTubes"] = ElectraRandomTubeQ.GetDefault,
        };

        /// <summary>
        /// The default view model with the given settings merged in. An item of a list starts from
        /// the default list's first item, or from the default item of its kind (an opening from the
        /// default opening, a random part from the default random part, …).
        /// </summary>
        public static JObject Settings(JObject settings)
        {
            var viewModel = new MainWindowViewModel();
            viewModel.Validate();
            var merged = JObject.FromObject(viewModel);
            if (settings != null)
            {
                FillFromDefaults(settings, merged);
                merged.Merge(settings, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
            }

            return merged;
        }

        private static void FillFromDefaults(JToken given, JToken defaults, Func<object> newItem = null)
        {
            if (given is JObject givenObject)
            {
                foreach (var property in givenObject.Properties().ToList())
                {
                    ItemDefaults.TryGetValue(property.Name, out var item);
                    FillFromDefaults(property.Value, (defaults as JObject)?[property.Name], item);
                }
            }
            else if (given is JArray items)
            {
                for (var i = 0; i < items.Count; i++)
                {
                    // Each entry starts from its own default item (its own GUID), as the settings window adds one.
                    var template = newItem != null ? JObject.FromObject(newItem()) : defaults is JArray list ? list.FirstOrDefault() : defaults;
                    if (items[i] is JObject item && template is JObject)
                    {
                        FillFromDefaults(item, template);
                        var filled = (JObject)template.DeepClone();
                        filled.Merge(item, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                        items[i] = filled;
                    }
                }
            }
        }

        private static Point[] ToPoints(JToken points) =>
            points.Select(p => new Point((double)p[0], (double)p[1], (double)p[2])).ToArray();

        private static void Print(Component component)
        {
            var assemblies = new List<Assembly>();
            var children = component.GetChildren();
            while (children.MoveNext())
            {
                var modelObject = children.Current;
                PrintObject(modelObject, Describe(modelObject));
                if (modelObject is Part part && part.GetAssembly() is Assembly assembly && assemblies.All(a => a.Identifier.ID != assembly.Identifier.ID))
                {
                    assemblies.Add(assembly);
                }
            }

            // The assemblies the parts went into, with their own UDAs (areas, phase, …).
            foreach (var assembly in assemblies)
            {
                PrintObject(assembly, $" {assembly.Name}");
            }
        }

        private static void PrintObject(ModelObject modelObject, string description)
        {
            Console.WriteLine($"{modelObject.GetType().Name} {modelObject.Identifier.ID}{description}");
            var properties = modelObject.GetAllUserProperties();
            foreach (var key in properties.Keys.Cast<string>().OrderBy(k => k))
            {
                Console.WriteLine($"    {key} = {Convert.ToString(properties[key], CultureInfo.InvariantCulture)}");
            }
        }

        private static string Describe(ModelObject modelObject)
        {
            switch (modelObject)
            {
                case Part part:
                    var assembly = part.GetAssembly();
                    return $" {part.Name} {part.Profile.ProfileString} {part.Material.MaterialString} class {part.Class}" +
                           $" [{string.Join(" ", part.GetCenterLine(false).Cast<Point>())}]" +
                           $" assembly {assembly?.Name}({assembly?.Identifier.ID})";
                case BooleanPart booleanPart:
                    return $" cuts {booleanPart.Father?.Identifier.ID} with {booleanPart.OperativePart?.Identifier.ID}";
                case Fitting fitting:
                    return $" fits {fitting.Father?.Identifier.ID} at {fitting.Plane.Origin}";
                case CutPlane cutPlane:
                    return $" cuts {cutPlane.Father?.Identifier.ID} at {cutPlane.Plane.Origin}";
                default:
                    return string.Empty;
            }
        }
    }
}
