/*
 * Derives planes and faces of a beam from its centre line and its solid. The plane helpers rebuild
 * a segment from the first two centre-line points and use its direction crossed with the Z axis as
 * the side normal; the positive and negative side planes sit half the WIDTH property either side
 * of the centre line. The closest and furthest helpers choose between those two side planes, and
 * the face helpers filter the solid's faces by their orientation to the beam axis.
 */
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace TimberDimensions.Framework.BaseExtensions
{
    public static class ExtendBeam
    {
        /// <summary>
        /// The normal is perpendicular to both the beam direction and the Z axis, and the plane
        /// passes through the first centre-line point.
        /// </summary>
        public static Plane3 GetCenterPlaneInY(this Beam beam)
        {
            // Only indices 0 and 1 are read, so a centre line with fewer than two points makes the
            // list indexer throw.
            var point3List = ((Part)beam).GetCenterLine(false).Cast<Point>().ToList().ToVector3List();
            var segment3 = new Segment3(point3List[0], point3List[1]);

            var beamNormalPlaneYVector = segment3.Direction.UnitCross(UnitVector3.UnitZ);
            var plane3 = new Plane3(beamNormalPlaneYVector,
                                                    segment3.Origin);

            return plane3;
        }

        /// <summary>
        /// The beam direction is the normal, so this is a cross-section plane through the first
        /// centre-line point.
        /// </summary>
        public static Plane3 GetCenterPlaneInX(this Beam beam)
        {
            var point3List = ((Part)beam).GetCenterLine(false).Cast<Point>().ToList().ToVector3List();
            var segment3 = new Segment3(point3List[0], point3List[1]);
            var plane3 = new Plane3(segment3.Direction, segment3.Origin);

            return plane3;
        }

        public static Plane3 GetNegativePlane(this Beam beam)
        {
            var point3List = ((Part)beam).GetCenterLine(false).Cast<Point>().ToList().ToVector3List();
            var segment3 = new Segment3(point3List[0], point3List[1]);

            var beamNormalPlaneYVector = segment3.Direction.UnitCross(UnitVector3.UnitZ);

            // Half the WIDTH property; for example a width of 120 shifts the plane 60 along the
            // negative side normal.
            var width = beam.GetAttributeProperty<double>("WIDTH") * 0.5;
            var centerLinePlaneTranslated = segment3.Translate(-beamNormalPlaneYVector, width);

            // The normal is flipped so that it points outward, away from the centre line.
            return new Plane3(-beamNormalPlaneYVector, centerLinePlaneTranslated.Origin);
        }

        public static Plane3 GetPositivePlane(this Beam beam)
        {
            var point3List = ((Part)beam).GetCenterLine(false).Cast<Point>().ToList().ToVector3List();
            var segment3 = new Segment3(point3List[0], point3List[1]);

            var beamNormalPlaneYVector = segment3.Direction.UnitCross(UnitVector3.UnitZ);

            var width = beam.GetAttributeProperty<double>("WIDTH") * 0.5;
            var centerLinePlaneTranslated = segment3.Translate(beamNormalPlaneYVector, width);

            return new Plane3(beamNormalPlaneYVector, centerLinePlaneTranslated.Origin);
        }

        /// <summary>
        /// Both side planes are rebuilt on every call and the choice is left to the Vector3
        /// extension.
        /// </summary>
        public static Plane3 GetClosestPlaneToPoint(this Beam beam, Vector3 vector)
        {
            var negativePlane = GetNegativePlane(beam);
            var positivePlane = GetPositivePlane(beam);
            return vector.GetClosestPlaneToPoint(negativePlane, positivePlane);
        }

        public static Plane3 GetFurthestPlaneToPoint(this Beam beam, Vector3 vector)
        {
            var negativePlane = GetNegativePlane(beam);
            var positivePlane = GetPositivePlane(beam);

            var closestPlane = vector.GetClosestPlaneToPoint(negativePlane, positivePlane);

            // If the closest plane equals the negative plane the positive one is returned,
            // otherwise the negative one.
            return negativePlane.Equals(closestPlane) ? positivePlane : negativePlane;
        }

        /// <summary>
        /// Only faces whose normal is parallel to direction are kept, which can include faces
        /// pointing both ways; the face with the largest DistanceTo value wins, the first one on
        /// ties. With no matching face, Max throws on the empty list.
        /// </summary>
        public static Face3 GetFurthestFace(this Beam beam, UnitVector3 direction, Vector3 testPoint)
        {
            var faces = beam.GetObjectSolid().GetSolidFaces();

            var facesInDirection = faces
                .Where(f => f.Normal.ParallelTo(direction))
                .ToList();

            var distances = facesInDirection
                .Select(f => f.Plane.DistanceTo(testPoint))
                .ToList();

            var maxDistance = distances.Max();
            var maxDistanceIndex = distances.IndexOf(maxDistance);
            var face = facesInDirection[maxDistanceIndex];

            return face;
        }

        /// <summary>
        /// The absolute value makes a face behind the start point count the same as one in front of
        /// it.
        /// </summary>
        public static Face3 GetStartFace(this Beam beam)
        {
            var startPoint = beam.StartPoint.ToVector3();

            // Get real Faces
            var faces = beam.GetFrontFaces();

            // Returns the end face whose plane lies nearest the start point; null when none is
            // found.
            return faces.OrderBy(f => System.Math.Abs(f.Plane.DistanceTo(startPoint))).FirstOrDefault();
        }

        /// <summary>
        /// Keeps the faces not parallel to the centre line, such as end faces and cuts across the
        /// axis. The solid is built in NORMAL mode, and the shared static creation type is then set
        /// to HIGH_ACCURACY, whatever it was before the call.
        /// </summary>
        public static System.Collections.Generic.List<Face3> GetFrontFaces(this Beam beam)
        {
            var startPoint = beam.StartPoint.ToVector3();
            var endPoint = beam.EndPoint.ToVector3();

            UnitVector3 beamCenterLine = new Segment3(startPoint, endPoint).Direction;

            ModelObjectSolidExtension.PartSolidCreationType =
                Tekla.Structures.Model.Solid.SolidCreationTypeEnum.NORMAL;

            var beamSolid = beam.GetObjectSolid();
            var beamFaces = beamSolid.GetSolidFaces().ToList();
            var realBeamFaces = beamFaces.Where(f => !f.ParallelTo(beamCenterLine)).ToList();

            ModelObjectSolidExtension.PartSolidCreationType =
                Tekla.Structures.Model.Solid.SolidCreationTypeEnum.HIGH_ACCURACY;

            return realBeamFaces;
        }
    }
}
