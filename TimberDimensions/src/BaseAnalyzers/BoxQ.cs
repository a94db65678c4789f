/*
 * Computes the eight corners of a beam's rectangular box from its center line, its WIDTH and
 * HEIGHT report properties and its coordinate system. The constructor reads the two center line
 * end points and the half sizes once. Each corner property then calls GetPoint, which offsets one
 * center line end by half the width along the axis normal to the system's X and Y, and by half the
 * height along Y. Front corners sit at the first center line point and End corners at the second.
 * The Get...FacePoints methods group four corners per face and evaluate the corner properties
 * again on every call.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using VectorConversions = Tekla.Structures.Geometry3d.VectorConversions;

namespace TimberDimensions.Framework.BaseAnalyzers
{
    public class BoxQ
    {
        private readonly Beam _beam;
        /// <summary>
        /// Half of the WIDTH report property; GetPoint applies it along the axis from GetAxisZ, so
        /// a positive value gives the "Right" corners.
        /// </summary>
        private readonly double _halfWidth;
        /// <summary>
        /// Half of the HEIGHT report property, applied along the coordinate system's Y axis; a
        /// positive value gives the "Top" corners.
        /// </summary>
        private readonly double _halfHeight;
        /// <summary>
        /// First center line point; every Front corner is offset from it, while End corners use
        /// _endPoint.
        /// </summary>
        private readonly Tekla.Common.Geometry.Vector3 _startPoint;
        private readonly Tekla.Common.Geometry.Vector3 _endPoint;
        
        /// <summary>
        /// Each access recomputes the corner and reads the beam coordinate system again, while the
        /// end points and half sizes stay as read in the constructor.
        /// </summary>
        public Tekla.Common.Geometry.Vector3 FrontTopRight => SetFrontTopRightPoint();
        public Tekla.Common.Geometry.Vector3 FrontBottomRight => SetFrontBottomRightPoint();
        public Tekla.Common.Geometry.Vector3 FrontTopLeft => SetFrontTopLeftPoint();
        public Tekla.Common.Geometry.Vector3 FrontBottomLeft => SetFrontBottomLeftPoint();
        
        public Tekla.Common.Geometry.Vector3 EndTopRight => SetEndTopRightPoint();
        public Tekla.Common.Geometry.Vector3 EndBottomRight => SetEndBottomRightPoint();
        public Tekla.Common.Geometry.Vector3 EndTopLeft => SetEndTopLeftPoint();
        public Tekla.Common.Geometry.Vector3 EndBottomLeft => SetEndBottomLeft();
        
        public BoxQ(Beam beam)
        {
            _beam = beam;
            // Indexes 0 and 1 directly, so the center line must yield at least two points or List
            // indexing throws ArgumentOutOfRangeException.
            List<Tekla.Common.Geometry.Vector3> beamPoints = ((Part)beam).GetCenterLine(false).Cast<Point>().ToVector3List();
            _startPoint = beamPoints[0];
            _endPoint = beamPoints[1];
            
            // Both half sizes are read once here, so later property changes on the beam do not
            // alter the box size.
            _halfWidth = GetBeamHalfWidth();
            _halfHeight = GetBeamHalfHeight();
        }

        private Tekla.Common.Geometry.Vector3 SetFrontTopRightPoint()
        {
            return GetPoint(_startPoint, _halfWidth, _halfHeight);
        }
        
        private Tekla.Common.Geometry.Vector3 SetFrontBottomRightPoint()
        {
            return GetPoint(_startPoint, _halfWidth, -_halfHeight);
        }

        private Tekla.Common.Geometry.Vector3 SetFrontTopLeftPoint()
        {
            return GetPoint(_startPoint, -_halfWidth, _halfHeight);
        }
        
        private Tekla.Common.Geometry.Vector3 SetFrontBottomLeftPoint()
        {
            return GetPoint(_startPoint, -_halfWidth, -_halfHeight);
        }
        
        private Tekla.Common.Geometry.Vector3 SetEndTopRightPoint()
        {
            return GetPoint(_endPoint, _halfWidth, _halfHeight);
        }
        
        private Tekla.Common.Geometry.Vector3 SetEndBottomRightPoint()
        {
            return GetPoint(_endPoint, _halfWidth, -_halfHeight);
        }
        
        private Tekla.Common.Geometry.Vector3 SetEndTopLeftPoint()
        {
            return GetPoint(_endPoint, -_halfWidth, _halfHeight);
        }
        
        private Tekla.Common.Geometry.Vector3 SetEndBottomLeft()
        {
            return GetPoint(_endPoint, -_halfWidth, -_halfHeight);
        }

        /// <summary>
        /// Consecutive entries share an edge, so each face list walks its rectangle's perimeter.
        /// </summary>
        public List<Tekla.Common.Geometry.Vector3> GetFrontFacePoints()
        {
            return new List<Tekla.Common.Geometry.Vector3>()
            {
                FrontBottomRight,
                FrontTopRight,
                FrontTopLeft,
                FrontBottomLeft
            };
        }
        
        /// <summary>
        /// Traversed in the opposite rotational sense to GetFrontFacePoints, as the left, right,
        /// top and bottom pairs also are, so a normal taken from the winding points the opposite
        /// way for each face of a pair.
        /// </summary>
        public List<Tekla.Common.Geometry.Vector3> GetBackFacePoints()
        {
            return new List<Tekla.Common.Geometry.Vector3>()
            {
                EndBottomRight,
                EndBottomLeft,
                EndTopLeft,
                EndTopRight
            };
        }
        
        public List<Tekla.Common.Geometry.Vector3> GetRightFacePoints()
        {
            return new List<Tekla.Common.Geometry.Vector3>()
            {
                FrontBottomRight,
                EndBottomRight,
                EndTopRight,
                FrontTopRight
            };
        }
        
        public List<Tekla.Common.Geometry.Vector3> GetLeftFacePoints()
        {
            return new List<Tekla.Common.Geometry.Vector3>()
            {
                FrontBottomLeft,
                FrontTopLeft,
                EndTopLeft,
                EndBottomLeft
            };
        }
        
        public List<Tekla.Common.Geometry.Vector3> GetTopFacePoints()
        {
            return new List<Tekla.Common.Geometry.Vector3>()
            {
                FrontTopRight,
                EndTopRight,
                EndTopLeft,
                FrontTopLeft
            };
        }
        
        public List<Tekla.Common.Geometry.Vector3> GetBottomFacePoints()
        {
            return new List<Tekla.Common.Geometry.Vector3>()
            {
                FrontBottomRight,
                FrontBottomLeft,
                EndBottomLeft,
                EndBottomRight
            };
        }

        /// <summary>
        /// Example: with WIDTH 200 and HEIGHT 400 the half sizes are 100 and 200, so FrontTopRight
        /// is the start point + 100 along axis Z + 200 along axis Y.
        /// </summary>
        private Tekla.Common.Geometry.Vector3 GetPoint(Tekla.Common.Geometry.Vector3 point, double width, double height)
        {
            Tekla.Common.Geometry.Vector3 pointToCheck = point + width * GetAxisZ() + height * GetAxisY();
            return pointToCheck;
        }

        private double GetBeamHalfWidth()
        {
            // Starts at 0 because a ref argument must be definitely assigned before the call.
            double width = 0;
            _beam.GetReportProperty("WIDTH", ref width);
            return width / 2;
        }
        
        private double GetBeamHalfHeight()
        {
            double height = 0;
            _beam.GetReportProperty("HEIGHT", ref height);
            return height / 2;
        }

        private Tekla.Common.Geometry.UnitVector3 GetAxisZ()
        {
            // AxisX × AxisY, normalized, is perpendicular to both beam axes; the box width is
            // measured along this direction.
            return VectorConversions.ToUnitVector3(_beam.GetCoordinateSystem().AxisX.Cross(_beam.GetCoordinateSystem().AxisY).GetNormal());
        }

        private Tekla.Common.Geometry.UnitVector3 GetAxisY()
        {
            return VectorConversions.ToUnitVector3(_beam.GetCoordinateSystem().AxisY.GetNormal());
        }
    }
}
