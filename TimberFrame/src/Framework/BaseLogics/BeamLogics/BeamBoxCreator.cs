/*
 * Computes a beam's bounding box once, at construction, from its centre line, its local coordinate
 * system and its WIDTH and HEIGHT attributes. SetBoundaryBox builds the four front corners around
 * the start point. It shifts them by the full centre-line vector to get the back face, then calls
 * SetCenterPoints to derive a quadrilateral from both faces. Errors are logged instead of thrown,
 * so fields can stay unset. The index getters then log and return a default Vector3. The other
 * getters simply read the stored segment and system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.Framework.BaseLogics.BeamLogics
{
    public class BeamBoxCreator
    {
        private readonly Beam _beam;
        private List<Vector3> _frontFacePoints;
        private List<Vector3> _backFacePoints;
        /// <summary>
        /// Centre line from start to end; GetCenterStartPoint, GetCenterEndPoint and
        /// GetBeamDirection read it.
        /// </summary>
        private Segment3 _centerLine;
        private CoordinateSystem3 _system;
        private List<Vector3> _centerFace;

        public BeamBoxCreator(Beam beam)
        {
            this._beam = beam;
            this.SetBoundaryBox();
        }

        private void SetBoundaryBox()
        {
            try
            {
                // get centerline in p1-p2 direction
                var segment = _beam.GetCenterLine(false).Cast<Point>().ToList().ToVector3List().ToSegment();
                var system = _beam.GetCoordinateSystem().ToCoordinateSystem3();

                // get width and height
                var width = _beam.GetAttributeProperty<double>("WIDTH");
                var height = _beam.GetAttributeProperty<double>("HEIGHT");

                // a box consists of 2 faces: a source face and a target tace.
                // both model a quadrilateral with an id for each corner.
                // the target is the translated of the source face

                var centroid = segment.NegativeEnd + width * 0.5 * system.UnitZ;
                centroid = centroid - height * 0.5 * system.UnitY;

                Vector3 a = centroid - width * system.UnitZ;

                Vector3 b = a + height * system.UnitY;

                Vector3 d = centroid + height * system.UnitY;


                this._frontFacePoints = new List<Vector3>() { centroid, a, b, d };
                // The back face is the same rectangle moved by the centre line's length along its
                // direction, so it sits at the end point.
                this._backFacePoints = this._frontFacePoints.Translate(segment.Direction * segment.Length());
                this._centerLine = segment;
                this._system = system;
                // Runs only after both faces are set, because it reads both lists.
                this.SetCenterPoints();
            }
            catch (Exception e)
            {
                this.LogError("Error in SetBoundaryBox in BeamBoxCreator",e);
            }
        }

        private void SetCenterPoints()
        {
            try
            {
                // center faces on frontface of the beam
                var frontFacePointsAsSegment = this._frontFacePoints.ToLinkedSegmentList(true);
                // Takes the origins of the fourth and second segments of the closed front outline.
                // The order front, front, back, back keeps the four points as a loop.
                var t2 = frontFacePointsAsSegment[3].Origin;
                var t1 = frontFacePointsAsSegment[1].Origin;

                var backFacePointsAsSegment = this._backFacePoints.ToLinkedSegmentList(true);

                var a1 = backFacePointsAsSegment[3].Origin;
                var a2 = backFacePointsAsSegment[1].Origin;

                this._centerFace = new List<Vector3>()
                {
                    t2,
                    t1,
                    a2,
                    a1
                };
            }
            catch (Exception e)
            {
                this.LogError("Error in SetCenterPoints in BeamBoxCreator",e);
            }
        }

        public Vector3 GetCenterStartPoint()
        {
            return this._centerLine.NegativeEnd;
        }

        public Vector3 GetCenterEndPoint()
        {
            return this._centerLine.PositiveEnd;
        }

        public Vector3 GetPointInX(Vector3 origin, double length)
        {
            return origin + length * this._system.UnitX;
        }

        /// <summary>
        /// For example, origin (0,0,0) with length 50 gives a point 50 units against local Z.
        /// </summary>
        public Vector3 GetPointInY(Vector3 origin, double length)
        {
            // due to the rotation of the vector we have to use -unityvectorZ here
            return origin + length * (-this._system.UnitZ);
        }

        public Vector3 GetPointInZ(Vector3 origin, double length)
        {
            // due to the rotation of the vector we have to use unityvectorY here
            return origin + length * this._system.UnitY;
        }

        public Vector3 GetFrontFacePoint(int index)
        {
            try
            {
                // An index at or past Count returns a default Vector3 without logging. A negative
                // index throws inside the try, so it is logged and also returns the default.
                if (index < this._frontFacePoints.Count)
                {
                    return this._frontFacePoints[index];
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in GetFrontFacePoint in BeamBoxCreator",e);
            }

            return new Vector3();
        }

        public Vector3 GetBackFacePoint(int index)
        {
            try
            {
                if (index < this._backFacePoints.Count)
                {
                    return this._backFacePoints[index];
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in GetBackFacePoint in BeamBoxCreator", e);
            }

            return new Vector3();
        }

        public Vector3 GetCenterFacePoint(int index)
        {
            try
            {
                if (index < this._centerFace.Count)
                {
                    return this._centerFace[index];
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in GetCenterFacePoint in BeamBoxCreator", e);
            }

            return new Vector3();
        }

        public UnitVector3 GetBeamDirection()
        {
            return this._centerLine.Direction;
        }
    }
}
