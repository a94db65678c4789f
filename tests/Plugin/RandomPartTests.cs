/*
 * Checks loose parts that the user places, built from settings JSON on a 6000-long, 2700-high
 * wall. Each test passes RandomParts, RandomContours or RandomPolyParts entries to Wall.General.
 * It then finds the resulting children by part name and checks their rounded centre lines or
 * contour points and their user attributes. For cuts, it counts the Fitting, CutPlane and
 * BooleanPart objects whose Father is each part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using Xunit;
using static TimberFrame.Tests.Plugin.Wall;

namespace TimberFrame.Tests.Plugin
{
    /// <summary>Loose parts the user places: beams with copies and cuts, contours, poly parts, cutting and split parts.</summary>
    public class RandomPartTests
    {
        /// <summary>
        /// JSON member spliced into a settings object: one string attribute (Type 0), COMMENT =
        /// "loose", which the contour and poly part test reads back from both parts.
        /// </summary>
        private const string Uda = "\"UserDefinedAttributes\": [{\"Name\": \"COMMENT\", \"Type\": 0, \"Value\": \"loose\"}]";

        [Fact]
        public void RandomBeamIsCopiedAndEveryCopyGetsTheCuts()
        {
            // A vertical beam at X 1000 (Z 500 to 1500), copied twice to the right at 600 each. It
            // gets a CutType 1 plane at Z 1200, a CutType 2 plane at Z 600, and a 50*50 boolean
            // beam at Z 1000. The assertions below expect CutType 1 to end up as a Fitting and
            // CutType 2 as a CutPlane on every copy.
            var wall = General("{\"RandomParts\": [{" +
                $"\"NegativeEnd\": {Vector(1000, 500)}, \"PositiveEnd\": {Vector(1000, 1500)}, " +
                "\"HorizontalCopyDirection\": 1, \"HorizontalDistances\": [600, 600], \"VerticalCopyDirection\": 0, " +
                $"\"CutOperations\": [{{\"StartPoint\": {Vector(0, 1200)}, \"EndPoint\": {Vector(6000, 1200)}, \"ThirdPoint\": {{\"X\": 6000, \"Y\": 100, \"Z\": 1200}}, \"CutType\": 1}}, " +
                $"{{\"StartPoint\": {Vector(0, 600)}, \"EndPoint\": {Vector(6000, 600)}, \"ThirdPoint\": {{\"X\": 6000, \"Y\": 100, \"Z\": 600}}, \"CutType\": 2}}], " +
                $"\"BooleanBeams\": [{{\"Profile\": \"50*50\", \"NegativeEnd\": {Vector(0, 1000)}, \"PositiveEnd\": {Vector(6000, 1000)}}}]}}]}}");

            // Sorting by the start X of the rounded centre line puts the original first, followed
            // by its copies in copy order.
            var parts = wall.Beams("RANDOM").OrderBy(b => Line(b)[0].X).ToList();
            // The first centre line starts 50 left of the given X 1000, and each copy lies a
            // further 600 on: 950, 1550, 2150.
            Assert.Equal(new[] { 950.0, 1550, 2150 }, parts.Select(b => Line(b)[0].X));
            // Each part, copies included, stores its own GUID in RANDOM_GUID rather than the
            // original's.
            Assert.All(parts, b => Assert.Equal(b.Identifier.GUID.ToString(), b.GetUserAttributeProperty<string>("RANDOM_GUID")));
            // Shifts 0, 600 and 1200 are the running sums of the HorizontalDistances, paired with
            // the parts in X order.
            foreach (var (part, shift) in parts.Zip(new[] { 0.0, 600, 1200 }, (p, s) => (p, s)))
            {
                // Single fails unless exactly one Fitting belongs to the part, and its plane
                // origin must have moved with the copy by the same shift.
                Assert.Equal(shift, wall.Objects.OfType<Fitting>().Single(f => f.Father.Identifier.ID == part.Identifier.ID).Plane.Origin.X, 3);
                // The copy direction is horizontal, so the CutPlane stays at Z 600 on every copy.
                Assert.Equal(600, wall.Objects.OfType<CutPlane>().Single(c => c.Father.Identifier.ID == part.Identifier.ID).Plane.Origin.Z, 3);
                Assert.Single(wall.Objects.OfType<BooleanPart>(), c => c.Father.Identifier.ID == part.Identifier.ID);
            }
        }

        [Fact]
        public void ACopyOfALooseBeamKeepsTheCutsPlaneAndTheAttributes()
        {
            // A horizontal beam at Z 500 with one copy upward at 800 (VerticalCopyDirection 3). It
            // carries one vertical CutType 2 plane at X 1500.
            var wall = General("{\"RandomParts\": [{" +
                $"\"NegativeEnd\": {Vector(1000, 500)}, \"PositiveEnd\": {Vector(2000, 500)}, \"VerticalCopyDirection\": 3, \"VerticalDistances\": [800], " +
                // A double with a thousands separator before the comment must not stop the comment being written.
                "\"UserDefinedAttributes\": [{\"Name\": \"LENGTH\", \"Type\": 2, \"Value\": \"1,234.5\"}, {\"Name\": \"COMMENT\", \"Type\": 0, \"Value\": \"loose\"}], " +
                $"\"CutOperations\": [{{\"StartPoint\": {Vector(1500, 0)}, \"EndPoint\": {Vector(1500, 2700)}, \"ThirdPoint\": {{\"X\": 1500, \"Y\": 100, \"Z\": 2700}}, \"CutType\": 2}}]}}]}}");

            var cuts = wall.Objects.OfType<CutPlane>().ToList();
            // The original plane's origin is at Z 0, from its StartPoint, and the copy's plane
            // sits 800 higher, the vertical copy distance.
            Assert.Equal(new[] { 0.0, 800 }, cuts.Select(c => c.Plane.Origin.Z).OrderBy(z => z));
            // The plane's Y axis, normalised and rounded to three decimals, stays (0, 1, 0) on the
            // copy, so copying moves the plane without turning it.
            Assert.All(cuts, c => Assert.Equal((0.0, 1.0, 0.0), (Math.Round(c.Plane.AxisY.GetNormal().X, 3), Math.Round(c.Plane.AxisY.GetNormal().Y, 3), Math.Round(c.Plane.AxisY.GetNormal().Z, 3))));
            var parts = wall.Beams("RANDOM");
            // The original plus its one copy.
            Assert.Equal(2, parts.Count);
            Assert.All(parts, p => Assert.Equal("loose", p.GetUserAttributeProperty<string>("COMMENT")));
        }

        [Fact]
        public void RandomContourAndPolyPartArePlacedOnTheirPointsWithTheirAttributes()
        {
            // A three-point contour and a three-point poly part, both carrying the Uda attribute.
            var wall = General("{" +
                $"\"RandomContours\": [{{\"Points\": [{Vector(4000, 500)}, {Vector(4500, 500)}, {Vector(4500, 1000)}], {Uda}}}], " +
                $"\"RandomPolyParts\": [{{\"Profile\": \"50*50\", \"Points\": [{Vector(500, 2000)}, {Vector(1500, 2000)}, {Vector(1500, 2400)}], {Uda}}}]}}");

            // Assert.Single with a predicate returns the match and fails if none or more than one
            // plate is named RANDOM.
            var contour = Assert.Single(wall.Objects.OfType<ContourPlate>(), p => p.Name == "RANDOM");
            // The contour keeps the given points in their given order.
            Assert.Equal(new[] { 4000.0, 4500, 4500 }, contour.Contour.ContourPoints.Cast<Point>().Select(p => p.X));
            var poly = Assert.Single(wall.Objects.OfType<PolyBeam>(), p => p.Name == "RANDOM");
            // The poly beam's centre line follows the given points' Z values in order: 2000, 2000,
            // 2400.
            Assert.Equal(new[] { 2000.0, 2000, 2400 }, Line(poly).Select(p => p.Z));
            // Both parts get TQ_PART_TYPE "RANDOM" in addition to the COMMENT from Uda.
            Assert.All(new Part[] { contour, poly }, p => Assert.Equal(("RANDOM", "loose"), (p.GetUserAttributeProperty<string>("TQ_PART_TYPE"), p.GetUserAttributeProperty<string>("COMMENT"))));
        }

        [Fact]
        public void CuttingPartCutsTheStudsItCrossesAndSplitPartStopsAtThem()
        {
            // CUTTER (ObjectType 1) runs the whole length at Z 1000 with a CutProfile. SPLIT
            // (ObjectType 3) runs the whole length at Z 2000 with profile 38*100.
            var wall = General("{\"RandomParts\": [" +
                $"{{\"Name\": \"CUTTER\", \"NegativeEnd\": {Vector(0, 1000)}, \"PositiveEnd\": {Vector(6000, 1000)}, \"Profile\": \"20*20\", \"CutProfile\": \"20*20\", \"ObjectType\": 1}}, " +
                $"{{\"Name\": \"SPLIT\", \"NegativeEnd\": {Vector(0, 2000)}, \"PositiveEnd\": {Vector(6000, 2000)}, \"Profile\": \"38*100\", \"ObjectType\": 3}}]}}");

            // The cutting part leaves no beam of its own among the children.
            Assert.Empty(wall.Beams("CUTTER"));
            // Every stud is crossed by the cutter at Z 1000, so each has exactly one BooleanPart.
            Assert.All(wall.Beams("STIJL"), stud => Assert.Single(wall.Objects.OfType<BooleanPart>(), c => c.Father.Identifier.ID == stud.Identifier.ID));
            var pieces = wall.Beams("SPLIT").Select(Line).OrderBy(l => l[0].X).ToList();
            // The split part becomes ten pieces, one per gap between the studs it meets.
            Assert.Equal(10, pieces.Count);
            // Neither end reaches 0 or 6000, because the pieces stop short of the end studs: the
            // first spans 76 to 581 and the last 5423 to 5924.
            Assert.Equal((76.0, 581.0), (pieces[0][0].X, pieces[0][1].X));
            Assert.Equal((5423.0, 5924.0), (pieces[9][0].X, pieces[9][1].X));
        }
    }
}
