/*
 * Places every user-defined free beam from the plugin input into the Tekla model, copies it along
 * one or two axes, and applies cuts and boolean parts to the original and each copy. Create runs
 * each part through a fixed order: insert, tag and register the beam, build copies, then run cut
 * operations and boolean parts. The array methods fill the part's ArrayParts and ArrayedParts
 * lists, and the cutting loops in Create later read ArrayParts. Cuts and boolean shapes are
 * defined once in the original's coordinates and moved onto each copy by the offset between the
 * two parts' origins. Each method catches and logs its own exceptions; an exception in Create's
 * loop stops the parts still left.
 */
using System;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Interfaces;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.UserDefinedCreators;
using TimberFrame.PluginCode.Plugin.Profiles.Enums;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;
using Tekla.Common.Geometry;

namespace TimberFrame.PluginCode.Plugin.Creators.RandomCreators
{
    internal class RandomCreator
    {
        private readonly PluginInput _input;
        public RandomCreator(PluginInput input)
        {
            _input = input;
        }

        public void Create()
        {
            try
            {
                // Stanchions are skipped; every other part type is inserted as a beam.
                foreach (var randomPart in _input.ViewModel.General.RandomParts)
                {
                    // A null cut list becomes empty, so the cut loop further down can run without
                    // a null check.
                    randomPart.CutOperations ??= new();
                    if (randomPart.PartType == PartType.Stanchion) continue;

                    var negativeEnd1 = randomPart.NegativeEnd;
                    var positiveEnd1 = randomPart.PositiveEnd;
                    var segment = new Segment3(negativeEnd1, positiveEnd1);
                    var insertedBeam = randomPart.Insert(segment, randomPart.Zone);
                    // The user property RANDOM_GUID stores the new part's own model GUID.
                    insertedBeam.SetUserProperty("RANDOM_GUID", insertedBeam.Identifier.GUID.ToString());
                    new UdaRandomCreator(randomPart, insertedBeam).Create();
                    PartTracker.AddRandomPart(insertedBeam);

                    // Both lists are rebuilt on each run so copies from an earlier run are not cut
                    // again.
                    randomPart.ArrayParts = new();
                    randomPart.ArrayedParts = new();
                    // A full array needs both directions; if either is None a warning is logged
                    // and no copies are made.
                    if (randomPart.UseFullArray == true)
                    {
                        if (randomPart.VerticalCopyDirection == Enums.CopyDirection.None ||
                            randomPart.HorizontalCopyDirection == Enums.CopyDirection.None)
                        {
                            this.LogWarning("Beide richtingen voor de array moeten ingevuld worden om een volledige array te kunnen maken.");
                        }
                        else
                        {
                            // The horizontal row must come first: it sets a null
                            // HorizontalDistances to an empty list, which ArrayCrossPart then
                            // loops over without its own check. With vertical [500, 500] and
                            // horizontal [600], this call adds the copy at H600, and the cross
                            // call adds V500, V500+H600, V1000 and V1000+H600, for a 3 by 2 grid
                            // that includes the original.
                            ArrayHorizontalPart(randomPart, negativeEnd1, positiveEnd1);
                            ArrayCrossPart(randomPart, negativeEnd1, positiveEnd1);
                        }
                    }
                    else
                    {
                        // Without the full array, each direction that is set makes only its own
                        // single row of copies.
                        if (randomPart.VerticalCopyDirection != Enums.CopyDirection.None)
                            ArrayVerticalPart(randomPart, negativeEnd1, positiveEnd1);
                        if (randomPart.HorizontalCopyDirection != Enums.CopyDirection.None)
                            ArrayHorizontalPart(randomPart, negativeEnd1, positiveEnd1);
                    }

                    var model = new Model();
                    foreach (var cut in randomPart.CutOperations)
                    {
                        // Disabled cuts are skipped for the original. Copies still get them below,
                        // but CreateOperation only acts on Fitting and TrimLine.
                        if (cut.CutType != Enums.CutType.Disabled) CreateCutOperationStart(insertedBeam, cut, segment);

                        foreach (var arrayPart in randomPart.ArrayParts)
                        {
                            // Looks up each copy's model part by its Guid; anything that doesn't
                            // resolve to a Part is skipped.
                            var modelObject = model.SelectModelObject(new Identifier(arrayPart.Guid));
                            if (modelObject is not Tekla.Structures.Model.Part arrayedPart) continue;

                            // The offset between origins moves the cut's points onto the copy. An
                            // original at (0,0,0) and a copy at (0,600,0) give (0,600,0).
                            Vector3 moveVector = (arrayedPart.GetCoordinateSystem().Origin - insertedBeam.GetCoordinateSystem().Origin).ToVector3();
                            CreateCutOperation(arrayPart, cut, segment, moveVector);
                        }
                    }

                    // Boolean shapes on the original are used at their stored coordinates, with no
                    // offset.
                    foreach (var booleanBeam in randomPart.BooleanBeams)
                    {
                        CreateBooleanBeam(insertedBeam, booleanBeam);
                    }
                    foreach (var booleanContour in randomPart.BooleanContours)
                    {
                        CreateBooleanContour(insertedBeam, booleanContour);
                    }
                    foreach (var booleanPolyBeam in randomPart.BooleanPolyBeams)
                    {
                        CreateBooleanPolyBeam(insertedBeam, booleanPolyBeam);
                    }
                    //Cutting for the array items
                    foreach (var arrayPart in randomPart.ArrayParts)
                    {
                        var modelObject = model.SelectModelObject(new Identifier(arrayPart.Guid));
                        if (modelObject is not Tekla.Structures.Model.Part arrayedPart) continue;

                        var moveVector = (arrayedPart.GetCoordinateSystem().Origin - insertedBeam.GetCoordinateSystem().Origin).ToVector3();

                        foreach (var booleanBeam in arrayPart.BooleanBeams)
                        {
                            CreateBooleanBeam(arrayedPart, booleanBeam, moveVector);
                        }
                        foreach (var booleanContour in arrayPart.BooleanContours)
                        {
                            CreateBooleanContour(arrayedPart, booleanContour, moveVector);
                        }
                        foreach (var booleanPolyBeam in arrayPart.BooleanPolyBeams)
                        {
                            CreateBooleanPolyBeam(arrayedPart, booleanPolyBeam, moveVector);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in Create in RandomCreator", exception);
            }
        }

        /// <summary>
        /// Builds the poly beam from the stored points, shifted when a move vector is given, then
        /// inserts it as the cutting part of a boolean on the target part.
        /// </summary>
        private void CreateBooleanPolyBeam(Tekla.Structures.Model.Part teklaPart, PolyBeamQ part, Vector3? moveVector = null)
        {
            try
            {
                // Unshifted points are built first and replaced only when an offset is given.
                var polyPoints = part.Points.Select(s => new PolyPointQ(s)).ToList();
                if (moveVector is not null)
                {
                    var points = part.Points.Select(s => s + moveVector.Value).ToList();
                    polyPoints = points.Select(s => new PolyPointQ(s)).ToList();
                }
                var myPart = part.Insert(polyPoints);
                myPart.Class = "BlOpCl";

                var booleanPart = new BooleanPart
                {
                    Father = teklaPart,
                    OperativePart = myPart
                };
                // The temporary poly beam is deleted only when the boolean insert returns true.
                if (booleanPart.Insert())
                {
                    myPart.Delete();
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateBooleanPolyBeam in RandomCreator", exception);
            }
        }

        /// <summary>
        /// Same steps as the poly beam version, with a contour plate as the cutting part.
        /// </summary>
        private void CreateBooleanContour(Tekla.Structures.Model.Part teklaPart, ContourPlateQ part, Vector3? moveVector = null)
        {
            try
            {
                var polyPoints = part.Points.Select(s => new PolyPointQ(s)).ToList();
                if (moveVector is not null)
                {
                    var points = part.Points.Select(s => s + moveVector.Value).ToList();
                    polyPoints = points.Select(s => new PolyPointQ(s)).ToList();
                }
                var myPlate = part.Insert(polyPoints);
                myPlate.Class = "BlOpCl";

                var booleanPart = new BooleanPart
                {
                    Father = teklaPart,
                    OperativePart = myPlate
                };
                // The temporary plate is deleted only when the boolean insert returns true.
                if (booleanPart.Insert())
                {
                    myPlate.Delete();
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateBooleanContour in RandomCreator", exception);
            }
        }

        /// <summary>
        /// Inserts a cutting beam between the stored ends, both moved by the offset when one is
        /// given, and joins it to the target part as a boolean cut.
        /// </summary>
        private void CreateBooleanBeam(Tekla.Structures.Model.Part teklaPart, BeamQ booleanBeam, Vector3? moveVector = null)
        {
            try
            {
                var segment = new Segment3(booleanBeam.NegativeEnd, booleanBeam.PositiveEnd);
                if (moveVector is not null)
                {
                    segment = new Segment3(booleanBeam.NegativeEnd + moveVector.Value, booleanBeam.PositiveEnd + moveVector.Value);
                }
                var myBeam = booleanBeam.Insert(segment);
                myBeam.Class = "BlOpCl";

                var booleanPart = new BooleanPart
                {
                    Father = teklaPart,
                    OperativePart = myBeam
                };
                // The temporary beam is deleted only when the boolean insert returns true.
                if (booleanPart.Insert())
                {
                    myBeam.Delete();
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateBooleanBeam in RandomCreator", exception);
            }
        }

        /// <summary>
        /// Builds the off-row cells of a full grid. Each vertical step is cumulative, so distances
        /// [500, 500] give rows at 500 and 1000. Each row gets one copy, followed by its own
        /// horizontal run that starts from that row's segment.
        /// </summary>
        private void ArrayCrossPart(RandomBeamQ randomPart, Vector3 negativeEnd, Vector3 positiveEnd)
        {
            try
            {
                randomPart.VerticalDistances ??= new();
                // With no vertical distances, no rows are made; only the original and any
                // horizontal row stay.
                if (!randomPart.VerticalDistances.Any()) return;
                var verticalCopyUnitVector = randomPart.GetCopyDirection(_input, randomPart.VerticalCopyDirection);
                var moveSegment = new Segment3(negativeEnd, positiveEnd);
                foreach (var verticalDistance in randomPart.VerticalDistances)
                {
                    var cloneRandom = randomPart.CloneRandom();
                    // The segment is moved again from its last position, not from the original, so
                    // distances add up.
                    moveSegment = moveSegment.Translate(verticalDistance * verticalCopyUnitVector);
                    var insertedBeam = cloneRandom.Insert(moveSegment, randomPart.Zone);
                    insertedBeam.SetUserProperty("RANDOM_GUID", insertedBeam.Identifier.GUID.ToString());
                    new UdaRandomCreator(cloneRandom, insertedBeam).Create();
                    randomPart.ArrayParts.Add(cloneRandom);
                    // Stores the copy's ends and model GUID as a record of the array.
                    randomPart.ArrayedParts.Add(new PartArray
                    {
                        NegativeEnd = moveSegment.NegativeEnd,
                        PositiveEnd = moveSegment.PositiveEnd,
                        Guid = insertedBeam.Identifier.GUID
                    });
                    PartTracker.AddRandomPart(insertedBeam);

                    var horizontalCopyUnitVector = randomPart.GetCopyDirection(_input, randomPart.HorizontalCopyDirection);
                    // The horizontal run starts again from the current vertical row, so its
                    // offsets add up within that row only.
                    var horizontalMoveSegment = moveSegment;
                    foreach (var horizontalDistance in randomPart.HorizontalDistances)
                    {
                        var cloneRandom2 = randomPart.CloneRandom();
                        horizontalMoveSegment = horizontalMoveSegment.Translate(horizontalDistance * horizontalCopyUnitVector);
                        var insertedBeam2 = cloneRandom2.Insert(horizontalMoveSegment, randomPart.Zone);
                        insertedBeam2.SetUserProperty("RANDOM_GUID", insertedBeam2.Identifier.GUID.ToString());
                        new UdaRandomCreator(cloneRandom2, insertedBeam2).Create();
                        randomPart.ArrayParts.Add(cloneRandom2);
                        randomPart.ArrayedParts.Add(new PartArray
                        {
                            NegativeEnd = horizontalMoveSegment.NegativeEnd,
                            PositiveEnd = horizontalMoveSegment.PositiveEnd,
                            Guid = insertedBeam2.Identifier.GUID
                        });
                        PartTracker.AddRandomPart(insertedBeam2);
                    }
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in ArrayVerticalPart in RandomCreator", exception);
            }
        }

        /// <summary>
        /// Makes one row of copies along the vertical direction. Each distance moves on from the
        /// previous copy, and each copy is registered in the same way as the original.
        /// </summary>
        private void ArrayVerticalPart(RandomBeamQ randomPart, Vector3 negativeEnd, Vector3 positiveEnd)
        {
            try
            {
                randomPart.VerticalDistances ??= new();
                // An empty or null distance list makes no copies.
                if (!randomPart.VerticalDistances.Any()) return;
                var segment = new Segment3(negativeEnd, positiveEnd);
                var verticalCopyUnitVector = randomPart.GetCopyDirection(_input, randomPart.VerticalCopyDirection);
                foreach (var verticalDistance in randomPart.VerticalDistances)
                {
                    var cloneRandom = randomPart.CloneRandom();
                    segment = segment.Translate(verticalDistance * verticalCopyUnitVector);
                    var insertedBeam = cloneRandom.Insert(segment, randomPart.Zone);
                    insertedBeam.SetUserProperty("RANDOM_GUID", insertedBeam.Identifier.GUID.ToString());
                    new UdaRandomCreator(cloneRandom, insertedBeam).Create();
                    randomPart.ArrayParts.Add(cloneRandom);
                    randomPart.ArrayedParts.Add(new PartArray
                    {
                        NegativeEnd = segment.NegativeEnd,
                        PositiveEnd = segment.PositiveEnd,
                        Guid = insertedBeam.Identifier.GUID
                    });
                    PartTracker.AddRandomPart(insertedBeam);
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in ArrayVerticalPart in RandomCreator", exception);
            }
        }

        /// <summary>
        /// Makes one row of copies along the horizontal direction. Its local names say vertical,
        /// but it reads HorizontalDistances and HorizontalCopyDirection. Distances add up as in the
        /// vertical row.
        /// </summary>
        private void ArrayHorizontalPart(RandomBeamQ randomPart, Vector3 negativeEnd, Vector3 positiveEnd)
        {
            try
            {
                randomPart.HorizontalDistances ??= new();
                // An empty or null distance list makes no copies.
                if (!randomPart.HorizontalDistances.Any()) return;
                var segment = new Segment3(negativeEnd, positiveEnd);
                var verticalCopyUnitVector = randomPart.GetCopyDirection(_input, randomPart.HorizontalCopyDirection);
                foreach (var verticalDistance in randomPart.HorizontalDistances)
                {
                    var cloneRandom = randomPart.CloneRandom();
                    segment = segment.Translate(verticalDistance * verticalCopyUnitVector);
                    var insertedBeam = cloneRandom.Insert(segment, randomPart.Zone);
                    insertedBeam.SetUserProperty("RANDOM_GUID", insertedBeam.Identifier.GUID.ToString());
                    new UdaRandomCreator(cloneRandom, insertedBeam).Create();
                    randomPart.ArrayParts.Add(cloneRandom);
                    randomPart.ArrayedParts.Add(new PartArray
                    {
                        NegativeEnd = segment.NegativeEnd,
                        PositiveEnd = segment.PositiveEnd,
                        Guid = insertedBeam.Identifier.GUID
                    });
                    PartTracker.AddRandomPart(insertedBeam);
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in ArrayVerticalPart in RandomCreator", exception);
            }
        }

        /// <summary>
        /// Applies a cut to the original beam, but only when its model identifier is valid.
        /// </summary>
        private void CreateCutOperationStart(Tekla.Structures.Model.Part teklaBeam, CutOperation cut, Segment3 segment)
        {
            try
            {
                if (!teklaBeam.Identifier.IsValid()) return;
                CreateOperation(teklaBeam, cut, segment);
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateCutOperationStart in RandomCreator", exception);
            }
        }

        /// <summary>
        /// Applies a cut to a copy. Only a copy that resolves to a Beam gets it; other object types
        /// are skipped.
        /// </summary>
        private void CreateCutOperation(IRandomQ arrayPart, CutOperation cutOperation, Segment3 partSegment, Vector3 moveVector)
        {
            try
            {
                var model = new Model();
                if (model.SelectModelObject(new Identifier(arrayPart.Guid)) is Beam myBeam)
                {
                    // The cut is cloned so that moving its three points leaves the original's cut
                    // definition unchanged for later copies.
                    var cloneCut = cutOperation.Clone();
                    cloneCut.StartPoint = cutOperation.StartPoint + moveVector;
                    cloneCut.EndPoint = cutOperation.EndPoint + moveVector;
                    cloneCut.ThirdPoint = cutOperation.ThirdPoint + moveVector;
                    CreateOperation(myBeam, cloneCut, partSegment);
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateCutOperation in RandomCreator", exception);
            }
        }

        /// <summary>
        /// The cut plane starts at StartPoint, takes its X axis from StartPoint toward EndPoint and
        /// its Y axis from EndPoint toward ThirdPoint. The segment parameter is not used to build
        /// the plane. Only Fitting and TrimLine cut types create anything; other types do nothing.
        /// </summary>
        private void CreateOperation(Tekla.Structures.Model.Part teklaBeam, CutOperation cut, Segment3 segment)
        {
            try
            {
                var v1 = cut.StartPoint;
                var v2 = cut.EndPoint;
                var myLine = new Segment3(v1, v2);
                var myLine2 = new Segment3(v2, cut.ThirdPoint);
                var p = new Tekla.Structures.Model.Plane
                {
                    Origin = v1.ToPoint(),
                    AxisX = myLine.Direction.ToVector(),
                    AxisY = myLine2.Direction.ToVector()
                };

                if (cut.CutType == Enums.CutType.Fitting)
                {
                    var fitting = new Fitting
                    {
                        Plane = p,
                        Father = teklaBeam
                    };
                    fitting.Insert();
                }

                if (cut.CutType == Enums.CutType.TrimLine)
                {
                    // Negating the Y axis reverses the plane normal (X × Y), which switches the
                    // side that the cut plane removes.
                    if (cut.SwitchSide == true) p.AxisY *= -1;
                    var cutPart = new CutPlane
                    {
                        Plane = p,
                        Father = teklaBeam
                    };
                    cutPart.Insert();
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in CreateOperation in RandomCreator", exception);
            }
        }
    }
}
