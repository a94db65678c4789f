/*
 * Picks one face from a set by a geometric rule: the one nearest a plane by centroid, the one with
 * the largest area, the one nearest a point on a part's solid, or the first whose normal matches a
 * direction after rounding. The min and max selections build a parallel list of measures and map
 * the chosen measure back to a face through IndexOf, so ties go to the earliest face. Min and Max
 * throw on an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Model;
using Point = Tekla.Structures.Geometry3d.Point;


namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendFace3List
    {
 

        public static Face3 GetClosestFace(this List<Face3> zFaces, Plane3 basePlane)
        {

            // Each distance is taken from a face's centroid, not from its nearest point, and the
            // list stays index-aligned with zFaces for GetClosestItemFromList.
            var allDistance = zFaces.Select(f => basePlane.DistanceTo(f.Points.GetCentroid())).ToList();

            return ExtendList.GetClosestItemFromList(zFaces, allDistance);

        }

        public static Face3 GetBiggestFace(this List<Face3> faces)
        {
            var allAreas = faces.Select(f => f.Area()).ToList();
            var maxArea = allAreas.Max();
            var faceIndex = allAreas.IndexOf(maxArea);

            var biggestFace = faces[faceIndex];

            return biggestFace;


        }

        public static Face3 GetClosestFace(this Part part,Vector3 referencePoint)
        {
            
            // Here the faces come from GetObjectSolid, while ExtendPart.GetBiggestFace reads them
            // from GetSolid.
            var allFaces = part.GetObjectSolid().GetSolidFaces().ToList();

            var allDistances = allFaces.Select(d => d.DistanceTo(referencePoint)).ToList();

            var min = allDistances.Min();

            var faceIndex = allDistances.IndexOf(min);

            var closestFace = allFaces[faceIndex];

            return closestFace;
        }










    public static Face3 GetFaceInDirection(this IEnumerable<Face3> faces, UnitVector3 direction)
        {
            foreach (var face in faces)
            {
                // Each component is rounded to a whole number before comparing, so only near-axis
                // normals match: (0.3, 0, 0.95) rounds to (0, 0, 1) and matches an up direction,
                // while (0.7, 0, 0.7) rounds to (1, 0, 1).
                if (Math.Abs(Math.Round(face.Normal.X)-Math.Round(direction.X)) < 0.01 &&
                         Math.Abs(Math.Round(face.Normal.Y) - Math.Round(direction.Y)) < 0.01 &&
                         Math.Abs(Math.Round(face.Normal.Z) - Math.Round(direction.Z)) < 0.01)
                {

                    return face;
                }
            }

            // Returns null when no face matches or when the sequence is empty.
            return null;
        }   
    
    
    
    
    
    
    
    }




}
