using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;

namespace TimberFrame.Framework.BaseExtensions
{
	public static class ExtendBeam
	{
		/// <summary>Creates a plane in the center of the beam in Y.</summary>
		public static Plane3 GetCenterPlaneInY(this Beam beam)
		{
			// Only the first two centre-line points are used, so the line must supply at least
			// two.
			var points = beam.GetCenterLine(false).Cast<Point>().ToVector3List();
			var seg = new Segment3(points[0], points[1]);
			// The normal is horizontal and perpendicular to the beam axis; for a beam along global
			// Z, the cross product has zero length.
			var xVec = seg.Direction.UnitCross(UnitVector3.UnitZ);
			var plane = new Plane3(xVec, seg.Origin);
			return plane;
		}

		/// <summary>Creates a plane in the center of the beam in X.</summary>
		public static Plane3 GetCenterPlaneInX(this Beam beam)
		{
			var points = beam.GetCenterLine(false).Cast<Point>().ToVector3List();
			var seg = new Segment3(points[0], points[1]);
			// The normal runs along the beam axis, so this plane cuts across the beam at the
			// segment origin.
			var plane = new Plane3(seg.Direction, seg.Origin);
			return plane;
		}

		/// <summary>Creates a plane on the negative side of the beam, half the width away from its center line.</summary>
		public static Plane3 GetNegativePlane(this Beam beam)
		{
			var points = beam.GetCenterLine(false).Cast<Point>().ToVector3List();
			var seg = new Segment3(points[0], points[1]);
			var yVec = seg.Direction.UnitCross(UnitVector3.UnitZ);
			// For example, a WIDTH of 90 places the side plane 45 from the centre line.
			var halfWidth = beam.GetAttributeProperty<double>("WIDTH") * 0.5;
			var negativeWidthSeg = seg.Translate(-yVec, halfWidth);
			// The normal points outward, so the negative and positive planes face away from each
			// other.
			return new Plane3(-yVec, negativeWidthSeg.Origin);
		}
		
		/// <summary>Creates a plane on the positive side of the beam, half the width away from its center line.</summary>
		public static Plane3 GetPositivePlane(this Beam beam)
		{
			var points = beam.GetCenterLine(false).Cast<Point>().ToVector3List();
			var seg = new Segment3(points[0], points[1]);
			var yVec = seg.Direction.UnitCross(UnitVector3.UnitZ);
			var halfWidth = beam.GetAttributeProperty<double>("WIDTH") * 0.5;
			var positiveWidthSeg = seg.Translate(yVec, halfWidth);
			return new Plane3(yVec, positiveWidthSeg.Origin);
		}

		/// <summary>
		/// Get the closest plane to a point.
		/// </summary>
		public static Plane3 GetClosestPlaneToPoint(this Beam beam, Vector3 vector)
		{
			var negativePlane = GetNegativePlane(beam);
			var positivePlane = GetPositivePlane(beam);
			return vector.GetClosestPlaneToPoint(negativePlane, positivePlane);
		}

		/// <summary>
		/// Gets the furthest plane from a point.
		/// </summary>
		public static Plane3 GetFurthestPlaneToPoint(this Beam beam, Vector3 vector)
		{
			var negativePlane = GetNegativePlane(beam);
			var positivePlane = GetPositivePlane(beam);
			var closestPlane = vector.GetClosestPlaneToPoint(negativePlane, positivePlane);
			// Whichever side plane is not the closest is returned as the furthest.
			return negativePlane.Equals(closestPlane) ? positivePlane : negativePlane;
		}
        public static Face3 GetFurthestFace(this Beam beam, UnitVector3 direction, Vector3 testPoint)
        {
            var faces = beam.GetObjectSolid().GetSolidFaces();
            // Faces with either sign of the normal count; if none is parallel, Max throws on the
            // empty list.
            var parallelFaces = faces
            .Where(f => f.Normal.ParallelTo(direction)).ToList();
            var distances = parallelFaces
                .Select(f => f.Plane.DistanceTo(testPoint)).ToList();
            var maxDistance = distances.Max();
            // On equal distances the first face in solid order wins.
            var maxIndex = distances.IndexOf(maxDistance);
            var maxFace = parallelFaces[maxIndex];
            return maxFace;
        }

        public static Face3 GetStartFace(this Beam beam)
        {
            var startPoint = beam.StartPoint.ToVector3();
            var frontFaces = beam.GetFrontFaces();
            // Returns null if no front face qualifies; the front face whose plane lies nearest
            // the start point is taken.
            var startFace = frontFaces
                .OrderBy(f => System.Math.Abs(f.Plane.DistanceTo(startPoint)))
                .FirstOrDefault();
            return startFace;
        }

        public static List<Face3> GetFrontFaces(this Beam beam)
        {
	        var seg = new Segment3(beam.StartPoint.ToVector3(), beam.EndPoint.ToVector3());
	        UnitVector3 beamCenterLine = seg.Direction;
	        // This is a shared static setting: the solid is built as NORMAL, and afterwards the
	        // setting is left as RAW whatever it was before.
	        ModelObjectSolidExtension.PartSolidCreationType = Solid.SolidCreationTypeEnum.NORMAL;
            var solid = beam.GetObjectSolid();
            var faces = solid.GetSolidFaces().ToList();
            // Any face not parallel to the axis counts, so sloped end cuts are included as well as
            // square ends.
            var frontFaces = faces.Where(f => !f.ParallelTo(beamCenterLine)).ToList();
            ModelObjectSolidExtension.PartSolidCreationType = Solid.SolidCreationTypeEnum.RAW;
            return frontFaces;
        }
	}
}
