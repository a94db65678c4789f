using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using TimberFrame.PluginCode.Plugin.ViewModels;

namespace TimberFrame.Example
{
    /// <summary>
    /// Does what Tekla Structures does for the wall plug-in: puts a wall component with its two base
    /// points and outline into a fresh model, stores its settings, runs the plug-in and prints what it
    /// made. Usage: TimberFrame.Example.exe wall.json
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: TimberFrame.Example.exe <wall.json>");
                return 2;
            }

            var input = JObject.Parse(File.ReadAllText(args[0]));
            var modelPath = Path.Combine(Path.GetTempPath(), "TimberFrameExample", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TEKLA_MODEL_PATH", modelPath);

            var component = PlaceWall(input);
            Print(component);
            return 0;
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

        private static void FillFromDefaults(JToken given, JToken defaults)
        {
            if (given is JObject givenObject)
            {
                foreach (var property in givenObject.Properties().ToList())
                {
                    var template = ItemDefaults.TryGetValue(property.Name, out var item) ? JObject.FromObject(item()) : (defaults as JObject)?[property.Name];
                    FillFromDefaults(property.Value, template);
                }
            }
            else if (given is JArray items)
            {
                var template = defaults is JArray list ? list.FirstOrDefault() : defaults;
                for (var i = 0; i < items.Count; i++)
                {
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
