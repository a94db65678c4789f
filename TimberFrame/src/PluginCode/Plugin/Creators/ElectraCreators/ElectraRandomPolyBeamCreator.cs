/*
 * Builds the Electra random tubes listed in the view model as Tekla parts, optionally copies them
 * as arrays, and uses the original and its copies to cut the other tracked parts with boolean
 * operations. For each tube, Create inserts the original, registers it with PartTracker, runs the
 * array methods, and then runs CutParts on the original and on every copy. The array methods add
 * each distance to the previous copy's points, so distances are steps between copies rather than
 * offsets from the original. Cutting goes from CutParts to InsertBoolean, which checks
 * bounding-box overlap and first tries CreateCutBeam before falling back to the whole beam as the
 * operative part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Interfaces;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCutCreators;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.PluginSetup;
using Vector = Tekla.Structures.Geometry3d.Vector;
using Direction = TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums.CopyDirection;

namespace TimberFrame.PluginCode.Plugin.Creators.ElectraCreators;
/// <summary>
/// Holds no state besides the plugin input, so every call to Create rebuilds each tube's array
/// lists from scratch.
/// </summary>
public class ElectraRandomPolyBeamCreator
{
    private readonly PluginInput _input;
    public ElectraRandomPolyBeamCreator(PluginInput input)
    {
        _input = input;

        // Normalising to an empty list lets Create iterate the tubes without a null check.
        _input.ViewModel.General.ElectraRandomTubes ??= [];
        
    }
    public void Create()
    {
        try
        {
            // The try wraps the whole loop, so an exception for one tube is logged and the
            // remaining tubes are not processed.
            foreach (var randomPart in _input.ViewModel.General.ElectraRandomTubes)
            {
                if (randomPart.CutOperations == null)
                {
                    randomPart.CutOperations = new List<CutOperation>();
                }

                // Each stored point is wrapped as a poly point before insertion.
                var p = randomPart.Points.Select(s => new PolyPointQ(s)).ToList();

                var originalBeam = randomPart.Insert(p, randomPart.Zone);
                // Only the original gets TQ_PART_TYPE; array copies receive just RANDOM_GUID.
                originalBeam.SetUserProperty("RANDOM_GUID", originalBeam.Identifier.GUID.ToString());
                originalBeam.SetUserProperty("TQ_PART_TYPE", "RANDOM"); 
                PartTracker.AddRandomPart(originalBeam);
                // Both lists are replaced on every run, so copies from an earlier Create call are
                // not carried over on this object.
                randomPart.ArrayParts = new List<IRandomQ>();
                randomPart.ArrayedParts = new List<PartArray>();

                // A full array needs both directions; without them no copies are made at all, not
                // even in the one direction that is set.
                if (randomPart.UseFullArray)
                {
                    if (randomPart.VerticalCopyDirection != Direction.None &&
                        randomPart.HorizontalCopyDirection != Direction.None)
                    {
                        // ArrayHorizontalPart must run first: it produces the row at zero vertical
                        // offset and also turns a null HorizontalDistances into an empty list,
                        // which ArrayCrossPart iterates without its own check.
                        ArrayHorizontalPart(randomPart, randomPart.Points);
                        ArrayCrossPart(randomPart, randomPart.Points);
                    }
                    else
                    {
                        this.LogWarning("Beide richtingen voor de array moeten ingevuld worden om een volledige array te kunnen maken.");
                    }
                }
                else
                {
                    // Outside full-array mode each direction produces one independent line of
                    // copies from the original, with no diagonal copies.
                    if (randomPart.VerticalCopyDirection != Direction.None) ArrayVerticalPart(randomPart, randomPart.Points);
                    if (randomPart.HorizontalCopyDirection != Direction.None) ArrayHorizontalPart(randomPart, randomPart.Points);
                }


                // Cutting runs only after all copies exist, so each copy also cuts the parts it
                // overlaps.
                if (randomPart.ObjectType == ObjectType.Cut || randomPart.ObjectType == ObjectType.PartAndCut)
                {
                    CutParts(randomPart);
                    foreach (var arrayPart in randomPart.ArrayParts)
                    {
                        CutParts(arrayPart);
                    }
                }

                
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in Create in ElectraRandomPolyBeamCreator", e);
        }
    }
    /// <summary>
    /// Builds the grid rows above the first: one vertical copy per vertical distance, and from each
    /// of these a horizontal line of copies. With vertical [100, 200] and horizontal [50], rows sit
    /// at vertical 100 and 300, each with one copy shifted a further 50 horizontally.
    /// </summary>
    private void ArrayCrossPart(ElectraRandomTubeQ randomPart,  List<Vector3> points)
    {
        try
        {
            // Working copy; newPoints is reassigned at every step, so randomPart.Points stays
            // unchanged.
            var newPoints = new List<Vector3>(points);

            randomPart.VerticalDistances ??= [];

            if (randomPart.VerticalDistances.Any())
            {
                var direction = randomPart.GetCopyDirection(_input, randomPart.VerticalCopyDirection);
                foreach (var distance in randomPart.VerticalDistances)
                {
                    var nextPart = randomPart.CloneRandom();


                    // Offsets accumulate: with distances [600, 600] the copies land 600 and 1200
                    // along the direction.
                    newPoints = newPoints.Select(s => s + distance * direction).ToList();
                    var points2 = newPoints.Select(s => new PolyPointQ(s));
                    var nextBeam = nextPart.Insert(points2, randomPart.Zone);
                    nextBeam.SetUserProperty("RANDOM_GUID", nextBeam.Identifier.GUID.ToString());

                    randomPart.ArrayParts.Add(nextPart);
                    
                    // NegativeEnd and PositiveEnd record the first and last polyline point of the
                    // copy; an empty point list gives default vectors.
                    randomPart.ArrayedParts.Add(new PartArray
                    {
                        NegativeEnd = newPoints.FirstOrDefault(),
                        PositiveEnd = newPoints.LastOrDefault(),
                        Guid = nextBeam.Identifier.GUID
                    });

                    PartTracker.AddRandomPart(nextBeam);

                    // The horizontal direction is recomputed for every row, though it does not
                    // depend on the row.
                    var horizontalDirection = randomPart.GetCopyDirection(_input, randomPart.HorizontalCopyDirection);
                    // Each horizontal row restarts from the current vertical copy rather than from
                    // the previous row's last horizontal copy.
                    var newerPoints = new List<Vector3>(newPoints);
                    foreach (var horizontalDistance in randomPart.HorizontalDistances)
                    {
                        var nextPart2 = randomPart.CloneRandom();

                        newerPoints = newerPoints.Select(s => s + horizontalDistance * horizontalDirection).ToList();
                        var points3 = newerPoints.Select(s => new PolyPointQ(s));

                        var nextBeam2 = nextPart2.Insert(points3, randomPart.Zone);
                        nextBeam2.SetUserProperty("RANDOM_GUID", nextBeam2.Identifier.GUID.ToString());

                        randomPart.ArrayParts.Add(nextPart2);

                        randomPart.ArrayedParts.Add(new PartArray
                        {
                            NegativeEnd = newerPoints.FirstOrDefault(),
                            PositiveEnd = newerPoints.LastOrDefault(),
                            Guid = nextBeam2.Identifier.GUID
                        });
                        
                        
                        PartTracker.AddRandomPart(nextBeam2);
                    }
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in ArrayVerticalPart in ElectraRandomPolyBeamCreator", e);
        }
    }
    /// <summary>
    /// Adds one copy per vertical distance along the vertical copy direction, registering each copy
    /// in both array lists and in PartTracker.
    /// </summary>
    private void ArrayVerticalPart(ElectraRandomTubeQ randomPart, List<Vector3> points)
    {
        try
        {
            var newPoints = new List<Vector3>(points);

            randomPart.VerticalDistances ??= [];

            if (randomPart.VerticalDistances.Any())
            {
                var direction = randomPart.GetCopyDirection(_input, randomPart.VerticalCopyDirection);

                foreach (var distance in randomPart.VerticalDistances)
                {
                    var nextPart = randomPart.CloneRandom();

                    newPoints = newPoints.Select(s => s + distance * direction).ToList();
                    var p = newPoints.Select(s => new PolyPointQ(s));
                    var nextBeam = nextPart.Insert(p, randomPart.Zone);
                    nextBeam.SetUserProperty("RANDOM_GUID", nextBeam.Identifier.GUID.ToString());
                    randomPart.ArrayParts.Add(nextPart);
                    randomPart.ArrayedParts.Add(new PartArray
                    {
                        Guid = nextBeam.Identifier.GUID,
                        NegativeEnd = newPoints.FirstOrDefault(),
                        PositiveEnd = newPoints.LastOrDefault()
                    });

                    PartTracker.AddRandomPart(nextBeam);
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in ArrayVerticalPart in ElectraRandomPolyBeamCreator", e);
        }
    }
    /// <summary>
    /// Same pattern as the vertical array but along the horizontal direction; it also makes
    /// HorizontalDistances non-null for ArrayCrossPart.
    /// </summary>
    private void ArrayHorizontalPart(ElectraRandomTubeQ randomPart, List<Vector3> points)
    {
        try
        {
            var newPoints = new List<Vector3>(points);

            randomPart.HorizontalDistances ??= [];

            if (randomPart.HorizontalDistances.Any())
            {
                var direction = randomPart.GetCopyDirection(_input, randomPart.HorizontalCopyDirection);
                foreach (var distance in randomPart.HorizontalDistances)
                {
                    var nextPart = randomPart.CloneRandom();

                    newPoints = newPoints.Select(s => s + distance * direction).ToList();
                    var p = newPoints.Select(s => new PolyPointQ(s));
                    var nextBeam = nextPart.Insert(p, randomPart.Zone);
                    nextBeam.SetUserProperty("RANDOM_GUID", nextBeam.Identifier.GUID.ToString());
                    randomPart.ArrayParts.Add(nextPart);
                    randomPart.ArrayedParts.Add(new PartArray
                    {
                        Guid = nextBeam.Identifier.GUID,
                        NegativeEnd = newPoints.FirstOrDefault(),
                        PositiveEnd = newPoints.LastOrDefault()
                    });

                    PartTracker.AddRandomPart(nextBeam);
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in ArrayVerticalPart in ElectraRandomPolyBeamCreator", e);
        }
    }
    /// <summary>
    /// Looks up the inserted beam by randomPart.Guid; a part that is not tracked under that GUID is
    /// skipped silently.
    /// </summary>
    private void CutParts(IRandomQ randomPart)
    {
        try
        {
            var cutAll = false;
            var randomPartBeam = PartTracker.GetRandomPartWithGuid(randomPart.Guid);
            if (randomPartBeam == null)
            {
                return;
            }


            // The target list may contain the random beam itself, which is why the loop skips it
            // by GUID.
            var allPartsForCutting = PartTracker.GetAllPartsForCutting();
            if (randomPart.ObjectType is ObjectType.Cut or ObjectType.PartAndCut)
            {
                foreach (var teklaPart in allPartsForCutting)
                {
                    if (teklaPart.Identifier.GUID.Equals(randomPartBeam.Identifier.GUID))
                    {
                        continue;
                    }
                    // The random beam is the operative part and teklaPart is the father, so it is
                    // the other parts that lose material.
                    var b = InsertBoolean(randomPartBeam, teklaPart, randomPart);
                    // cutAll becomes true if at least one target was cut; a failed target does not
                    // reset it.
                    if (b) cutAll = true;
                }

                // In pure Cut mode the tube is deleted once it has cut something, leaving only the
                // holes; PartAndCut keeps it.
                if (randomPart.ObjectType == ObjectType.Cut)
                {
                    if (cutAll) randomPartBeam.Delete();
                }
            }

            // Splitting applies only to a straight Beam; other part kinds are left unchanged here.
            if (randomPart.ObjectType == ObjectType.SplitByParts)
            {
                if (randomPartBeam is Beam randomPartBeamQ)
                {
                    var rSplit = new RandomSplitBeamCreator(_input, randomPart, randomPartBeamQ);
                    rSplit.Create();
                }
            }

            
        }
        catch (Exception e)
        {
            this.LogError("Error in CutParts in ElectraRandomPolyBeamCreator", e);
        }
    }
    /// <summary>
    /// Returns true when a boolean was inserted into layerPart. Parts without a bounding box, or
    /// whose boxes do not overlap, return false without touching the model.
    /// </summary>
    private bool InsertBoolean(Part teklaPart, Part layerPart, IRandomQ randomPart)
    {
        
        try
        {
            var teklaAABB = teklaPart.GetAABB();
            var layerAABB = layerPart.GetAABB();
            Part part;
            if (teklaAABB != null && layerAABB != null)
            {

                if (teklaAABB.Collide(layerAABB))
                {
                    if (teklaPart != null)
                    {
                        part = teklaPart;
                        if (part != null)
                        {
                            // The shorter cut beam from CreateCutBeam is tried first; the lines
                            // below run only when it fails.
                            var v = CreateCutBeam(part, layerPart, randomPart);
                            if (v) return true;
                        }
                    }


                    // The fallback changes properties on the shared beam object, so later targets
                    // in the CutParts loop see these values.
                    teklaPart.Class = "BlOpCl"; 
                    teklaPart.Material.MaterialString = "ANTIMATERIAL";
                    teklaPart.Name = "CUTPART";

                    var boolCut = new Tekla.Structures.Model.BooleanPart
                    {
                        Father = layerPart,
                        OperativePart = teklaPart
                    };


                    if (boolCut.Insert())
                    {
                        // randomPart.Guid is overwritten with the boolean's GUID, so after several
                        // cuts it holds the GUID of the last boolean inserted.
                        randomPart.Guid = boolCut.Identifier.GUID.ToString();
                        return true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in InsertBoolean in ElectraRandomPolyBeamCreator", e);
        }
        return false;
    }
    /// <summary>
    /// Builds a temporary cut beam where the tube crosses the plane through the start of
    /// layerPart's centre line, with the layer's local Y axis as normal, and booleans it into
    /// layerPart. Stops at the first segment that succeeds.
    /// </summary>
    private bool CreateCutBeam(Part cutBeam, Part layerPart, IRandomQ randomPart)
    {
        try
        {
            var linePoints = layerPart.GetCenterLine(false).Cast<Tekla.Structures.Geometry3d.Point>().ToVector3List();

            var layerCs = layerPart.GetCoordinateSystem();
            var layerPlane = new Plane3(layerCs.AxisY.ToUnitVector3(), linePoints[0]);

            var points = cutBeam.GetCenterLine(false).Cast<Tekla.Structures.Geometry3d.Point>().ToVector3List();
            // Consecutive centre-line points form the segments, so a poly beam with n points gives
            // n − 1 segments to test.
            var segments = points.ToLinkedSegmentList();
            foreach (var s in segments)
            {
                var point = Tekla.Common.Geometry.IntersectionPlane3.IntersectionWith(layerPlane, s);
                if (point != null)
                {
                    // The cut segment is built from the crossing point, the segment direction and
                    // the layer's HEIGHT attribute.
                    var height = layerPart.GetAttributeProperty<double>("HEIGHT");

                    var sn = new Segment3(point.Value, s.Direction, height);
                    // A zero-length segment, such as when HEIGHT is 0, ends the whole attempt with
                    // false instead of trying later segments.
                    if (sn.Length() == 0)
                    {
                        return false;
                    }

                    var profile = cutBeam.Profile.ProfileString;

                    if (randomPart is ElectraRandomTubeQ tube)
                    {
                        // For a tube, the number that GetDoubleFromString reads from the profile
                        // is widened by ExtraDiameterOffset: 20 read from D20 with an offset of 5
                        // gives D25.
                        if (profile.Contains("D"))
                        {
                            var diameter = profile.GetDoubleFromString();
                            var newDiameter = diameter + tube.ExtraDiameterOffset;

                            profile = $"D{newDiameter}";
                        }
                    }

                    // Middle depth and plane centre the profile on the segment, and copying the
                    // tube's rotation keeps the cut aligned with it.
                    var cut = new Beam(sn.NegativeEnd.ToPoint(), sn.PositiveEnd.ToPoint())
                    {
                        Name = "CUTPART",
                        Profile =
                        {
                            ProfileString = profile
                        },
                        Material =
                        {
                            MaterialString = "ANTIMATERIAL"
                        },
                        Position =
                        {
                            Depth = Position.DepthEnum.MIDDLE,
                            Plane = Position.PlaneEnum.MIDDLE,
                            Rotation = cutBeam.Position.Rotation,
                            RotationOffset = cutBeam.Position.RotationOffset
                        },
                        Class = "BlOpCl"
                    };
                    // The cut must exist in the model before it can serve as an operative part.
                    cut.Insert();
                    var boolCut = new Tekla.Structures.Model.BooleanPart
                    {
                        Father = layerPart,
                        OperativePart = cut
                    };

                    if (boolCut.Insert())
                    {
                        randomPart.Guid = boolCut.Identifier.GUID.ToString();
                        // The temporary cut beam is removed only after the boolean insert
                        // succeeds.
                        cut.Delete();
                        return true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in CreateCutBeam in ElectraRandomPolyBeamCreator", e);
        }
        return false;
    }
    
}
