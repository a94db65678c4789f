/*
 * Converts a Tekla.Common.Geometry AffineTransform3 into a Tekla.Structures CoordinateSystem, and
 * classifies a view plane by comparing its axes with those of a reference plane. GetView tests
 * fixed axis patterns in turn and returns the first one that matches, so the order of the checks
 * decides the result. If no pattern fits, the result is NotDefined.
 */
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Vector = Tekla.Structures.Geometry3d.Vector;

namespace TimberFrame.Framework.BaseExtensions
{
	public static class ExtendAffineTransform3
	{
		/// <summary>
		///  <para>Converts a Tekla.Common.Geometry.AffineTransform3 object to a Tekla.Structures.Geometry3d.CoordinateSystem object.</para>
		///  <para>Returns CoordinateSystem.</para>
		/// </summary>
		public static CoordinateSystem GetCoordinateSystem(this AffineTransform3 plane)
		{
			Point origin = plane.Origin.ToPoint();
			Vector axisX = plane.AxisX.ToVector();
			Vector axisY = plane.AxisY.ToVector();
			// Only the origin and the X and Y axes are passed on; the transform's AxisZ is not
			// used.
			CoordinateSystem coordinateSystem = new CoordinateSystem(origin, axisX, axisY);
			return coordinateSystem;
		}

		/// <summary>
		/// View Plane of Tekla.Common.Geometry.AffineTransform3 from a reference plane Tekla.Common.Geometry.AffineTransform3.
		/// </summary>
		public static Enums.ViewName GetView(this AffineTransform3 viewPlane, AffineTransform3 referencePlane)
		{
			if ((viewPlane.AxisX.Equivalent(referencePlane.AxisX)) && (viewPlane.AxisY.Equivalent(referencePlane.AxisY)) && (viewPlane.AxisZ.Equivalent(referencePlane.AxisZ)))
			{
				// All three axes match the reference exactly.
				return Enums.ViewName.FrontView;
			}
			else if ((viewPlane.AxisX.Equivalent(referencePlane.AxisX)) && (viewPlane.AxisY.Equivalent(-referencePlane.AxisY)) && (viewPlane.AxisZ.Equivalent(-referencePlane.AxisZ)))
			{
				// X is kept while Y and Z are both reversed, which is a half turn about the
				// reference X axis.
				return Enums.ViewName.BackView;
			}
			else if ((viewPlane.AxisX.Equivalent(referencePlane.AxisX)) && (viewPlane.AxisY.Equivalent(-referencePlane.AxisZ)) && (viewPlane.AxisZ.Equivalent(referencePlane.AxisY)))
			{
				// X is kept, view Y runs along reference -Z and view Z along reference +Y, which
				// is a quarter turn about X.
				return Enums.ViewName.TopView;
			}
			else if ((viewPlane.AxisX.Equivalent(referencePlane.AxisX)) && (viewPlane.AxisY.Equivalent(referencePlane.AxisZ)) && (viewPlane.AxisZ.Equivalent(-referencePlane.AxisY)))
			{
				// This is the opposite quarter turn: view Y runs along reference +Z and view Z
				// along reference -Y.
				return Enums.ViewName.BottomView;
			}
			else if ((viewPlane.AxisY.Equivalent(referencePlane.AxisY)) && (viewPlane.AxisZ.Equivalent(referencePlane.AxisX)))
			{
				// The section checks ignore AxisX. Y must match, and the view normal must point
				// along reference +X.
				return Enums.ViewName.PositiveSection;
			}
			else if ((viewPlane.AxisY.Equivalent(referencePlane.AxisY)) && (viewPlane.AxisZ.Equivalent(-referencePlane.AxisX)))
			{
				// This is the same as the positive section, but with the view normal along
				// reference -X.
				return Enums.ViewName.NegativeSection;
			}
			else
				return Enums.ViewName.NotDefined;
		}
	}
}
