// Stand-in for Tekla.Structures.Model parts (the Tekla Structures host): see README.
// Beams, poly beams, contour plates and breps with their position, profile and material; solids
// are boxes of the profile ("h*b", "PLt*b", "PLt", "t", "Dd") along the part, or prisms of the contour
// less the contour plates and beams that cut it through its thickness.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Clipper2Lib;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public class Profile
    {
        public string ProfileString { get; set; } = string.Empty;

        /// <summary>Height and width of the profile's section (0 when the string has no size).</summary>
        internal (double height, double width) Size
        {
            get
            {
                var numbers = Regex.Matches(ProfileString ?? string.Empty, @"\d+(?:\.\d+)?")
                    .Cast<Match>().Select(m => double.Parse(m.Value, CultureInfo.InvariantCulture)).ToList();
                if (numbers.Count == 0)
                {
                    return (0, 0);
                }

                if (ProfileString.TrimStart().StartsWith("D", StringComparison.OrdinalIgnoreCase))
                {
                    return (numbers[0], numbers[0]);
                }

                return (numbers[0], numbers.Count > 1 ? numbers[1] : numbers[0]);
            }
        }
    }

    public class Material
    {
        public string MaterialString { get; set; } = string.Empty;
    }

    public class NumberingSeries
    {
        public NumberingSeries()
        {
        }

        public NumberingSeries(string prefix, int startNumber)
        {
            Prefix = prefix;
            StartNumber = startNumber;
        }

        public string Prefix { get; set; } = string.Empty;

        public int StartNumber { get; set; } = 1;
    }

    public class Offset
    {
        public double Dx { get; set; }

        public double Dy { get; set; }

        public double Dz { get; set; }
    }

    public class Position
    {
        public enum PlaneEnum
        {
            MIDDLE,
            LEFT,
            RIGHT
        }

        public enum DepthEnum
        {
            MIDDLE,
            FRONT,
            BEHIND
        }

        public enum RotationEnum
        {
            FRONT,
            TOP,
            BACK,
            BELOW
        }

        public PlaneEnum Plane { get; set; }

        public double PlaneOffset { get; set; }

        public DepthEnum Depth { get; set; }

        public double DepthOffset { get; set; }

        public RotationEnum Rotation { get; set; }

        public double RotationOffset { get; set; }
    }

    public class Chamfer
    {
        public enum ChamferTypeEnum
        {
            CHAMFER_NONE,
            CHAMFER_LINE,
            CHAMFER_ROUNDING,
            CHAMFER_ARC,
            CHAMFER_ARC_POINT,
            CHAMFER_SQUARE,
            CHAMFER_SQUARE_PARALLEL,
            CHAMFER_LINE_AND_ARC
        }

        public ChamferTypeEnum Type { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double DZ1 { get; set; }

        public double DZ2 { get; set; }
    }

    public class ContourPoint : Point
    {
        public ContourPoint(Point point, Chamfer chamfer) : base(point)
        {
            Chamfer = chamfer ?? new Chamfer();
        }

        public Chamfer Chamfer { get; set; } = new Chamfer();
    }

    public class Contour
    {
        public ArrayList ContourPoints { get; set; } = new ArrayList();
    }

    public class Polygon
    {
        public ArrayList Points { get; set; } = new ArrayList();
    }

    public abstract class Part : ModelObject
    {
        public enum CastUnitTypeEnum
        {
            PRECAST,
            CAST_IN_PLACE
        }

        // The work plane axes at the time of storing, used to orient the section of vertical parts.
        internal Vector RefAxisY = new Vector(0, 1, 0);
        internal Vector RefAxisZ = new Vector(0, 0, 1);

        public string Name { get; set; } = string.Empty;

        public Profile Profile { get; set; } = new Profile();

        public Material Material { get; set; } = new Material();

        public string Class { get; set; } = "1";

        public string Finish { get; set; } = string.Empty;

        public Position Position { get; set; } = new Position();

        public NumberingSeries PartNumber { get; set; } = new NumberingSeries();

        public NumberingSeries AssemblyNumber { get; set; } = new NumberingSeries();

        public CastUnitTypeEnum CastUnitType { get; set; }

        public Assembly GetAssembly()
        {
            var assembly = ModelStore.Objects.Values.OfType<Assembly>().FirstOrDefault(a => a.Contains(Identifier.ID));
            return assembly == null ? null : (Assembly)ModelStore.Read(assembly.Identifier.ID);
        }

        /// <summary>Inserts the part in an assembly of its own, named after it.</summary>
        public override bool Insert()
        {
            if (!base.Insert())
            {
                return false;
            }

            var assembly = new Assembly { Name = Name, AssemblyNumber = new NumberingSeries(AssemblyNumber.Prefix, AssemblyNumber.StartNumber) };
            assembly.SetMainPart(this);
            return assembly.Insert();
        }

        /// <summary>The booleans, cut planes and fittings whose father is this part.</summary>
        public ModelObjectEnumerator GetBooleans() => ModelStore.ReadAll(o => o is Boolean b && b.FatherIdentifier == Identifier.ID);

        public Solid GetSolid() => GetSolid(Solid.SolidCreationTypeEnum.NORMAL);

        /// <summary>
        /// The creation type is ignored in this stub, so a raw or fitted solid is the same as a
        /// normal one, built from boxes or prisms instead of the profile's real section.
        /// </summary>
        public Solid GetSolid(Solid.SolidCreationTypeEnum type) => new Solid(Current().SolidFaces());

        /// <summary>
        /// The flag is ignored in this stub, whereas the host includes cuts and fittings in the
        /// center line only when it is true.
        /// </summary>
        public ArrayList GetCenterLine(bool withCutsFittings) => new ArrayList(Current().CenterLine());

        public bool GetPhase(out Phase phase)
        {
            var number = 0;
            GetUserProperty("PHASE", ref number);
            phase = ModelStore.Phases.FirstOrDefault(p => p.PhaseNumber == number) ?? ModelStore.Phases[0];
            return true;
        }

        public bool SetPhase(Phase phase) => SetUserProperty("PHASE", phase.PhaseNumber);

        internal override void OnStore()
        {
            RefAxisY = new Vector(0, 1, 0);
            RefAxisZ = new Vector(0, 0, 1);
        }

        internal override void Transform(Matrix matrix)
        {
            RefAxisY = Turn(matrix, RefAxisY);
            RefAxisZ = Turn(matrix, RefAxisZ);
        }

        internal override ModelObject Clone()
        {
            var copy = (Part)base.Clone();
            copy.Profile = new Profile { ProfileString = Profile.ProfileString };
            copy.Material = new Material { MaterialString = Material.MaterialString };
            copy.Position = (Position)CloneObject(Position);
            copy.PartNumber = new NumberingSeries(PartNumber.Prefix, PartNumber.StartNumber);
            copy.AssemblyNumber = new NumberingSeries(AssemblyNumber.Prefix, AssemblyNumber.StartNumber);
            copy.RefAxisY = new Vector(RefAxisY);
            copy.RefAxisZ = new Vector(RefAxisZ);
            return copy;
        }

        internal override object ReportProperty(string name)
        {
            switch (name)
            {
                // Only these four report properties are computed in this stub; any other name
                // falls back to the user properties, whereas the host computes many more.
                case "HEIGHT": return Profile.Size.height;
                case "WIDTH": return Profile.Size.width;
                case "PART_POS": return PartNumber.Prefix + PartNumber.StartNumber;
                case "BOTTOM_LEVEL_GLOBAL_UNFORMATTED":
                    return ((Part)ModelStore.Objects[Identifier.ID]).SolidFaces().SelectMany(f => f[0]).Min(p => p.Z);
                default: return null;
            }
        }

        internal abstract List<Point> CenterLine();

        internal abstract List<List<List<Point>>> SolidFaces();

        /// <summary>This part as the model holds it, in the current work plane.</summary>
        private Part Current() => IsInserted ? (Part)ModelStore.Read(Identifier.ID) : this;

        internal static object CloneObject(object source)
        {
            var copy = Activator.CreateInstance(source.GetType());
            ModelStore.CopyFields(source, copy);
            return copy;
        }

        /// <summary>
        /// The section corners of a member from <paramref name="start"/> to <paramref name="end"/>,
        /// in the part's y/z axes, after rotation and position.
        /// </summary>
        internal (Vector x, Vector y, Vector z, double y0, double y1, double z0, double z1) Section(Point start, Point end)
        {
            var x = end - start;
            x.Normalize();
            var y = RefAxisZ.Cross(x);
            if (y.GetLength() < 1e-9)
            {
                y = new Vector(RefAxisY);
            }

            y.Normalize();
            var z = x.Cross(y);
            var (h, b) = Profile.Size;
            // RotationOffset is never read here, so the section only takes the quarter turns of
            // the rotation enum; the host also turns the section by that angle about the part's
            // axis.
            var rotated = Position.Rotation == Position.RotationEnum.TOP || Position.Rotation == Position.RotationEnum.BELOW;
            var extentY = rotated ? b : h;
            var extentZ = rotated ? h : b;
            double y0 = Position.Plane == Position.PlaneEnum.LEFT ? 0 : Position.Plane == Position.PlaneEnum.RIGHT ? -extentY : -extentY / 2;
            double z0 = Position.Depth == Position.DepthEnum.FRONT ? 0 : Position.Depth == Position.DepthEnum.BEHIND ? -extentZ : -extentZ / 2;
            y0 += Position.PlaneOffset;
            z0 += Position.DepthOffset;
            return (x, y, z, y0, y0 + extentY, z0, z0 + extentZ);
        }

        /// <summary>The six faces of the box of the section along start-end; each face is its outer loop.</summary>
        internal List<List<List<Point>>> Box(Point start, Point end)
        {
            var (_, y, z, y0, y1, z0, z1) = Section(start, end);
            Point At(Point p, double dy, double dz) => p + y * dy + z * dz;
            var s = new[] { At(start, y0, z0), At(start, y1, z0), At(start, y1, z1), At(start, y0, z1) };
            var e = new[] { At(end, y0, z0), At(end, y1, z0), At(end, y1, z1), At(end, y0, z1) };
            var faces = new List<List<List<Point>>>
            {
                Loop(s[3], s[2], s[1], s[0]),
                Loop(e[0], e[1], e[2], e[3])
            };
            for (var i = 0; i < 4; i++)
            {
                var j = (i + 1) % 4;
                faces.Add(Loop(s[i], s[j], e[j], e[i]));
            }

            return faces;
        }

        internal static List<List<Point>> Loop(params Point[] points) => new List<List<Point>> { points.ToList() };
    }

    public class Beam : Part
    {
        public Beam(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point StartPoint { get; set; } = new Point();

        public Point EndPoint { get; set; } = new Point();

        public Offset StartPointOffset { get; set; } = new Offset();

        public Offset EndPointOffset { get; set; } = new Offset();

        /// <summary>The label is not kept: nothing reads it back.</summary>
        public bool SetLabel(string label) => true;

        /// <summary>
        /// Origin at the start point, X along the beam, Y along the profile's height: the section's
        /// y for FRONT (Z up for a beam that does not stand upright), turned about X by the rotation.
        /// </summary>
        public override CoordinateSystem GetCoordinateSystem()
        {
            var (x, y, z, _, _, _, _) = Section(StartPoint, EndPoint);
            var height = Position.Rotation == Position.RotationEnum.TOP ? z
                : Position.Rotation == Position.RotationEnum.BACK ? -y
                : Position.Rotation == Position.RotationEnum.BELOW ? -z
                : y;
            return new CoordinateSystem(new Point(StartPoint), x, height);
        }

        internal override void Transform(Matrix matrix)
        {
            base.Transform(matrix);
            StartPoint = Move(matrix, StartPoint);
            EndPoint = Move(matrix, EndPoint);
        }

        internal override ModelObject Clone()
        {
            var copy = (Beam)base.Clone();
            copy.StartPoint = new Point(StartPoint);
            copy.EndPoint = new Point(EndPoint);
            copy.StartPointOffset = (Offset)CloneObject(StartPointOffset);
            copy.EndPointOffset = (Offset)CloneObject(EndPointOffset);
            return copy;
        }

        /// <summary>The model's identifier number of the beam.</summary>
        public int ObjectId => Identifier.ID;

        /// <summary>The width of the beam's profile.</summary>
        public double Width => Profile.Size.width;

        /// <summary>The length of the beam, from end to end.</summary>
        public double Length => (Ends().end - Ends().start).GetLength();

        internal override List<Point> CenterLine()
        {
            var (start, end) = Ends();
            var (_, y, z, y0, y1, z0, z1) = Section(start, end);
            var middle = y * ((y0 + y1) / 2) + z * ((z0 + z1) / 2);
            return new List<Point> { start + middle, end + middle };
        }

        internal override List<List<List<Point>>> SolidFaces()
        {
            var (start, end) = Ends();
            return Box(start, end);
        }

        /// <summary>The ends with their offsets (Dx along the beam).</summary>
        private (Point start, Point end) Ends()
        {
            var x = EndPoint - StartPoint;
            if (x.GetLength() < 1e-9)
            {
                return (StartPoint, EndPoint);
            }

            x.Normalize();
            var (_, y, z, _, _, _, _) = Section(StartPoint, EndPoint);
            return (StartPoint + x * StartPointOffset.Dx + y * StartPointOffset.Dy + z * StartPointOffset.Dz,
                EndPoint + x * EndPointOffset.Dx + y * EndPointOffset.Dy + z * EndPointOffset.Dz);
        }
    }

    /// <summary>A part that follows a contour: a poly beam or a contour plate.</summary>
    public abstract class ContourPart : Part
    {
        public Contour Contour { get; set; } = new Contour();

        public bool AddContourPoint(ContourPoint point)
        {
            Contour.ContourPoints.Add(point);
            return true;
        }

        internal List<Point> Points => Contour.ContourPoints.Cast<Point>().ToList();

        internal override void Transform(Matrix matrix)
        {
            base.Transform(matrix);
            Contour.ContourPoints = new ArrayList(Contour.ContourPoints.Cast<Point>()
                .Select(p => (Point)new ContourPoint(matrix.Transform(p), (p as ContourPoint)?.Chamfer)).ToList());
        }

        internal override ModelObject Clone()
        {
            var copy = (ContourPart)base.Clone();
            copy.Contour = new Contour
            {
                ContourPoints = new ArrayList(Contour.ContourPoints.Cast<Point>().Select(p => (Point)new ContourPoint(p, (p as ContourPoint)?.Chamfer)).ToList())
            };
            return copy;
        }
    }

    public class PolyBeam : ContourPart
    {
        internal override List<Point> CenterLine() => Points;

        internal override List<List<List<Point>>> SolidFaces()
        {
            var points = Points;
            // Each segment is a separate box, so the segments overlap or leave gaps at bends; the
            // host sweeps one continuous profile along the poly beam.
            return points.Zip(points.Skip(1), (a, b) => Box(a, b)).SelectMany(f => f).ToList();
        }
    }

    /// <summary>A plate: the contour, extruded by the profile's thickness along its normal.</summary>
    public class ContourPlate : ContourPart
    {
        public override CoordinateSystem GetCoordinateSystem()
        {
            var points = Points;
            if (points.Count < 2)
            {
                return new CoordinateSystem();
            }

            var n = Normal(points);
            var x = points[1] - points[0];
            x.Normalize();
            return new CoordinateSystem(new Point(points[0]), x, n.Cross(x));
        }

        internal override List<Point> CenterLine()
        {
            var (offset, _) = Thickness();
            return Points.Select(p => p + offset).ToList();
        }

        internal override List<List<List<Point>>> SolidFaces() => SolidFaces(true);

        /// <summary>The prism of each outline (with its holes): its two faces parallel to the plate, then its sides.</summary>
        private List<List<List<Point>>> SolidFaces(bool withCuts)
        {
            // Chamfers on the contour points are ignored here, so every corner stays sharp; the
            // host shapes each corner by its chamfer type and sizes.
            var points = Points;
            if (points.Count < 3)
            {
                return new List<List<List<Point>>>();
            }

            var (middle, half) = Thickness();
            var faces = new List<List<List<Point>>>();
            var outlines = withCuts ? Outlines(points, middle, half) : new List<List<List<Point>>> { new List<List<Point>> { points } };
            foreach (var loops in outlines)
            {
                faces.Add(loops.Select(l => Enumerable.Reverse(l).Select(p => p + (middle - half)).ToList()).ToList());
                faces.Add(loops.Select(l => l.Select(p => p + (middle + half)).ToList()).ToList());
                foreach (var loop in loops)
                {
                    var bottom = loop.Select(p => p + (middle - half)).ToList();
                    var top = loop.Select(p => p + (middle + half)).ToList();
                    for (var i = 0; i < loop.Count; i++)
                    {
                        var j = (i + 1) % loop.Count;
                        faces.Add(Loop(bottom[i], bottom[j], top[j], top[i]));
                    }
                }
            }

            return faces;
        }

        /// <summary>
        /// The contour less the cuts of its booleans whose part, a contour plate or a beam, goes through
        /// the plate's thickness: that part's face parallel to the plate is taken off (Clipper2). Each
        /// outline comes with its holes; without such cuts the contour is the one outline.
        /// </summary>
        private List<List<List<Point>>> Outlines(List<Point> points, Vector middle, Vector half)
        {
            var toPlate = MatrixFactory.ToCoordinateSystem(GetCoordinateSystem());
            var (low, high) = (toPlate.Transform(points[0] + (middle - half)).Z, toPlate.Transform(points[0] + middle + half).Z);
            var cuts = new PathsD();
            foreach (var part in CuttingParts().Where(p => p is Beam || p is ContourPlate))
            {
                var faces = (part is ContourPlate plate ? plate.SolidFaces(false) : part.SolidFaces())
                    .Select(f => f[0].Select(toPlate.Transform).ToList()).ToList();
                var levels = faces.SelectMany(f => f).Select(p => p.Z).ToList();
                var face = faces.FirstOrDefault(f => f.All(p => Math.Abs(p.Z - f[0].Z) < 0.01));
                if (face != null && levels.Min() < low + 0.01 && levels.Max() > high - 0.01)
                {
                    cuts.Add(new PathD(face.Select(p => new PointD(p.X, p.Y))));
                }
            }

            if (cuts.Count == 0)
            {
                return new List<List<List<Point>>> { new List<List<Point>> { points } };
            }

            var tree = new PolyTreeD();
            var contour = new PathD(points.Select(toPlate.Transform).Select(p => new PointD(p.X, p.Y)));
            Clipper.BooleanOp(ClipType.Difference, new PathsD { contour }, cuts, tree, FillRule.NonZero, 2);
            var toModel = MatrixFactory.FromCoordinateSystem(GetCoordinateSystem());
            List<Point> ToModel(PathD path, bool outline) =>
                (Clipper.IsPositive(path) == outline ? path : Enumerable.Reverse(path)).Select(p => toModel.Transform(new Point(p.x, p.y))).ToList();

            // The outlines are the tree's even levels, their holes the odd ones (counter-clockwise about the normal and not).
            var outlines = new List<List<List<Point>>>();
            var level = Enumerable.Range(0, tree.Count).Select(i => tree[i]).ToList();
            while (level.Count > 0)
            {
                var holes = level.SelectMany(o => Enumerable.Range(0, o.Count).Select(i => o[i])).ToList();
                outlines.AddRange(level.Select(o => new[] { ToModel(o.Polygon, true) }
                    .Concat(Enumerable.Range(0, o.Count).Select(i => ToModel(o[i].Polygon, false))).ToList()));
                level = holes.SelectMany(h => Enumerable.Range(0, h.Count).Select(i => h[i])).ToList();
            }

            return outlines;
        }

        /// <summary>The cutting parts of the booleans on this plate, in its coordinates (the stored plate's are global).</summary>
        private IEnumerable<Part> CuttingParts()
        {
            var stored = ModelStore.Objects.TryGetValue(Identifier.ID, out var held) && ReferenceEquals(held, this);
            return ModelStore.Objects.Values.OfType<BooleanPart>().Where(b => b.FatherIdentifier == Identifier.ID).ToList()
                .Select(b => stored ? b.OperativePart : ((BooleanPart)ModelStore.Read(b.Identifier.ID)).OperativePart)
                .Where(p => p != null);
        }

        /// <summary>The shift of the mid-surface and half the thickness, both along the normal.</summary>
        private (Vector middle, Vector half) Thickness()
        {
            var n = Normal(Points);
            var t = Profile.Size.height;
            var start = Position.Depth == Position.DepthEnum.FRONT ? 0 : Position.Depth == Position.DepthEnum.BEHIND ? -t : -t / 2;
            return (n * (start + t / 2 + Position.DepthOffset), n * (t / 2));
        }

        /// <summary>Normal of the contour by Newell's method (counter-clockwise seen from the normal).</summary>
        private static Vector Normal(IList<Point> points) => new BIM.Geometry.Face3(points.ToVector3List()).Normal.ToVector();
    }

    /// <summary>A part of a free shape between two points; its solid is the box of its profile.</summary>
    public class Brep : Part
    {
        public Brep(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point StartPoint { get; set; } = new Point();

        public Point EndPoint { get; set; } = new Point();

        internal override void Transform(Matrix matrix)
        {
            base.Transform(matrix);
            StartPoint = Move(matrix, StartPoint);
            EndPoint = Move(matrix, EndPoint);
        }

        internal override ModelObject Clone()
        {
            var copy = (Brep)base.Clone();
            copy.StartPoint = new Point(StartPoint);
            copy.EndPoint = new Point(EndPoint);
            return copy;
        }

        internal override List<Point> CenterLine() => new List<Point> { StartPoint, EndPoint };

        internal override List<List<List<Point>>> SolidFaces() => Box(StartPoint, EndPoint);
    }
}
