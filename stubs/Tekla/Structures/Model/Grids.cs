// Stand-in for Tekla.Structures.Model grids (the Tekla Structures host): see README.
// A grid along the work plane's X and Y axes from its origin; its coordinates are positions from the
// origin separated by spaces ("0 3000 6000"), its labels likewise ("1 2 3", "A B"). Inserting it
// inserts one grid plane (its child) per coordinate.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public class Grid : ModelObject
    {
        // The work plane axes at the time of storing.
        private Vector _axisX = new Vector(1, 0, 0);
        private Vector _axisY = new Vector(0, 1, 0);

        public Point Origin { get; set; } = new Point();

        public string CoordinateX { get; set; } = "0";

        public string CoordinateY { get; set; } = "0";

        public string LabelX { get; set; } = string.Empty;

        public string LabelY { get; set; } = string.Empty;

        public override bool Insert()
        {
            if (!base.Insert())
            {
                return false;
            }

            var x = Values(CoordinateX);
            var y = Values(CoordinateY);
            var labelsX = Labels(LabelX);
            var labelsY = Labels(LabelY);
            var planes = x.Select((v, i) => new GridPlane { Label = Label(labelsX, i), Plane = new Plane { Origin = Origin + new Vector(v, 0, 0), AxisX = new Vector(0, 1, 0), AxisY = new Vector(0, 0, 1) } })
                .Concat(y.Select((v, i) => new GridPlane { Label = Label(labelsY, i), Plane = new Plane { Origin = Origin + new Vector(0, v, 0), AxisX = new Vector(1, 0, 0), AxisY = new Vector(0, 0, 1) } }));
            foreach (var plane in planes)
            {
                plane.FatherId = Identifier.ID;
                plane.Insert();
            }

            return true;
        }

        /// <summary>The grid's lines in the grid's plane: one per X coordinate across the Y range, then one per Y coordinate across the X range.</summary>
        internal IEnumerable<(string Label, Point Start, Point End)> Lines()
        {
            var x = Values(CoordinateX);
            var y = Values(CoordinateY);
            Point At(double dx, double dy) => Origin + _axisX * dx + _axisY * dy;
            return x.Select((v, i) => (Label(Labels(LabelX), i), At(v, y.Min()), At(v, y.Max())))
                .Concat(y.Select((v, i) => (Label(Labels(LabelY), i), At(x.Min(), v), At(x.Max(), v))));
        }

        internal override void OnStore()
        {
            _axisX = new Vector(1, 0, 0);
            _axisY = new Vector(0, 1, 0);
        }

        internal override void Transform(Matrix matrix)
        {
            Origin = Move(matrix, Origin);
            _axisX = Turn(matrix, _axisX);
            _axisY = Turn(matrix, _axisY);
        }

        internal override ModelObject Clone()
        {
            var copy = (Grid)base.Clone();
            copy.Origin = new Point(Origin);
            copy._axisX = new Vector(_axisX);
            copy._axisY = new Vector(_axisY);
            return copy;
        }

        private static List<double> Values(string text) =>
            Labels(text).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).DefaultIfEmpty(0).ToList();

        private static List<string> Labels(string text) =>
            (text ?? string.Empty).Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();

        private static string Label(List<string> labels, int index) => index < labels.Count ? labels[index] : string.Empty;
    }

    /// <summary>One plane of a grid: its plane (axes in the plane) and its label.</summary>
    public class GridPlane : ModelObject
    {
        public Plane Plane { get; set; } = new Plane();

        public string Label { get; set; } = string.Empty;

        internal override void Transform(Matrix matrix)
        {
            Plane = new Plane { Origin = Move(matrix, Plane.Origin), AxisX = Turn(matrix, Plane.AxisX), AxisY = Turn(matrix, Plane.AxisY) };
        }

        internal override ModelObject Clone()
        {
            var copy = (GridPlane)base.Clone();
            copy.Plane = new Plane { Origin = new Point(Plane.Origin), AxisX = new Vector(Plane.AxisX), AxisY = new Vector(Plane.AxisY) };
            return copy;
        }
    }

    public static class PlaneConversions
    {
        /// <summary>The plane through its origin, its normal the cross product of its axes.</summary>
        public static Common.Geometry.Plane3 ToPlane3(this Plane plane) =>
            new Common.Geometry.Plane3(plane.AxisX.Cross(plane.AxisY).ToUnitVector3(), plane.Origin.ToVector3());
    }
}
