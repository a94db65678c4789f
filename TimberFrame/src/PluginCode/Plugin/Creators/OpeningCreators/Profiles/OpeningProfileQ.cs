/*
 * Builds preset beam profiles: each static factory returns a newly built OpeningProfileQ filled
 * from an object initializer with fixed size, name, profile text, material, class, numbering
 * prefixes and placement (plane, rotation, depth), and CloneOpeningProfile makes an independent
 * copy by a JSON round trip. No state is shared between calls, so a caller can change a returned
 * preset freely. The presets differ mainly in Depth, Class (13 for the outer set, 11 for the
 * Inside set), whether Create is set and whether NailLineType is set. In every preset the Profile
 * text repeats Width and Height, so changing one without the other leaves them out of step.
 */
using Newtonsoft.Json;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Enums;
using TimberFrame.PluginCode.Plugin.Profiles;

namespace TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Profiles;

/// <summary>
/// Adds no fields of its own; every property set below comes from FrameBeamQ, and the factories
/// exist only to fill those properties with preset values.
/// </summary>
public class OpeningProfileQ : FrameBeamQ
{
    /// <summary>
    /// Same values as GetDefaultRightTop, member for member; change both if the two should stay
    /// alike.
    /// </summary>
    public static OpeningProfileQ GetDefaultRight() => new()
    {
        Create = true,
        Width = 42,
        Height = 75,
        Name = "RAVEELING",
        Profile = "42*75",
        Material = "VUREN_C",
        Class = 13,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Behind,
        NailLineType = NailLineType.Single,
    };
    
    /// <summary>
    /// Differs from GetDefaultLeftShortTop only in Depth (Front here, Behind there), giving a
    /// mirrored pair of 38 by 140 pieces.
    /// </summary>
    public static OpeningProfileQ GetDefaultRightShortTop() => new()
    {
        Create = true,
        Width = 38,
        Height = 140,
        Name = "STIJL",
        Profile = "38*140",
        Material = "VUREN_C",
        Class = 13,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Front,
        NailLineType = NailLineType.Single,
    };
    
    public static OpeningProfileQ GetDefaultLeftShortTop() => new()
    {
        Create = true,
        Width = 38,
        Height = 140,
        Name = "STIJL",
        Profile = "38*140",
        Material = "VUREN_C",
        Class = 13,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Behind,
        NailLineType = NailLineType.Single,
    };
    
    /// <summary>
    /// Differs from GetDefaultRightBottom only in Depth: Behind here, Front there.
    /// </summary>
    public static OpeningProfileQ GetDefaultRightTop() => new()
    {
        Create = true,
        Width = 42,
        Height = 75,
        Name = "RAVEELING",
        Profile = "42*75",
        Material = "VUREN_C",
        Class = 13,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Behind,
        NailLineType = NailLineType.Single,
    };

    public static OpeningProfileQ GetDefaultRightBottom() => new()
    {
        Create = true,
        Width = 42,
        Height = 75,
        Name = "RAVEELING",
        Profile = "42*75",
        Material = "VUREN_C",
        Class = 13,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Front,
        NailLineType = NailLineType.Single,
    };

    /// <summary>
    /// Same values as GetDefaultLeft, and differs from GetDefaultLeftFull only in Depth (Behind
    /// here, Front there).
    /// </summary>
    public static OpeningProfileQ GetDefaultRightFull() => new()
    {
        Create = true,
        Width = 42,
        Height = 75,
        Name = "STIJL",
        Profile = "42*75",
        Material = "VUREN_C",
        Class = 13,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Behind,
        NailLineType = NailLineType.Single,
    };

    public static OpeningProfileQ GetDefaultLeft() => new()
    {
        Create = true,
        Width = 42,
        Height = 75,
        Name = "STIJL",
        Profile = "42*75",
        Material = "VUREN_C",
        Class = 13,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Behind,
        NailLineType = NailLineType.Single,
    };
    
    public static OpeningProfileQ GetDefaultLeftFull() => new()
    {
        Create = true,
        Width = 42,
        Height = 75,
        Name = "STIJL",
        Profile = "42*75",
        Material = "VUREN_C",
        Class = 13,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Front,
        NailLineType = NailLineType.Single,
    };


    /// <summary>
    /// Does not set Create, so that flag keeps whatever value FrameBeamQ gives a new instance,
    /// unlike the side presets that set it to true. This preset and GetDefaultInsideTop are the
    /// only ones placed on Plane.Right.
    /// </summary>
    public static OpeningProfileQ GetDefaultTop() => new()
    {
        Width = 58,
        Height = 75,
        Name = "REGEL",
        Profile = "58*75",
        Material = "VUREN_C",
        Class = 13,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Right,
        Rotation = Rotation.Top,
        Depth = Depth.Front,
        NailLineType = NailLineType.Single,
    };

    /// <summary>
    /// Like GetDefaultTop, leaves Create unset; the 215 height makes this the deepest preset,
    /// matched in the Inside set by GetDefaultInsideBottom.
    /// </summary>
    public static OpeningProfileQ GetDefaultBottom() => new()
    {
        Width = 42,
        Height = 215,
        Name = "RAVEELING",
        Profile = "42*215",
        Material = "VUREN_C",
        Class = 13,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Behind,
        NailLineType = NailLineType.Single,
    };

    /// <summary>
    /// Produces a copy that shares no object references with this instance, by turning it into JSON
    /// text and reading that text back as a new OpeningProfileQ.
    /// </summary>
    public OpeningProfileQ CloneOpeningProfile()
    {
        // Only members that Json.NET writes with its default settings survive the round trip;
        // anything it skips takes the value a freshly built OpeningProfileQ would have.
        var serialized = JsonConvert.SerializeObject(this);
        // The target type is fixed to OpeningProfileQ, so if this object is of a derived type, the
        // copy is a plain OpeningProfileQ and loses that type's extra members.
        var cloned = JsonConvert.DeserializeObject<OpeningProfileQ>(serialized);
        return cloned;
    }
    
    /// <summary>
    /// The Inside presets use Class 11 instead of 13 and never set NailLineType, so that property
    /// keeps the FrameBeamQ default. Here Depth is Front, the reverse of GetDefaultInsideLeft.
    /// </summary>
    public static OpeningProfileQ GetDefaultInsideRight() => new()
    {
        Create = true,
        Width = 42,
        Height = 75,
        Name = "RAVEELING",
        Profile = "42*75",
        Material = "VUREN_C",
        Class = 11,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Front,
    };

    /// <summary>
    /// Mirrors GetDefaultInsideRight with Depth flipped to Behind; together with
    /// GetDefaultInsideLeftFull it swaps depths compared with the non-Full pair.
    /// </summary>
    public static OpeningProfileQ GetDefaultInsideRightFull() => new()
    {
        Create = true,
        Width = 42,
        Height = 75,
        Name = "RAVEELING",
        Profile = "42*75",
        Material = "VUREN_C",
        Class = 11,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Behind
    };

    /// <summary>
    /// Same as GetDefaultInsideRightFull in every value; only the method name separates them.
    /// </summary>
    public static OpeningProfileQ GetDefaultInsideLeft() => new()
    {
        Create = true,
        Width = 42,
        Height = 75,
        Name = "RAVEELING",
        Profile = "42*75",
        Material = "VUREN_C",
        Class = 11,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Behind,
    };
    
    /// <summary>
    /// Same values as GetDefaultInsideRight, so the Left Full and Right presets yield equal
    /// objects.
    /// </summary>
    public static OpeningProfileQ GetDefaultInsideLeftFull() => new()
    {
        Create = true,
        Width = 42,
        Height = 75,
        Name = "RAVEELING",
        Profile = "42*75",
        Material = "VUREN_C",
        Class = 11,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Front
    };

    /// <summary>
    /// Class 11 counterpart of GetDefaultTop: same size, name, plane and depth, with Create and
    /// NailLineType both left at their defaults.
    /// </summary>
    public static OpeningProfileQ GetDefaultInsideTop() => new()
    {
        Width = 58,
        Height = 75,
        Name = "REGEL",
        Profile = "58*75",
        Material = "VUREN_C",
        Class = 11,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Right,
        Rotation = Rotation.Top,
        Depth = Depth.Front,
    };
    
    /// <summary>
    /// Leaves Create unset, unlike the outer short-top pair that sets it. Uses a 38 by 120 section
    /// instead of the 38 by 140 used outside; Depth is Behind, the reverse of
    /// GetDefaultInsideShortTopRight.
    /// </summary>
    public static OpeningProfileQ GetDefaultInsideShortTopLeft() => new()
    {
        Width = 38,
        Height = 120,
        Name = "REGEL",
        Profile = "38*120",
        Material = "VUREN_C",
        Class = 11,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Behind,
    };
    
    /// <summary>
    /// Differs from GetDefaultInsideShortTopLeft only in Depth, which is Front here.
    /// </summary>
    public static OpeningProfileQ GetDefaultInsideShortTopRight() => new()
    {
        Width = 38,
        Height = 120,
        Name = "REGEL",
        Profile = "38*120",
        Material = "VUREN_C",
        Class = 11,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Front,
    };

    /// <summary>
    /// Class 11 counterpart of GetDefaultBottom, with Create and NailLineType left at their
    /// defaults.
    /// </summary>
    public static OpeningProfileQ GetDefaultInsideBottom() => new()
    {
        Width = 42,
        Height = 215,
        Name = "RAVEELING",
        Profile = "42*215",
        Material = "VUREN_C",
        Class = 11,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Behind,
    };
    
    /// <summary>
    /// Shares the STIJL name and 42 by 75 section with GetDefaultLeft but sits at Depth Front,
    /// matching GetDefaultLeftFull value for value.
    /// </summary>
    public static OpeningProfileQ GetDefaultLeftTop() => new()
    {
        Create = true,
        Width = 42,
        Height = 75,
        Name = "STIJL",
        Profile = "42*75",
        Material = "VUREN_C",
        Class = 13,
        PartNumber = 1,
        PartPrefix = "H",
        AssemblyNumber = 1,
        AssemblyPrefix = "HL",
        Plane = Plane.Left,
        Rotation = Rotation.Top,
        Depth = Depth.Front,
        NailLineType = NailLineType.Single,
    };
}
