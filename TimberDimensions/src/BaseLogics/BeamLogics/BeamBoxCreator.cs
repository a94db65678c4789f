/*
 * Builds a rectangular box around a beam from its center line, coordinate system and WIDTH and
 * HEIGHT attributes, and answers point queries against it. The constructor runs SetBoundaryBox,
 * which places four corners at the center line start, moves them by the center line's full length
 * to form the back face, stores the line and system, and then calls SetCenterPoints to take a
 * four-point center face from edges of both faces. Failures in either step are logged and not
 * rethrown, so fields may stay unset; the indexed getters catch the resulting exceptions and
 * return a default Vector3.
 */
using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Structures.Geometry3d;
using TimberDimensions.Framework.BaseExtensions;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberDimensions.Framework.BaseLogics.BeamLogics
{
    public class BeamBoxCreator
    {
        private readonly Beam _beam;
        private List<Tekla.Common.Geometry.Vector3> _frontFacePoints;
        private List<Tekla.Common.Geometry.Vector3> _backFacePoints;
        private Segment3 _centerLine;
        private CoordinateSystem3 _system;
        /// <summary>
        /// Front edge 3 origin, front edge 1 origin, back edge 1 origin, back edge 3 origin, in
        /// that order, so the four points close into a loop running front to back.
        /// </summary>
        private List<Tekla.Common.Geometry.Vector3> _centerFace;

        public BeamBoxCreator(Beam beam)
        {
            _beam = beam;
            SetBoundaryBox();
        }

        private void SetBoundaryBox()
        {
            try
            {
                Segment3 segment3 = ((Part)_beam).GetCenterLine(false).Cast<Point>().ToVector3List().ToSegment();
                CoordinateSystem3 cs3 = _beam.GetCoordinateSystem().ToCoordinateSystem3();

                double width = _beam.GetAttributeProperty<double>("WIDTH");
                double height = _beam.GetAttributeProperty<double>("HEIGHT");

                // Corners go around the section in order: with width 200 and height 400, point1 =
                // start + 100·Z − 200·Y, point2 = start − 100·Z − 200·Y, point3 = start − 100·Z +
                // 200·Y, point4 = start + 100·Z + 200·Y.
                Tekla.Common.Geometry.Vector3 point1 = segment3.NegativeEnd + width * 0.5 * cs3.UnitZ - height * 0.5 * cs3.UnitY;
                Tekla.Common.Geometry.Vector3 point2 = point1 - (width * cs3.UnitZ);
                Tekla.Common.Geometry.Vector3 point3 = point2 + (height * cs3.UnitY);
                Tekla.Common.Geometry.Vector3 point4 = point1 + (height * cs3.UnitY);
                
                List<Tekla.Common.Geometry.Vector3> basePoints = new List<Tekla.Common.Geometry.Vector3>() {point1, point2, point3, point4};
                _frontFacePoints = basePoints;
                // Moving by Direction × Length along the center line keeps back point i aligned
                // with front point i.
                _backFacePoints = basePoints.Translate(segment3.Direction * segment3.Length());
                _centerLine = segment3;
                _system = cs3;
                
                // Must run after both face lists are assigned, since it reads them.
                SetCenterPoints();
            }
            catch(Exception e)
            {
                // The exception is only logged, leaving later fields unset for the getters to cope
                // with.
                this.LogError("Error in SetBoundaryBox in BeamBoxCreator", e);
            }
        }

        private void SetCenterPoints()
        {
            try
            {
                List<Segment3> frontSegments = _frontFacePoints.ToLinkedSegmentList();
                Tekla.Common.Geometry.Vector3 frontPoint1 = frontSegments[3].Origin;
                Tekla.Common.Geometry.Vector3 frontPoint2 = frontSegments[1].Origin;

                List<Segment3> backSegments = _backFacePoints.ToLinkedSegmentList();
                Tekla.Common.Geometry.Vector3 backPoint1 = backSegments[3].Origin;
                Tekla.Common.Geometry.Vector3 backPoint2 = backSegments[1].Origin;
                
                _centerFace = new List<Tekla.Common.Geometry.Vector3>()
                {
                    frontPoint1,
                    frontPoint2,
                    backPoint2,
                    backPoint1
                };
            }
            catch(Exception e)
            {
                this.LogError("Error in SetCenterPoints in BeamBoxCreator", e);
            }
        }

        public Tekla.Common.Geometry.Vector3 GetCenterStartPoint()
        {
            return _centerLine.NegativeEnd;
        }

        public Tekla.Common.Geometry.Vector3 GetCenterEndPoint()
        {
            return _centerLine.PositiveEnd;
        }
        
        public Tekla.Common.Geometry.Vector3 GetPointInX(Tekla.Common.Geometry.Vector3 origin, double length)
        {
            return origin + (length * _system.UnitX);
        }

        /// <summary>
        /// The class's Y moves along the system's −Z and its Z along the system's Y; e.g.
        /// GetPointInY(o, 50) = o − 50·UnitZ, toward the point2 side of the face.
        /// </summary>
        public Tekla.Common.Geometry.Vector3 GetPointInY(Tekla.Common.Geometry.Vector3 origin, double length)
        {
            return origin + (length * -_system.UnitZ);
        }
        
        public Tekla.Common.Geometry.Vector3 GetPointInZ(Tekla.Common.Geometry.Vector3 origin, double length)
        {
            return origin + (length * _system.UnitY);
        }

        public Tekla.Common.Geometry.Vector3 GetFrontFacePoint(int index)
        {
            try
            {
                // An index at or past Count returns the default point without logging; a negative
                // index, or an unset list, throws inside the try and is logged before the same
                // default is returned.
                if (index < _frontFacePoints.Count)
                {
                    return _frontFacePoints[index];
                }
            }
            catch(Exception e)
            {
                this.LogError("Error in GetFrontFacePoint in BeamBoxCreator", e);
            }
            // Vector3 is a struct, so this yields the default zero vector.
            return new Tekla.Common.Geometry.Vector3();
        }

        public Tekla.Common.Geometry.Vector3 GetBackFacePoint(int index)
        {
            try
            {
                if (index < _backFacePoints.Count)
                {
                    return _backFacePoints[index];
                }
            }
            catch(Exception e)
            {
                this.LogError("Error in GetBackFacePoint in BeamBoxCreator", e);
            }
            return new Tekla.Common.Geometry.Vector3();
        }
        
        public Tekla.Common.Geometry.Vector3 GetCenterFacePoint(int index)
        {
            try
            {
                if (index < _centerFace.Count)
                {
                    return _centerFace[index];
                }
            }
            catch(Exception e)
            {
                this.LogError("Error in GetCenterFacePoint in BeamBoxCreator", e);
            }
            return new Tekla.Common.Geometry.Vector3();
        }
        
        public Tekla.Common.Geometry.UnitVector3 GetBeamDirection()
        {
            return _centerLine.Direction;
        }
    }
}
