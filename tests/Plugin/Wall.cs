using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TimberFrame.Tests.Plugin
{
    /// <summary>A wall placed by the example host: the component and what its plug-in made.</summary>
    public class Wall
    {
        public Wall(string json)
        {
            Environment.SetEnvironmentVariable("TEKLA_MODEL_PATH", Path.Combine(Path.GetTempPath(), "TimberFrameTests", Guid.NewGuid().ToString("N")));
            Component = Program.PlaceWall(JObject.Parse(json));
            Objects = Children(Component);
        }

        /// <summary>A wall already in the model (its objects as they are now).</summary>
        public Wall(Component component)
        {
            Component = component;
            Objects = Children(component);
        }

        public Component Component { get; }

        public List<ModelObject> Objects { get; }

        private static List<ModelObject> Children(Component component) => component.GetChildren().Cast<ModelObject>().ToList();

        public List<Beam> Beams(string name) => Objects.OfType<Beam>().Where(b => b.Name == name).ToList();

        public static string Rectangle(double length, double height, string settings = "{}") =>
            $"{{\"basePoints\": [[0,0,0],[{length},0,0]], \"outline\": [[0,0,0],[{length},0,0],[{length},0,{height}],[0,0,{height}]], \"settings\": {settings}}}";

        /// <summary>A rectangular wall, 2700 high, placed with these general settings.</summary>
        public static Wall General(string general, double length = 6000) =>
            new Wall(Rectangle(length, 2700, $"{{\"General\": {general}}}"));

        /// <summary>A point in the wall's plane as settings JSON.</summary>
        public static string Vector(double x, double z) => $"{{\"X\": {x}, \"Y\": 0, \"Z\": {z}}}";

        /// <summary>The part's centre line, rounded to 0.1.</summary>
        public static List<Point> Line(Part part) =>
            part.GetCenterLine(false).Cast<Point>().Select(p => new Point(Math.Round(p.X, 1), Math.Round(p.Y, 1), Math.Round(p.Z, 1))).ToList();

        /// <summary>The x of each full-height stud between the start and end studs, left to right.</summary>
        public List<double> StudPositions(double height) => Beams("STIJL")
            .Where(b => Math.Abs(Math.Abs(b.EndPoint.Z - b.StartPoint.Z) - (height - 76)) < 1)
            .Select(b => Math.Round(((Point)b.GetCenterLine(false)[0]).X, 1))
            .OrderBy(x => x)
            .ToList();
    }
}
