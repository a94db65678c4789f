/*
 * Finds the face of a part's solid whose normal is opposite the given direction. From that face's
 * points it builds a rectangle flattened onto the plane at the smallest X. The Y and Z extents
 * come from the minimum and maximum of those points. Each rectangle edge becomes a BoundarySegment
 * whose outward direction points away from the face centroid. The static solid creation type is
 * set to NORMAL while the solid is read and to FITTED afterwards, which affects every later solid
 * request.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using Point = Tekla.Structures.Geometry3d.Point;

namespace TimberFrame.Framework.BaseLogics.FaceLogic
{
    public class FaceBoundary
    {
        private readonly List<Vector3> _allPoints;

        public BoundarySegment RightSegment { get; }
        public BoundarySegment LeftSegment { get; }
        public BoundarySegment TopSegment { get; }

        public BoundarySegment BottomSegment { get; }

        public List<Vector3> FacePoints { get; set; }

        public FaceBoundary(Part part, UnitVector3 normal)
        {
            // This setting is static, so it also changes the solids that other code gets from the
            // same extension.
            ModelObjectSolidExtension.PartSolidCreationType = Solid.SolidCreationTypeEnum.NORMAL;
            var solid = part.GetObjectSolid();
            // If no face normal matches, FirstOrDefault makes this null.
            var face = GetFrontFace(solid, normal);
            this._allPoints = face.Points.ToList();
            // The names do not match the axes. The values are min X, min Y, min Z, max Y and max
            // Z.
            var left = _allPoints.Select(s => s.X).Min();
            var top = _allPoints.Select(s => s.Y).Min();
            var bottom = _allPoints.Select(s => s.Z).Min();

            var right = _allPoints.Select(s => s.Y).Max();
            var rear = _allPoints.Select(s => s.Z).Max();

            // For points at x=50 spanning y 0..300 and z 0..200, topLeft=(50,300,0),
            // bottomLeft=(50,0,0), topRight=(50,300,200) and bottomRight=(50,0,200).
            var topLeft = new Vector3(left, right, bottom);
            var bottomLeft = new Vector3(left, top, bottom);
            var topRight = new Vector3(left, right, rear);
            var bottomRight = new Vector3(left, top, rear);
            this.BottomSegment = this.GetSegment(topLeft, bottomLeft);
            this.TopSegment = this.GetSegment(bottomRight, topRight);
            this.LeftSegment = this.GetSegment(topRight, topLeft);
            this.RightSegment = this.GetSegment(bottomLeft, bottomRight);
            this.FacePoints = new List<Vector3>()
            {
                topLeft,
                bottomLeft,
                bottomRight,
                topRight,
            };
            ModelObjectSolidExtension.PartSolidCreationType = Solid.SolidCreationTypeEnum.FITTED;
        }

        private BoundarySegment GetSegment(Vector3 firstPoint, Vector3 secondPoint)
        {
            var centroid = _allPoints.GetCentroid();
            var segment = new Segment3(firstPoint, secondPoint);
            // The outward direction runs from the centroid of all face points to its nearest point
            // on the edge, so it depends on the centroid lying inside the outline.
            var constCentroid = new Segment3(centroid, segment.ClosestPointTo(centroid));
            var outsideDirection = constCentroid.Direction;
            var plane = new Plane3(outsideDirection,segment.Origin);
            return new BoundarySegment()
            {
                Segment = segment,
                OutsideDirection = outsideDirection,
                Plane = plane
            };
        }

        private static Face3 GetFrontFace(Solid rawSolid, UnitVector3 direction)
        {
            var rawFaces = rawSolid.GetSolidFaces().ToList();
            // Matches a face whose normal is equivalent to the reversed direction and takes the
            // first one found.
            var faceNormal = rawFaces.FirstOrDefault(f => f.Normal.Equivalent(-direction));
            return faceNormal;
        }
    }
}
