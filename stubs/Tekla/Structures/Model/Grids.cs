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
        // The work plane origin at the time of inserting, and its axes at the time of storing.
        private Point _origin = new Point();
        private Vector _axisX = new Vector(1, 0, 0);
        private Vector _axisY = new Vector(0, 1, 0);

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

            var planes = Values(CoordinateX).Select(v => new GridPlane { Plane = new Plane { Origin = _origin + new Vector(v, 0, 0), AxisX = new Vector(0, 1, 0), AxisY = new Vector(0, 0, 1) } })
                .Concat(Values(CoordinateY).Select(v => new GridPlane { Plane = new Plane { Origin = _origin + new Vector(0, v, 0), AxisX = new Vector(1, 0, 0), AxisY = new Vector(0, 0, 1) } }));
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
            Point At(double dx, double dy) => _origin + _axisX * dx + _axisY * dy;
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
            _origin = Move(matrix, _origin);
            _axisX = Turn(matrix, _axisX);
            _axisY = Turn(matrix, _axisY);
        }

        internal override ModelObject Clone()
        {
            var copy = (Grid)base.Clone();
            copy._origin = new Point(_origin);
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

    /// <summary>One plane of a grid (axes in the plane).</summary>
    public class GridPlane : ModelObject
    {
        public Plane Plane { get; set; } = new Plane();

        internal override void Transform(Matrix matrix) => Plane = Plane.Transform(matrix);

        internal override ModelObject Clone()
        {
            var copy = (GridPlane)base.Clone();
            copy.Plane = Plane.Copy();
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
