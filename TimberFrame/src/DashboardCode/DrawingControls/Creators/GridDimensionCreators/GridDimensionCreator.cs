/*
 * Dimensions the grid lines of the active general arrangement drawing. Create collects the grids
 * on the sheet, sorts each grid line by whether its start label reads as a number, and turns each
 * of the two point lists into segments. CreateDimension then places one straight dimension set per
 * list through all segment ends, offset by the configured distance. Model grid planes are also
 * gathered during the scan. Changes are committed at the end, and errors are logged.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TimberFrame.DashboardCode.DrawingControls.Statics;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Drawing;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using Grid = Tekla.Structures.Drawing.Grid;
using Point = Tekla.Structures.Geometry3d.Point;
using Line = Tekla.Structures.Drawing.Line;
using ModelObject = Tekla.Structures.Drawing.ModelObject;
using Model = Tekla.Structures.Model.Model;
using TimberFrame.DashboardCode.DrawingControls.Creators.GridDimensionCreators.Models;

namespace TimberFrame.DashboardCode.DrawingControls.Creators.GridDimensionCreators
{
    public class GridDimensionCreator
    {
        private readonly GridDimension _gridDimension;

        /// <summary>
        /// The argument is stored as given, and CreateDimension reads its Distance and Setting.
        /// </summary>
        public GridDimensionCreator(GridDimension gridDimension)
        {
            _gridDimension = gridDimension;
        }

        public void Create()
        {
            try
            {
                var mo = new Model();
                var drawingHandler = new DrawingHandler();

                var drawing = drawingHandler.GetActiveDrawing();

                // Any active drawing other than a general arrangement drawing is left untouched.
                if (drawing is GADrawing gaDrawing)
                {

                    var drawingView = gaDrawing.GetView();
                    if (drawingView == null)
                    {
                        this.LogError("No view could be found in this drawing in Create in GridDimensionCreator");
                        return;
                    }

                    var grids = new System.Collections.Generic.List<Grid>();

                    var dwo1 = gaDrawing.GetSheet().GetAllObjects();
                    while (dwo1.MoveNext())
                    {
                        if (dwo1.Current is Grid e)
                        {
                            grids.Add(e);
                        }
                    }

                    var gridPlanes = new System.Collections.Generic.List<Tekla.Structures.Model.GridPlane>();
                    System.Collections.Generic.List<Tekla.Common.Geometry.Plane3> modelPlanes = new System.Collections.Generic.List<Tekla.Common.Geometry.Plane3>();
                    var gridPointsX = new System.Collections.Generic.List<Point>();
                    var gridPointsY = new System.Collections.Generic.List<Point>();
                    foreach (var grid in grids)
                    {
                        var dwo2 = grid.GetObjects();

                        while (dwo2.MoveNext())
                        {
                            if (dwo2.Current is GridLine gridLine)
                            {
                                // A line with a numeric start label, such as "1" or "2.5", adds
                                // its start grid point to gridPointsX; any other label, such as
                                // "A", adds the end label's grid point to gridPointsY.
                                if (double.TryParse(gridLine.StartLabel.GridLabelText, out _))
                                {
                                    gridPointsX.Add(gridLine.StartLabel.GridPoint);
                                }
                                else
                                {
                                    gridPointsY.Add(gridLine.EndLabel.GridPoint);
                                }
                            }
                        }

                        if (mo.SelectModelObject(grid.ModelIdentifier) is Tekla.Structures.Model.Grid mGrid)
                        {
                            var children = mGrid.GetChildren();

                            while (children.MoveNext())
                            {
                                if (children.Current is Tekla.Structures.Model.GridPlane gridPlane)
                                {
                                    gridPlanes.Add(gridPlane);
                                    modelPlanes.Add(gridPlane.Plane.ToPlane3());
                                }
                            }
                        }
                    }

                    // The two families of points are converted to segments separately, so each one
                    // gets its own dimension set.
                    var segmentsX = gridPointsX.ToVector3List().ToLinkedSegmentList();
                    var segmentsY = gridPointsY.ToVector3List().ToLinkedSegmentList();

                    // CreateDimension catches its own errors, so a failure on the X set still lets
                    // the Y set and the commit run.
                    CreateDimension(segmentsX, drawingView);
                    CreateDimension(segmentsY, drawingView);

                    gaDrawing.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Create in GridDimensionCreator", ex);
            }
        }

        /// <summary>
        /// Builds one dimension set from every segment end; an empty list returns without creating
        /// anything.
        /// </summary>
        private void CreateDimension(System.Collections.Generic.List<Segment3> segments, Tekla.Structures.Drawing.View drawingView)
        {
            try
            {
                if (!segments.Any())
                {
                    return;
                }
                var pointList = new PointList();
                foreach (var segment in segments)
                {
                    pointList.Add(segment.NegativeEnd.ToPoint());
                    pointList.Add(segment.PositiveEnd.ToPoint());
                }

                var p = segments.First().Direction;
                // Crossing with -Z gives the perpendicular offset direction for the set, opposite
                // to the one +Z would give for the same segment direction.
                var vector = p.UnitCross(-UnitVector3.UnitZ);
                var straightDimensionSetHandler = new StraightDimensionSetHandler();
                straightDimensionSetHandler.CreateDimensionSet(drawingView, pointList, vector.ToVector(), _gridDimension.Distance,
                    new StraightDimensionSet.StraightDimensionSetAttributes(_gridDimension.Setting));
            }
            catch (Exception ex)
            {
                this.LogError("Error in CreateDimension in GridDimensionCreator", ex);
            }
        }
    }
}
