// Stand-in for Tekla.Structures.Model (the Tekla Structures host): see README.
// Booleans, cut planes and fittings on their father, assemblies, control objects and solids.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    /// <summary>Base of the objects that change their father part.</summary>
    public abstract class Boolean : ModelObject
    {
        internal int FatherIdentifier;

        public ModelObject Father
        {
            get => FatherIdentifier > 0 ? ModelStore.Read(FatherIdentifier) : _father;
            set
            {
                _father = value;
                FatherIdentifier = value?.Identifier.ID ?? 0;
            }
        }

        private ModelObject _father;

        public override bool Insert() => (FatherIdentifier > 0 || _father?.Identifier.ID > 0) && base.Insert();

        internal override void OnStore()
        {
            FatherIdentifier = _father?.Identifier.ID ?? FatherIdentifier;
            _father = null;
        }

        internal override bool DependsOn(int id) => FatherIdentifier == id;
    }

    /// <summary>
    /// A part used as a cut (or an added part) of its father. The boolean keeps its own copy of the
    /// part as it was when the boolean was stored, so the part itself may be deleted afterwards.
    /// </summary>
    public class BooleanPart : Boolean
    {
        public const string BooleanOperativeClassName = "BlOpCl";

        public Part OperativePart { get; set; }

        internal override void Transform(Matrix matrix) => OperativePart?.Transform(matrix);

        internal override ModelObject Clone()
        {
            var copy = (BooleanPart)base.Clone();
            copy.OperativePart = (Part)OperativePart?.Clone();
            return copy;
        }
    }

    public class Plane
    {
        public Point Origin { get; set; } = new Point();

        public Vector AxisX { get; set; } = new Vector(1, 0, 0);

        public Vector AxisY { get; set; } = new Vector(0, 1, 0);

        internal Plane Transform(Matrix matrix) =>
            new Plane { Origin = ModelObject.Move(matrix, Origin), AxisX = ModelObject.Turn(matrix, AxisX), AxisY = ModelObject.Turn(matrix, AxisY) };

        internal Plane Copy() => new Plane { Origin = new Point(Origin), AxisX = new Vector(AxisX), AxisY = new Vector(AxisY) };
    }

    /// <summary>Base of the planes that cut or fit their father.</summary>
    public abstract class PlaneBoolean : Boolean
    {
        public Plane Plane { get; set; } = new Plane();

        internal override void Transform(Matrix matrix) => Plane = Plane.Transform(matrix);

        internal override ModelObject Clone()
        {
            var copy = (PlaneBoolean)base.Clone();
            copy.Plane = Plane.Copy();
            return copy;
        }
    }

    public class CutPlane : PlaneBoolean
    {
    }

    public class Fitting : PlaneBoolean
    {
    }

    /// <summary>
    /// An assembly: every part is inserted in one of its own and can be added to another, which it
    /// then leaves when that one is modified.
    /// </summary>
    public class Assembly : ModelObject
    {
        internal int MainPartIdentifier;
        internal List<int> Members = new List<int>();

        public string Name { get; set; } = string.Empty;

        public NumberingSeries AssemblyNumber { get; set; } = new NumberingSeries();

        public bool Add(ModelObject modelObject)
        {
            var id = modelObject?.Identifier.ID ?? 0;
            if (id <= 0 || Contains(id))
            {
                return false;
            }

            Members.Add(id);
            return true;
        }

        public ModelObject GetMainPart() => MainPartIdentifier > 0 ? ModelStore.Read(MainPartIdentifier) : null;

        public bool SetMainPart(Part part)
        {
            Add(part);
            MainPartIdentifier = part.Identifier.ID;
            return true;
        }

        public ArrayList GetSecondaries() =>
            new ArrayList(Members.Where(id => id != MainPartIdentifier && ModelStore.Objects.TryGetValue(id, out var o) && o is Part).Select(ModelStore.Read).ToList());

        public ArrayList GetSubAssemblies() =>
            new ArrayList(Members.Where(id => ModelStore.Objects.TryGetValue(id, out var o) && o is Assembly).Select(ModelStore.Read).ToList());

        internal bool Contains(int id) => Members.Contains(id) || MainPartIdentifier == id;

        public override bool Modify()
        {
            if (!IsInserted)
            {
                return false;
            }

            // The members leave the assemblies they were in; an assembly left empty is removed.
            foreach (var other in ModelStore.Objects.Values.OfType<Assembly>().Where(a => a.Identifier.ID != Identifier.ID).ToList())
            {
                other.Members.RemoveAll(Contains);
                if (Contains(other.MainPartIdentifier))
                {
                    other.MainPartIdentifier = other.Members.FirstOrDefault();
                }

                if (other.MainPartIdentifier == 0)
                {
                    ModelStore.Objects.Remove(other.Identifier.ID);
                }
            }

            return base.Modify();
        }

        internal override bool DependsOn(int id) => MainPartIdentifier == id;

        /// <summary>The assembly's phase is its main part's.</summary>
        public bool GetPhase(out Phase phase)
        {
            phase = null;
            return GetMainPart() is Part main && main.GetPhase(out phase);
        }

        public bool SetPhase(Phase phase) => GetMainPart() is Part main && main.SetPhase(phase);

        internal override ModelObject Clone()
        {
            var copy = (Assembly)base.Clone();
            copy.Members = new List<int>(Members);
            copy.AssemblyNumber = new NumberingSeries(AssemblyNumber.Prefix, AssemblyNumber.StartNumber);
            return copy;
        }

        internal override object ReportProperty(string name) => name == "HIERARCHY_LEVEL" ? Level(Identifier.ID) : null;

        /// <summary>0 for an assembly that is no other's sub-assembly, else one more than its parent's.</summary>
        private static int Level(int id)
        {
            var parent = ModelStore.Objects.Values.OfType<Assembly>().FirstOrDefault(a => a.Members.Contains(id));
            return parent == null ? 0 : 1 + Level(parent.Identifier.ID);
        }
    }

    public class ControlPoint : ModelObject
    {
        /// <summary>
        /// The point is ignored in this stub, unlike Tekla Structures, where this constructor sets
        /// the control point's Point property to it.
        /// </summary>
        public ControlPoint(Point point)
        {
        }
    }

    /// <summary>A construction circle.</summary>
    public class ControlCircle : ModelObject
    {
    }

    /// <summary>A construction arc.</summary>
    public class ControlArc : ModelObject
    {
    }

    public class ControlLine : ModelObject
    {
        public enum ControlLineColorEnum
        {
            YELLOW
        }

        /// <summary>
        /// Both arguments are ignored in this stub, unlike Tekla Structures, where this constructor
        /// sets the control line's Line and IsMagnetic properties from them.
        /// </summary>
        public ControlLine(LineSegment line, bool isMagnetic)
        {
        }

        public ControlLineColorEnum Color { get; set; }
    }

    /// <summary>The faces of a part, in the work plane that was current when it was asked for.</summary>
    public class Solid
    {
        public enum SolidCreationTypeEnum
        {
            NORMAL,
            RAW,
            FITTED,
            PLANECUTTED,
            HIGH_ACCURACY,
            COARSE_MATHEMATICAL
        }

        private readonly List<List<List<Point>>> _faces;

        internal Solid(List<List<List<Point>>> faces)
        {
            _faces = faces;
            var points = faces.SelectMany(f => f).SelectMany(l => l).ToList();
            MinimumPoint = points.Count == 0 ? new Point() : new Point(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z));
            MaximumPoint = points.Count == 0 ? new Point() : new Point(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z));
        }

        public Point MinimumPoint { get; }

        public Point MaximumPoint { get; }

        public Structures.Solid.FaceEnumerator GetFaceEnumerator() => new Structures.Solid.FaceEnumerator(_faces.Select(f => new Structures.Solid.Face(f)).ToList());
    }

    /// <summary>Which solid <c>GetObjectSolid</c>-style helpers take.</summary>
    public static class ModelObjectSolidExtension
    {
        public static Solid.SolidCreationTypeEnum PartSolidCreationType { get; set; } = Solid.SolidCreationTypeEnum.NORMAL;

        public static Solid GetObjectSolid(this Part part) => part.GetSolid(PartSolidCreationType);

        public static List<BIM.Geometry.Face3> GetFaces(this Solid solid)
        {
            var faces = new List<BIM.Geometry.Face3>();
            var enumerator = solid.GetFaceEnumerator();
            while (enumerator.MoveNext())
            {
                faces.Add(Structures.Solid.FaceExtensions.ToFace3(enumerator.Current));
            }

            return faces;
        }
    }
}

namespace Tekla.Structures.Solid
{
    using Tekla.BIM.Geometry;
    using Tekla.Common.Geometry;

    public static class FaceExtensions
    {
        /// <summary>The face as a Face3: its first loop is the outline, the others its cuts.</summary>
        public static Face3 ToFace3(this Face face)
        {
            var loops = new List<List<Vector3>>();
            var loopEnumerator = face.GetLoopEnumerator();
            while (loopEnumerator.MoveNext())
            {
                var points = new List<Vector3>();
                var vertices = loopEnumerator.Current.GetVertexEnumerator();
                while (vertices.MoveNext())
                {
                    points.Add(new Vector3(vertices.Current.X, vertices.Current.Y, vertices.Current.Z));
                }

                loops.Add(points);
            }

            return loops.Count == 0 ? null : new Face3(loops[0], loops.Skip(1).Select(l => new Face3(l)));
        }
    }

    public class Face
    {
        private readonly List<List<Point>> _loops;

        internal Face(List<List<Point>> loops)
        {
            _loops = loops;
        }

        /// <summary>Outward normal (the outer loop is counter-clockwise seen from outside).</summary>
        public Vector Normal => new Face3(_loops[0].ToVector3List()).Normal.ToVector();

        public LoopEnumerator GetLoopEnumerator() => new LoopEnumerator(_loops.Select(l => new Loop(l)).ToList());
    }

    public class Loop
    {
        private readonly List<Point> _vertices;

        internal Loop(List<Point> vertices)
        {
            _vertices = vertices;
        }

        public VertexEnumerator GetVertexEnumerator() => new VertexEnumerator(_vertices);
    }

    public class FaceEnumerator : Enumerator<Face>
    {
        internal FaceEnumerator(List<Face> faces) : base(faces)
        {
        }
    }

    public class LoopEnumerator : Enumerator<Loop>
    {
        internal LoopEnumerator(List<Loop> loops) : base(loops)
        {
        }
    }

    public class VertexEnumerator : Enumerator<Point>
    {
        internal VertexEnumerator(List<Point> vertices) : base(vertices)
        {
        }
    }
}
