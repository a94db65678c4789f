/*
 * Finds the face of a part's solid whose normal is opposite a given direction and reduces it to a
 * rectangle at that face's smallest X, spanning its Y and Z extents. Each rectangle edge becomes a
 * BoundarySegment holding the segment, an outward direction from the face centroid toward the
 * edge, and a plane through the edge with that direction as its normal. The constructor sets the
 * static PartSolidCreationType to NORMAL while creating the solid and sets it to RAW before
 * returning.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using TimberDimensions.Framework.BaseExtensions;

namespace TimberDimensions.Framework.BaseLogics.FaceLogic
{
    public class BoundarySegment
    {
        public Segment3 Segment { get; set; }
        public UnitVector3 OutsideDirection { get; set; }
        public Plane3 Plane { get; set; }
    }
    
    public class FaceBoundary
    {
        private readonly List<Tekla.Common.Geometry.Vector3> _allPoints;
        public BoundarySegment RightSegment { get; }
        public BoundarySegment LeftSegment {  get; }
        
        public BoundarySegment TopSegment {  get; }
        public BoundarySegment BottomSegment {  get; }
        public List<Tekla.Common.Geometry.Vector3> FacePoints { get; set; }
        
        public FaceBoundary(Part part, UnitVector3 normal)
        {
            ModelObjectSolidExtension.PartSolidCreationType = Solid.SolidCreationTypeEnum.NORMAL;
            Solid rawSolid = part.GetObjectSolid();
            
            Face3 expectedFace = GetFrontFace(rawSolid, normal);
            
            _allPoints = expectedFace.Points.ToList();
            
            // Only the minimum X is used, so any X variation of the face is flattened onto one
            // plane.
            double minX = _allPoints.Select(s => s.X).Min();
            double minY = _allPoints.Select(s => s.Y).Min();
            double minZ = _allPoints.Select(s => s.Z).Min();

            double maxY = _allPoints.Select(s => s.Y).Max();
            double maxZ = _allPoints.Select(s => s.Z).Max();

            // Example: with face Y in [0, 300], Z in [0, 200] and minimum X 50, bottomLeft is (50,
            // 300, 0) and bottomRight is (50, 0, 0).
            Tekla.Common.Geometry.Vector3 bottomLeft = new Tekla.Common.Geometry.Vector3(minX, maxY, minZ);
            Tekla.Common.Geometry.Vector3 bottomRight = new Tekla.Common.Geometry.Vector3(minX, minY, minZ);
            Tekla.Common.Geometry.Vector3 topLeft = new Tekla.Common.Geometry.Vector3(minX, maxY, maxZ);
            Tekla.Common.Geometry.Vector3 topRight = new Tekla.Common.Geometry.Vector3(minX, minY, maxZ);
            
            BottomSegment = GetSegment(bottomLeft,bottomRight);
            TopSegment = GetSegment(topRight, topLeft);
            LeftSegment = GetSegment(topLeft, bottomLeft);
            RightSegment = GetSegment(bottomRight, topRight);
            
            FacePoints = new List<Tekla.Common.Geometry.Vector3>()
            {
                bottomLeft,
                bottomRight,
                topRight,
                topLeft
            };
            
            ModelObjectSolidExtension.PartSolidCreationType = Solid.SolidCreationTypeEnum.RAW;
        }

        private BoundarySegment GetSegment(Tekla.Common.Geometry.Vector3 firstPoint, Tekla.Common.Geometry.Vector3 secondPoint)
        {
            // The direction runs from the centroid of all face points to the nearest point on the
            // edge; for a face at constant X, the bottom edge at Z = minZ gets −Z.
            Tekla.Common.Geometry.Vector3 centroid = _allPoints.GetCentroid();
            Segment3 segment = new Segment3(firstPoint,secondPoint);
            Tekla.Common.Geometry.Vector3 closestPointToCenter = segment.ClosestPointTo(centroid);
            UnitVector3 direction = new Segment3(centroid, closestPointToCenter).Direction;
            Plane3 plane = new Plane3(direction, segment.Origin);

            BoundarySegment boundarySegment = new BoundarySegment()
            {
                Segment = segment, OutsideDirection = direction, Plane = plane
            };
            return boundarySegment;
        }
        
        private static Face3 GetFrontFace(Solid rawSolid, UnitVector3 direction)
        {
            List<Face3> allFaces = rawSolid.GetSolidFaces().ToList();
            
            // The first face whose normal is equivalent to the negated direction wins; with no
            // match FirstOrDefault yields the default Face3.
            Face3 repeatedFacePlane = allFaces.FirstOrDefault(f => f.Normal.Equivalent(-direction));
            return repeatedFacePlane;
        }

    }
}
