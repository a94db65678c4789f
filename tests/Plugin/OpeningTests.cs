/*
 * Builds walls with a window or a door and checks the framing members around the opening by name,
 * orientation and height. Horizontal and Z classify the beams that are found. The tests cover the
 * window's frame, header and sill, bottom-plate pieces split at a door, studs above and below the
 * header line, and a door's frame.
 */
using System;
using System.Linq;
using Tekla.Structures.Model;
using Xunit;

namespace TimberFrame.Tests.Plugin
{
    public class OpeningTests
    {
        /// <summary>
        /// A beam counts as horizontal when its ends differ in Z by less than 1.
        /// </summary>
        private static bool Horizontal(Beam b) => Math.Abs(b.EndPoint.Z - b.StartPoint.Z) < 1;

        /// <summary>
        /// The height taken from the beam's first centre-line point.
        /// </summary>
        private static double Z(Beam b) => ((Tekla.Structures.Geometry3d.Point)b.GetCenterLine(false)[0]).Z;

        [Fact]
        public void WindowGetsHeaderSillAndFrameAroundIt()
        {
            var wall = new Wall(Wall.Rectangle(6000, 2700,
                "{\"General\": {\"Openings\": [{\"CenterPoint\": {\"X\": 3000, \"Y\": 0, \"Z\": 1400}, \"Width\": 1210, \"Height\": 1210, \"TopLevel\": 2100}]}}"));

            var frame = wall.Beams("STELKOZIJN");
            // A window gets four STELKOZIJN members, one on each side.
            Assert.Equal(4, frame.Count);
            var top = frame.Where(Horizontal).Max(Z);
            var bottom = frame.Where(Horizontal).Min(Z);
            // Two horizontal REGEL beams lie above the frame's top and below Z 2600.
            Assert.Equal(2, wall.Beams("REGEL").Count(b => Horizontal(b) && Z(b) > top && Z(b) < 2600));
            Assert.Equal(2, wall.Beams("RAVEELING").Count(b => Horizontal(b) && Z(b) < bottom));
            // Each horizontal RAVEELING is 1268 long, the width of the window with its frame.
            Assert.All(wall.Beams("RAVEELING").Where(Horizontal), b => Assert.Equal(1268, Math.Abs(b.EndPoint.X - b.StartPoint.X), 0));
        }

        [Fact]
        public void EveryPieceOfABottomPlateSplitAtADoorIsConnectedToItsStuds()
        {
            var wall = new Wall(Wall.Rectangle(12000, 2700, "{\"General\": {\"ConnectionModel\": {\"Create\": true}, \"Openings\": [{\"CenterPoint\": " +
                "{\"X\": 2000, \"Y\": 0, \"Z\": 1100}, \"Width\": 1000, \"Height\": 2200, \"TopLevel\": 2200, \"WindowType\": 1, \"SillType\": 1}]}}"));

            // Pieces of the bottom plate are REGEL beams lying wholly below Z 38.
            var pieces = wall.Beams("REGEL").Where(b => Wall.Line(b).All(p => p.Z < 38)).ToList();
            Assert.Equal(3, pieces.Count);
            // Each piece is the father of at least one boolean part.
            Assert.All(pieces, piece => Assert.Contains(wall.Objects.OfType<BooleanPart>(), c => c.Father.Identifier.ID == piece.Identifier.ID));
        }

        [Fact]
        public void ContinuousStudsAboveTheHeaderLineUpWithTheStudsCutBelowIt()
        {
            var wall = new Wall(Wall.Rectangle(6000, 2700,
                "{\"General\": {\"Openings\": [{\"CenterPoint\": {\"X\": 3000, \"Y\": 0, \"Z\": 1400}, \"Width\": 1210, \"Height\": 1210, \"TopLevel\": 2100, " +
                "\"ContinuousOutsideProfilesLeft\": 3, \"ContinuousOutsideProfilesRight\": 3, \"NumberOfFullLeftProfiles\": 3, \"NumberOfFullRightProfiles\": 3}]}}"));

            var lines = wall.Objects.OfType<Beam>().Where(b => !Horizontal(b)).Select(Wall.Line).ToList();
            // Studs cut below the header end at 2129: three on each side, six in all.
            var cut = lines.Where(l => l.Max(p => p.Z) == 2129).ToList();
            Assert.Equal(6, cut.Count);
            Assert.All(cut, l => Assert.Equal(38, l.Min(p => p.Z)));
            var above = lines.Where(l => l.Min(p => p.Z) == 2205).Select(l => l[0].X).ToList();
            // Each cut stud's X matches a stud that starts at 2205, above the header.
            Assert.All(cut, l => Assert.Contains(l[0].X, above));
        }

        [Fact]
        public void WithoutAHeaderTheStudsBesideTheOpeningStayUpright()
        {
            var wall = new Wall(Wall.Rectangle(6000, 2700,
                "{\"General\": {\"Openings\": [{\"CenterPoint\": {\"X\": 3000, \"Y\": 0, \"Z\": 1400}, \"Width\": 1210, \"Height\": 1210, \"TopLevel\": 2100, " +
                "\"ContinuousOutsideProfilesLeft\": 2, \"ContinuousOutsideProfilesRight\": 2, \"NumberOfFullLeftProfiles\": 3, \"NumberOfFullRightProfiles\": 3, \"TopQ\": {\"Create\": false}}]}}"));

            // With TopQ not created, every non-horizontal beam keeps the same X at both ends,
            // within 1.
            Assert.All(wall.Objects.OfType<Beam>().Where(b => !Horizontal(b)), b => Assert.Equal(b.StartPoint.X, b.EndPoint.X, 1));
        }

        [Fact]
        public void DoorGetsAHeaderAndAFrameOpenAtTheBottom()
        {
            var wall = new Wall(Wall.Rectangle(6000, 2700,
                "{\"General\": {\"Openings\": [{\"CenterPoint\": {\"X\": 2000, \"Y\": 0, \"Z\": 1100}, \"Width\": 1000, \"Height\": 2200, \"TopLevel\": 2200, \"WindowType\": 1}]}}"));

            var frame = wall.Beams("STELKOZIJN");
            // A door's frame has three members, of which only one is horizontal.
            Assert.Equal(3, frame.Count);
            Assert.Single(frame, Horizontal);
            Assert.Equal(2, wall.Beams("REGEL").Count(b => Horizontal(b) && Z(b) > 2200 && Z(b) < 2600));
            // No horizontal RAVEELING is made below a door.
            Assert.DoesNotContain(wall.Beams("RAVEELING"), Horizontal);
        }
    }
}
