/*
 * Builds the eight corners of a box around a beam. It offsets the two centre-line end points by
 * half the beam's reported WIDTH along the beam's local Z axis and by half its HEIGHT along local
 * Y. The constructor reads the centre line and both sizes once. Each corner property is recomputed
 * on every access and reads the beam's coordinate system again each time. The face getters group
 * four corners per face in a fixed order. The front face and the back face run in opposite turning
 * senses when viewed along the beam.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Point = Tekla.Structures.Geometry3d.Point;
using Part = Tekla.Structures.Model.Part;

namespace TimberFrame.Framework.BaseAnalyzers
{
    /// <summary>
    /// Exposes the eight box corners and the six four-corner faces for one Beam.
    /// </summary>
    public class BoxQ
    {
        private readonly Beam _beam;
        private readonly double _halfWidth;
        private readonly double _halfHeight;
        /// <summary>
        /// Start and end of the centre line, from its first and second points.
        /// </summary>
        private readonly Vector3 _startPoint;
        private readonly Vector3 _endPoint;
        public Vector3 FrontTopRight => SetFrontTopRightPoint();
        public Vector3 FrontBottomRight => SetFrontBottomRightPoint();
        public Vector3 FrontTopLeft => SetFrontTopLeftPoint();
        public Vector3 FrontBottomLeft => SetFrontBottomLeftPoint();
        public Vector3 EndTopRight => SetEndTopRightPoint();
        public Vector3 EndBottomRight => SetEndBottomRightPoint();
        public Vector3 EndTopLeft => SetEndTopLeftPoint();
        public Vector3 EndBottomLeft => SetEndBottomLeft();
        public BoxQ(Beam beam)
        {
            _beam = beam;
            // Takes only the first two centre-line points, so the centre line must have at least
            // two.
            var vertices = _beam.GetCenterLine(false).Cast<Point>().ToList().ToVector3List();
            this._startPoint = vertices[0];
            this._endPoint = vertices[1];
            // Both half sizes are fixed here, so later changes to the beam's profile are not
            // picked up. The axes are read again on every call.
            this._halfWidth = this.GetBeamHalfWidth();
            this._halfHeight = this.GetBeamHalfHeight();
        }
        /// <summary>
        /// In every corner method the end point picks the face, the sign of the width chooses right
        /// or left, and the sign of the height chooses top or bottom.
        /// </summary>
        private Vector3 SetFrontTopRightPoint()
        {
            return this.GetPoint(this._startPoint, this._halfWidth, this._halfHeight);
        }
        private Vector3 SetFrontBottomRightPoint()
        {
            return this.GetPoint(this._startPoint, this._halfWidth, -this._halfHeight);
        }
        private Vector3 SetFrontTopLeftPoint()
        {
            return this.GetPoint(this._startPoint, -this._halfWidth, this._halfHeight);
        }
        private Vector3 SetFrontBottomLeftPoint()
        {
            return this.GetPoint(this._startPoint, -this._halfWidth, -this._halfHeight);
        }
        private Vector3 SetEndTopRightPoint()
        {
            return this.GetPoint(this._endPoint, this._halfWidth, this._halfHeight);
        }
        private Vector3 SetEndBottomRightPoint()
        {
            return this.GetPoint(this._endPoint, this._halfWidth, -this._halfHeight);
        }
        private Vector3 SetEndTopLeftPoint()
        {
            return this.GetPoint(this._endPoint, -this._halfWidth, this._halfHeight);
        }
        private Vector3 SetEndBottomLeft()
        {
            return this.GetPoint(this._endPoint, -this._halfWidth, -this._halfHeight);
        }
        public List<Vector3> GetFrontFacePoints()
        {
            return new List<Vector3>()
            {
                this.FrontBottomRight,
                this.FrontTopRight,
                this.FrontTopLeft,
                this.FrontBottomLeft,    
            };
        }
        /// <summary>
        /// Compared with the front face, this walks the corners in the reverse turning sense: BR,
        /// BL, TL, TR instead of BR, TR, TL, BL.
        /// </summary>
        public List<Vector3> GetBackFacePoints()
        {
            return new List<Vector3>()
            {
                this.EndBottomRight,
                this.EndBottomLeft,
                this.EndTopLeft,
                this.EndTopRight,    
            };
        }
        public List<Vector3> GetRightFacePoints()
        {
            return new List<Vector3>()
            {
                this.FrontBottomRight,
                this.EndBottomRight,
                this.EndTopRight,
                this.FrontTopRight,    
            };
        }
        public List<Vector3> GetLeftFacePoints()
        {
            return new List<Vector3>()
            {
                this.FrontBottomLeft,
                this.FrontTopLeft,
                this.EndTopLeft,
                this.EndBottomLeft,    
            };
        }
        public List<Vector3> GetTopFacePoints()
        {
            return new List<Vector3>()
            {
                this.FrontTopRight,
                this.EndTopRight,
                this.EndTopLeft,
                this.FrontTopLeft,    
            };
        }
        public List<Vector3> GetBottomFacePoints()
        {
            return new List<Vector3>()
            {
                this.FrontBottomRight,
                this.FrontBottomLeft,
                this.EndBottomLeft,
                this.EndBottomRight,    
            };
        }
        /// <summary>
        /// Width is applied along local Z and height along local Y. For example, start (0,0,0), Z
        /// (0,0,1), Y (0,1,0), halfWidth 100 and halfHeight 150 give a FrontTopRight of
        /// (0,150,100).
        /// </summary>
        private Vector3 GetPoint(Vector3 point, double width, double height)
        {
            var vector = point + width * GetAxisZ() + height * GetAxisY();
            return vector;
        }
        private double GetBeamHalfWidth()
        {
            // dist starts at 0 and is halved after the report lookup, so a 200 wide beam gives
            // 100.
            double dist = 0;
            _beam.GetReportProperty("WIDTH", ref dist);
            return dist / 2;
        }
        private double GetBeamHalfHeight()
        {
            double dist = 0;
            _beam.GetReportProperty("HEIGHT", ref dist);
            return dist / 2;
        }
        private UnitVector3 GetAxisZ()
        {
            // Z is taken as X cross Y and normalised, rather than read directly from the
            // coordinate system.
            return this._beam.GetCoordinateSystem().AxisX.Cross(this._beam.GetCoordinateSystem().AxisY).GetNormal().ToUnitVector3();
        }
        private UnitVector3 GetAxisY()
        {
            return this._beam.GetCoordinateSystem().AxisY.GetNormal().ToUnitVector3();
        }
    }
}
