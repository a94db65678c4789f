// Stand-in for Tekla.Structures.Model reinforcement (the Tekla Structures host): see README.
// A rebar group keeps its data on its father part; no bar geometry is computed.
using System.Collections;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public class RebarHookData
    {
        public enum RebarHookShapeEnum
        {
            NO_HOOK,
            HOOK_90_DEGREES,
            HOOK_135_DEGREES,
            HOOK_180_DEGREES,
            CUSTOM_HOOK
        }

        public RebarHookShapeEnum Shape { get; set; }

        public double Angle { get; set; }

        public double Length { get; set; }

        public double Radius { get; set; }
    }

    public abstract class Reinforcement : ModelObject
    {
        public enum RebarOffsetTypeEnum
        {
            OFFSET_TYPE_COVER_THICKNESS,
            OFFSET_TYPE_LEG_LENGTH
        }

        internal int FatherIdentifier;

        public ModelObject Father
        {
            get => FatherIdentifier > 0 ? ModelStore.Read(FatherIdentifier) : null;
            set => FatherIdentifier = value?.Identifier.ID ?? 0;
        }

        public string Name { get; set; } = string.Empty;

        public string Grade { get; set; } = string.Empty;

        public int Class { get; set; }

        public NumberingSeries NumberingSeries { get; set; } = new NumberingSeries();

        public ArrayList RadiusValues { get; set; } = new ArrayList();

        public ArrayList OnPlaneOffsets { get; set; } = new ArrayList();

        public double FromPlaneOffset { get; set; }

        public double StartFromPlaneOffset { get; set; }

        public double EndFromPlaneOffset { get; set; }

        public RebarOffsetTypeEnum StartPointOffsetType { get; set; }

        public double StartPointOffsetValue { get; set; }

        public RebarOffsetTypeEnum EndPointOffsetType { get; set; }

        public double EndPointOffsetValue { get; set; }

        public RebarHookData StartHook { get; set; } = new RebarHookData();

        public RebarHookData EndHook { get; set; } = new RebarHookData();

        internal override bool DependsOn(int id) => FatherIdentifier == id;
    }

    public class RebarGroup : Reinforcement
    {
        public enum RebarGroupSpacingTypeEnum
        {
            SPACING_TYPE_UNDEFINED,
            SPACING_TYPE_EXACT_SPACINGS,
            SPACING_TYPE_EXACT_NUMBER,
            SPACING_TYPE_TARGET_SPACE,
            SPACING_TYPE_EXACT_SPACE_FLEX_AT_START,
            SPACING_TYPE_EXACT_SPACE_FLEX_AT_END,
            SPACING_TYPE_EXACT_SPACE_FLEX_AT_BOTH,
            SPACING_TYPE_EXACT_SPACE_FLEX_AT_MIDDLE
        }

        public enum ExcludeTypeEnum
        {
            EXCLUDE_TYPE_NONE = 1,
            EXCLUDE_TYPE_FIRST,
            EXCLUDE_TYPE_LAST,
            EXCLUDE_TYPE_BOTH
        }

        public enum RebarGroupStirrupTypeEnum
        {
            STIRRUP_TYPE_POLYGONAL,
            STIRRUP_TYPE_SPIRAL,
            STIRRUP_TYPE_TAPERED_CURVED
        }

        public string Size { get; set; } = string.Empty;

        public ArrayList Polygons { get; set; } = new ArrayList();

        public Point StartPoint { get; set; } = new Point();

        public Point EndPoint { get; set; } = new Point();

        public RebarGroupSpacingTypeEnum SpacingType { get; set; }

        public ArrayList Spacings { get; set; } = new ArrayList();

        public ExcludeTypeEnum ExcludeType { get; set; } = ExcludeTypeEnum.EXCLUDE_TYPE_NONE;

        public RebarGroupStirrupTypeEnum StirrupType { get; set; }

        internal override void Transform(Matrix matrix)
        {
            StartPoint = Move(matrix, StartPoint);
            EndPoint = Move(matrix, EndPoint);
            Polygons = new ArrayList(Polygons.Cast<Polygon>()
                .Select(p => new Polygon { Points = new ArrayList(p.Points.Cast<Point>().Select(matrix.Transform).ToList()) }).ToList());
        }
    }
}
