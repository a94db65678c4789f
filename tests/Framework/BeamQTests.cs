/*
 * Inserts a BeamQ into the model, reads the beam back by its ID, and checks that each setting
 * survived the round trip.
 */
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseObjects.Parts;
using Xunit;

namespace TimberFrame.Tests.Framework
{
    public class BeamQTests
    {
        [Fact]
        public void InsertPutsTheBeamWithItsSettingsIntoTheModel()
        {
            var beamQ = new BeamQ
            {
                Name = "STUD", Profile = "38,5*140", Material = "C24", Class = 13,
                Depth = Depth.Behind, Plane = TimberFrame.Framework.BaseObjects.Parts.Plane.Left, Rotation = Rotation.Top
            };

            var inserted = beamQ.Insert(new Segment3(new Vector3(0, 0, 0), new Vector3(0, 0, 2700)));

            // Selecting the beam anew by its ID checks what the model stored, not the object
            // Insert returned.
            var stored = (Beam)new Model().SelectModelObject(new Identifier(inserted.Identifier.ID));
            Assert.Equal("STUD", stored.Name);
            // The profile given as 38,5*140 is expected back with a decimal point, and Class 13 as
            // the string 13.
            Assert.Equal("38.5*140", stored.Profile.ProfileString);
            Assert.Equal("C24", stored.Material.MaterialString);
            Assert.Equal("13", stored.Class);
            Assert.Equal(Position.DepthEnum.BEHIND, stored.Position.Depth);
            Assert.Equal(Position.PlaneEnum.LEFT, stored.Position.Plane);
            Assert.Equal(Position.RotationEnum.TOP, stored.Position.Rotation);
            Assert.Equal(2700, stored.EndPoint.Z);
            // The BeamQ's Guid must match both the model's GUID and the GUID user attribute.
            Assert.Equal(beamQ.Guid, stored.Identifier.GUID.ToString());
            Assert.Equal(beamQ.Guid, stored.GetUserAttributeProperty<string>("GUID"));
        }
    }
}
