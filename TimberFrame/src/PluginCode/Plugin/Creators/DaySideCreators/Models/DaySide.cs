/*
 * Holds the settings of a reveal lining and builds its defaults. GetDefault assembles a complete
 * object from the private beam builders and the public plate builders. DaySideCreator also calls
 * the plate builders to fill plates left null. Each offset getter creates and pads Offsets before
 * indexing it, so reading a value can change the stored settings. GetOffsets is separate from
 * those getters and depends only on Create and the piece widths.
 */
using System;
using System.Collections.Generic;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.Profiles;

namespace TimberFrame.PluginCode.Plugin.Creators.DaySideCreators.Models;

/// <summary>
/// Settings for the reveal lining of an opening: four pieces, their plates, per-side offsets along
/// the wall depth and end shortenings.
/// </summary>
public class DaySide
{
    /// <summary>
    /// DaySideCreator reads this flag on the window frame's DaySide to decide whether a door's side
    /// pieces are lengthened by the bottom piece width. GetOffsets returns values only when it is
    /// false.
    /// </summary>
    public bool Create { get; set; }
    /// <summary>
    /// Passed unchanged to every piece's Insert call.
    /// </summary>
    public Zone Zone { get; set; }
    /// <summary>
    /// The template that DaySideCreator copies into each piece and plate not marked as manually
    /// changed. Its Width also becomes each plate's Thickness.
    /// </summary>
    public FrameBeamQ DefaultQ { get; set; }
    public FrameBeamQ BottomQ { get; set; }
    public FrameBeamQ LeftQ { get; set; }
    public FrameBeamQ TopQ { get; set; }
    public FrameBeamQ RightQ { get; set; }
    /// <summary>
    /// Per-side shifts along the picker Y axis, indexed 0 bottom, 1 right, 2 top, 3 left. The list
    /// may be null or shorter than four, since the getters below repair it.
    /// </summary>
    public List<double> Offsets { get; set; }

    /// <summary>
    /// DaySideCreator passes this as the second, bottom-end resize of the left piece, after
    /// ShorteningLeftTop. ShorteningRight trims the bottom end of the right piece in the same way.
    /// </summary>
    public double ShorteningLeft { get; set; }
    public double ShorteningRight { get; set; }
    public double ShorteningLeftTop { get; set; }
    public double ShorteningRightTop { get; set; }
    public double ShorteningBottomLeft { get; set; }
    public double ShorteningBottomRight { get; set; }
    public double ShorteningTopLeft { get; set; }
    public double ShorteningTopRight { get; set; }
    /// <summary>
    /// When true, DaySideCreator hands the whole lining to the contour creator and places none of
    /// the four profiles.
    /// </summary>
    public bool CreateAsContour { get; set; }

    /// <summary>
    /// DaySideCreator replaces any value below 1 with 120, the same default set here.
    /// </summary>
    public double PlateWidth { get; set; }
    public FramePlateQ BottomPlateQ { get; set; }
    public FramePlateQ LeftPlateQ { get; set; }
    public FramePlateQ TopPlateQ { get; set; }
    public FramePlateQ RightPlateQ { get; set; }

    public static DaySide GetDefault()
    {
        // Each builder call constructs a new object, so DefaultQ and BottomQ start equal but are
        // separate instances. Editing one does not change the other.
        return new DaySide
        {
            Create = true,
            Zone = Zone.Zero,
            DefaultQ = GetDefaultBottom(),
            BottomQ = GetDefaultBottom(),
            LeftQ = GetDefaultLeft(),
            TopQ = GetDefaultTop(),
            RightQ = GetDefaultRight(),
            Offsets = new(),

            PlateWidth = 120,
            BottomPlateQ = GetDefaultBottomPlate(),
            LeftPlateQ = GetDefaultLeftPlate(),
            TopPlateQ = GetDefaultTopPlate(),
            RightPlateQ = GetDefaultRightPlate()
        };
    }

    /// <summary>
    /// The bottom and top builders share one profile string and the left and right builders share
    /// another, while all four use Width 10 and Height 120.
    /// </summary>
    private static FrameBeamQ GetDefaultBottom()
    {
        return new FrameBeamQ()
        {
            Width = 10,
            Height = 120,
            Name = "DAGKANT",
            Profile = "22*140",
            Material = "FERMACELL",
            Class = 1,
            Depth = Depth.Front,
            Rotation = Rotation.Top,
            Plane = Plane.Right,
            PartPrefix = "DK",
            AssemblyPrefix = "W",
        };
    }

    private static FrameBeamQ GetDefaultRight()
    {
        return new FrameBeamQ()
        {
            Width = 10,
            Height = 120,
            Name = "DAGKANT",
            Profile = "10*120",
            Material = "FERMACELL",
            Class = 1,
            Depth = Depth.Front,
            Rotation = Rotation.Top,
            Plane = Plane.Right,
            PartPrefix = "DK",
            AssemblyPrefix = "W",
        };
    }
    /// <summary>
    /// Only the top piece differs in orientation, using Behind, Below and Left where the others use
    /// Front, Top and Right.
    /// </summary>
    private static FrameBeamQ GetDefaultTop()
    {
        return new FrameBeamQ()
        {
            Width = 10,
            Height = 120,
            Name = "DAGKANT",
            Profile = "22*140",
            Material = "FERMACELL",
            Class = 1,
            Depth = Depth.Behind,
            Rotation = Rotation.Below,
            Plane = Plane.Left,
            PartPrefix = "DK",
            AssemblyPrefix = "W",
        };
    }

    private static FrameBeamQ GetDefaultLeft()
    {
        return new FrameBeamQ()
        {
            Width = 10,
            Height = 120,
            Name = "DAGKANT",
            Profile = "10*120",
            Material = "FERMACELL",
            Class = 1,
            Depth = Depth.Front,
            Rotation = Rotation.Top,
            Plane = Plane.Right,
            PartPrefix = "DK",
            AssemblyPrefix = "W",
        };
    }

    /// <summary>
    /// This plate uses Depth.Front, while the other three plates use Depth.Behind.
    /// </summary>
    public static FramePlateQ GetDefaultBottomPlate()
    {
        return new FramePlateQ()
        {
            Thickness = 10,
            Name = "DAGKANT",
            Profile = "22*140",
            Material = "FERMACELL",
            Class = 1,
            Depth = Depth.Front,
            PartPrefix = "DK",
            AssemblyPrefix = "W",
        };
    }

    public static FramePlateQ GetDefaultRightPlate()
    {
        return new FramePlateQ()
        {
            Thickness = 10,
            Name = "DAGKANT",
            Profile = "10*120",
            Material = "FERMACELL",
            Class = 1,
            Depth = Depth.Behind,
            PartPrefix = "DK",
            AssemblyPrefix = "W",
        };
    }

    /// <summary>
    /// Only the top plate sets Rotation and Plane, matching the top beam.
    /// </summary>
    public static FramePlateQ GetDefaultTopPlate()
    {
        return new FramePlateQ()
        {
            Thickness = 10,
            Name = "DAGKANT",
            Profile = "22*140",
            Material = "FERMACELL",
            Class = 1,
            Depth = Depth.Behind,
            Rotation = Rotation.Below,
            Plane = Plane.Left,
            PartPrefix = "DK",
            AssemblyPrefix = "W",
        };
    }

    public static FramePlateQ GetDefaultLeftPlate()
    {
        return new FramePlateQ()
        {
            Thickness = 10,
            Name = "DAGKANT",
            Profile = "10*120",
            Material = "FERMACELL",
            Class = 1,
            Depth = Depth.Behind,
            PartPrefix = "DK",
            AssemblyPrefix = "W",
        };
    }

    public double GetOffsetBottom()
    {
        if (Offsets == null)
            Offsets = new();

        // Pads missing entries with zero so that offsets saved with fewer than four values still
        // index safely. Indices run 0 bottom, 1 right, 2 top, 3 left.
        while (Offsets.Count < 4)
            Offsets.Add(0);

        return Offsets[0];
    }

    public double GetOffsetRight()
    {
        // The right, top and left getters repeat the same null and padding repair, so any one of
        // them leaves Offsets non-null with at least four entries.
        if (Offsets == null)
            Offsets = new();

        while (Offsets.Count < 4)
            Offsets.Add(0);

        return Offsets[1];
    }

    public double GetOffsetTop()
    {
        if (Offsets == null)
            Offsets = new();

        while (Offsets.Count < 4)
            Offsets.Add(0);

        return Offsets[2];
    }

    public double GetOffsetLeft()
    {
        if (Offsets == null)
            Offsets = new();

        while (Offsets.Count < 4)
            Offsets.Add(0);

        return Offsets[3];
    }

    /// <summary>
    /// These are not the per-side Y offsets. This returns the negated piece widths only when the
    /// lining is not created, and an empty list when it is, in the same bottom, right, top, left
    /// order.
    /// </summary>
    public List<double> GetOffsets()
    {
        var offsets = new List<double>();
        try
        {
            // For example, with Create false and all four piece widths at 10, the list is -10,
            // -10, -10, -10. With Create true, it is empty.
            if (!Create)
            {
                offsets.Add(-BottomQ.GetWidth());
                offsets.Add(-RightQ.GetWidth());
                offsets.Add(-TopQ.GetWidth());
                offsets.Add(-LeftQ.GetWidth());
            }
        }
        catch (Exception e)
        {
            // On failure the entries added so far are still returned, so the list may hold fewer
            // than four values.
            this.LogError("Error in GetOffsets in DaySide", e);
        }
        return offsets;
    }
}
