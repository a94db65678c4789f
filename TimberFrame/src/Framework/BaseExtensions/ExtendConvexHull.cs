/*
 * Builds the convex hull of coplanar 3D points and returns its corners in walk order. The
 * single-argument overload fits a plane and passes on to the plane overload. That overload
 * projects every point into a local system on the plane and rejects points lying off it. It then
 * picks a start point, walks the hull by gift wrapping (Jarvis march) and maps the corners back to
 * world coordinates. Failures are logged and yield an empty list instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using Vector3 = Tekla.Common.Geometry.Vector3;

namespace TimberFrame.Framework.BaseExtensions
{
	public static class ExtendConvexHull
	{
		/// <summary>
		/// Converts a list of 3D vectors to a convex polygon.
		/// </summary>
		public static IList<Vector3> ToConvexPolygon(this IList<Vector3> points)
		{
			// Fewer than three points cannot span a polygon, so no plane fitting is attempted.
			if (points.Count < 3)
			{
				return new List<Vector3>();
			}

			if (points.TryGetPlane(out var plane))
			{
				return points.ToConvexPolygon(plane);
			}

			// The plane could not be derived, for example for collinear points. The failure is
			// logged and an empty hull is returned.
			plane.LogError("Error in ToConvexPolygon in ExtendConvexHull");
			return new List<Vector3>();
		}

		/// <summary>
		/// Converts a list of 3D vectors to a convex polygon on a specific plane.
		/// </summary>
		public static IList<Vector3> ToConvexPolygon(this IList<Vector3> points, Plane3 plane)
		{
			try
			{
				// Duplicates are removed before the count is checked again, because repeated
				// points could leave fewer than three distinct corners.
				points.RemoveDuplicates();
				if (points.Count < 3)
				{
					return new List<Vector3>();
				}

				// The local origin is the point on the plane nearest the world origin, so the
				// local frame depends only on the plane and not on the input.
				var pointOnPlane = plane.ClosestPointTo(Vector3.Zero);
				var planeCoordSys = plane.Normal.GetLocalCoordinateSystem(pointOnPlane);
				var projectedPoints = new List<Vector3>();
				foreach (var point in points)
				{
					var projectedPoint = CoordinateSystem3.WorkPlane.Transform(point, planeCoordSys);
					// After the transform, local Z is the offset from the plane. Any point beyond
					// graphics tolerance throws, and the catch below turns that into a logged
					// empty result.
					if (Math.Abs(projectedPoint.Z) > GeometryTolerance.Graphics.Distance)
					{
						throw new ArgumentException("All points must lie on the given plane.");
					}

					projectedPoints.Add(projectedPoint);
				}

				var startPoint = FindStartPointForJarvisMarch(projectedPoints);
				return startPoint != null
					? PerformJarvisMarch(projectedPoints, startPoint.Value)
						.Select(v => planeCoordSys.Transform(v, CoordinateSystem3.WorkPlane)).ToList()
					: new List<Vector3>();
			}
			catch (Exception e)
			{
				e.LogError("Error in ToConvexPolygon in ExtendConvexHull", e);
			}

			return new List<Vector3>();
		}

		/// <summary>
		/// Finds the start point for the Jarvis march algorithm.
		/// </summary>
		private static Vector3? FindStartPointForJarvisMarch(IEnumerable<Vector3> candidatePoints)
		{
			Vector3? startPoint = null;
			try
			{
				foreach (var currentPoint in candidatePoints)
				{
					// Picks the smallest X, with ties broken by the smallest Y. For example,
					// (0,2), (0,1), (1,0) gives (0,1). Such a point always lies on the hull.
					if (startPoint == null ||
						(Math.Abs(currentPoint.X - startPoint.Value.X) < Double.Epsilon &&
						 currentPoint.Y < startPoint.Value.Y) ||
						 currentPoint.X < startPoint.Value.X)
					{
						startPoint = currentPoint;
					}
				}
			}
			catch (Exception e)
			{
				e.LogError("Error in FindStartPointForJarvisMarch in ExtendConvexHull", e);
			}

			return startPoint;
		}

		/// <summary>
		/// Performs the Jarvis march algorithm to find the convex hull.
		/// </summary>
		private static IEnumerable<Vector3> PerformJarvisMarch(ICollection<Vector3> candidatePoints, Vector3 startPoint)
		{
			var points = new List<Vector3>();
			// The walk starts with local +Y as the previous direction. Each step takes the
			// candidate whose direction makes the smallest angle with the last edge.
			var lastDirection = new UnitVector3(0, 1, 0);
			var currentPoint = startPoint;

			do
			{
				Vector3? nextPoint = null;
				var smallestCrossAngle = Angle.FullCircle;
				foreach (var candidatePoint in candidatePoints)
				{
					// Candidates equal to the current point have no direction and are skipped.
					if ((candidatePoint - currentPoint).TryGetNormalized(out var potentialDirection))
					{
						var angle = lastDirection.AngleTo(potentialDirection);
						if (angle < smallestCrossAngle)
						{
							smallestCrossAngle = angle;
							nextPoint = candidatePoint;
						}
					}
				}

				if (nextPoint == null)
				{
					currentPoint.LogError("Error finding next point in Jarvis march in PerformJarvisMarch in ExtendConvexHull");
					return points;
				}

				if ((nextPoint.Value - currentPoint).TryGetNormalized(out var direction))
				{
					// A turn below the model angle tolerance means the current point lies on a
					// straight run. It is dropped so that only true corners remain.
					if (smallestCrossAngle.Degrees < GeometryTolerance.Model.Angle)
					{
						points.Remove(currentPoint);
					}

					points.Add(nextPoint.Value);
					currentPoint = nextPoint.Value;
					lastDirection = direction;
				}
			} while (!startPoint.Equals(currentPoint));

			// The loop stops once the walk returns to the start point, which is therefore the last
			// element.
			return points;
		}
	}
}
