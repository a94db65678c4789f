/*
 * Dimensions the main track runs of the active general arrangement drawing. Create scans the sheet
 * for parts whose model beam is flagged TQ_MAIN_TRACK and collects their assemblies, turns each
 * assembly's flagged beams into one segment, and collects the planes of the model grids shown on
 * the sheet. Segments are grouped by direction and split into those on the first segment's line
 * and the rest. CreateDimension then places one straight dimension set on each list, through the
 * segment ends and, if enabled, the grid plane crossings. Changes are committed at the end, and
 * errors are logged instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.DashboardCode.DrawingControls.Statics;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Drawing;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Britemex.Logger.BaseLogger.Extensions;
using Model = Tekla.Structures.Model.Model;
using Part = Tekla.Structures.Drawing.Part;
using Grid = Tekla.Structures.Drawing.Grid;
using TimberFrame.DashboardCode.DrawingControls.Creators.FrameDimensionCreators.Models;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.DashboardCode.DrawingControls.Creators.Comparers;
using Line = Tekla.Structures.Drawing.Line;
using ModelObject = Tekla.Structures.Drawing.ModelObject;
using Vector = Tekla.Structures.Geometry3d.Vector;

namespace TimberFrame.DashboardCode.DrawingControls.Creators.FrameDimensionCreators
{
    public class FrameDimensionCreator
    {
        private readonly FrameDimension _frameDimension;

        /// <summary>
        /// A null argument falls back to GetDefault, so _frameDimension is never null afterwards.
        /// </summary>
        public FrameDimensionCreator(FrameDimension frameDimension)
        {
            _frameDimension = frameDimension;
            if (_frameDimension == null)
            {
                _frameDimension = FrameDimension.GetDefault();
            }
        }

        public void Create()
        {
            try
            {
                var mo = new Model();
                var drawingHandler = new DrawingHandler();

                var drawing = drawingHandler.GetActiveDrawing();

                // Only a general arrangement drawing is handled; any other active drawing leaves
                // Create doing nothing.
                if (drawing is GADrawing gaDrawing)
                {

                    var drawingView = gaDrawing.GetView();
                    if (drawingView == null)
                    {
                        this.LogError("No view could be found in this drawing in Create in GridDimensionCreator");
                        return;
                    }

                    var grids = new System.Collections.Generic.List<Grid>();
                    var segments = new List<Segment3>();
                    // One pass over the sheet gathers both the flagged assemblies and the grids.
                    var dwo1 = gaDrawing.GetSheet().GetAllObjects();

                    var assemblies = new List<Assembly>();
                    while (dwo1.MoveNext())
                    {
                        if (dwo1.Current is Part part)
                        {
                            if (mo.SelectModelObject(part.ModelIdentifier) is Beam beam)
                            {
                                var mainTrack = string.Empty;
                                beam.GetUserProperty("TQ_MAIN_TRACK", ref mainTrack);
                                // Any value containing TRUE, such as "TRUE_3", marks the part as
                                // main track.
                                if (mainTrack.Contains("TRUE"))
                                {
                                    var assembly = beam.GetAssembly();
                                    // An assembly is added once for each matching part on the
                                    // sheet, so it can occur several times in the list.
                                    assemblies.Add(assembly);
                                }
                            }
                        }
                        if (dwo1.Current is Grid grid)
                        {
                            grids.Add(grid);
                        }
                    }

                    foreach (var assembly in assemblies)
                    {
                        var children = assembly.GetSecondaries().Cast<Tekla.Structures.Model.Part>().ToList();

                        // The main beam is appended after the secondaries, so it comes last
                        // whenever it is flagged too.
                        if (assembly.GetMainPart() is Beam mainBeam)
                        {
                            children.Add(mainBeam);
                        }

                        var spacers = new List<Beam>();

                        foreach (var child in children)
                        {
                            if (child is Beam cBeam)
                            {
                                // Spacers keep the order of the children, which decides which beam
                                // counts as first and which as last below.
                                if (cBeam.GetAttributeProperty<string>("TQ_MAIN_TRACK").Contains("TRUE"))
                                {
                                    spacers.Add(cBeam);
                                }
                            }
                        }

                        if (spacers.Any())
                        {
                            var start = spacers.First().StartPoint.ToVector3();
                            var end = spacers.Last().EndPoint.ToVector3();


                            // The segment runs from the first spacer's start point to the last
                            // spacer's end point.
                            var segment = new Segment3(start, end);

                            //selecteer op nummer van TQ_MAIN_TRACK
                            if (spacers.Count>1)
                            {
                                // The value is expected in a form like "TRUE_3". If it contains no
                                // '_', the ends are left in their default order.
                                var first = spacers.First().GetAttributeProperty<string>("TQ_MAIN_TRACK").Split('_');
                                var last = spacers.Last().GetAttributeProperty<string>("TQ_MAIN_TRACK").Split('_');
                                if (first.Length > 1 && last.Length > 1 && int.TryParse(first[1],out var firstInt))
                                {
                                    if (int.TryParse(last[1], out var lastInt))
                                    {
                                        // For example, first "TRUE_3" and last "TRUE_1" give 1 <
                                        // 3, so the run is rebuilt from the last spacer's start to
                                        // the first spacer's end, following the numbering.
                                        if (lastInt<firstInt)
                                        {
                                            end = spacers.First().EndPoint.ToVector3();
                                            start = spacers.Last().StartPoint.ToVector3();
                                            segment = new Segment3(start, end);
                                        }
                                    }
                                }

                            }


                            // List.Contains uses Segment3's default equality, not the comparers
                            // defined in this program.
                            if (!segments.Contains(segment))
                            {
                                segments.Add(segment);
                            }
                        }
                    }

                    // Collects the planes of every grid plane under each grid shown on the sheet,
                    // converted to Plane3 for the intersection tests in CreateDimension.
                    var modelPlanes = new System.Collections.Generic.List<Plane3>();
                    foreach (var grid in grids)
                    {
                        if (mo.SelectModelObject(grid.ModelIdentifier) is Tekla.Structures.Model.Grid mGrid)
                        {
                            var children = mGrid.GetChildren();

                            while (children.MoveNext())
                            {
                                if (children.Current is Tekla.Structures.Model.GridPlane gridPlane)
                                {
                                    modelPlanes.Add(gridPlane.Plane.ToPlane3());

                                }
                            }
                        }
                    }




                    // SegmentDirectionComparer puts segments with equivalent directions into the
                    // same group.
                    var groupOfSegments = segments.GroupBy(s => s, new SegmentDirectionComparer()).ToList();

                    foreach (var directionGroup in groupOfSegments)
                    {
                        var directionSegments = directionGroup.ToList();

                        // The group's first segment, resized from its origin with 1000000, serves
                        // as the reference line.
                        var baseSegment = directionSegments.First().ResizeFromOrigin(1000000);

                        var segmentX = new List<Segment3>();
                        var segmentY = new List<Segment3>();
                        for (int i = 0; i < directionSegments.Count; i++)
                        {
                            var segment = directionSegments[i];
                            var distance = baseSegment.DistanceTo(segment.Origin);

                            // Origins less than 1 from that line count as on the first segment's
                            // line and go to segmentX; all other parallel segments go together to
                            // segmentY, whatever line they lie on. For example, runs along X
                            // starting at (0,0) and (6000,0) go to segmentX, while one starting at
                            // (0,2400) goes to segmentY.
                            if (distance < 1)
                            {
                                segmentX.Add(segment);
                            }
                            else
                            {
                                segmentY.Add(segment);
                            }
                        }

                        // Each list becomes its own dimension set, and an empty list is skipped
                        // inside CreateDimension.
                        CreateDimension(segmentX, modelPlanes, drawingView);
                        CreateDimension(segmentY, modelPlanes, drawingView);
                    }

                    // Changes are committed only when Create itself threw nothing above.
                    gaDrawing.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Create in FrameDimensionCreator", ex);
            }
        }

        /// <summary>
        /// Builds one straight dimension set from all segments in the list, offset perpendicular to
        /// the first segment's direction. An empty list returns at once, and errors are logged so
        /// the caller carries on.
        /// </summary>
        private void CreateDimension(System.Collections.Generic.List<Segment3> segments, List<Plane3> modelPlanes, Tekla.Structures.Drawing.View drawingView)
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
                    // Both ends of every segment become dimension points.
                    pointList.Add(segment.NegativeEnd.ToPoint());
                    pointList.Add(segment.PositiveEnd.ToPoint());

                    if (_frameDimension.DimensionGrid)
                    {


                        // Negative values lengthen the segment by 500 at each end, so crossings up
                        // to 500 beyond an end are dimensioned too.
                        var extended = segment.ResizeFromBothSides(-500, -500);

                        // Only grid planes whose normal is parallel to the run cross it squarely;
                        // all other planes are dropped.
                        var correctNormals = modelPlanes.Where(s => s.Normal.ParallelTo(extended.Direction, GeometryTolerance.Graphics));

                        // Keeps the planes that the lengthened segment actually reaches; each
                        // crossing point is added to the dimension points below.
                        var planes = correctNormals.Where(s => s.IntersectionWith(extended).HasValue).ToList();

                        if (planes.Any())
                        {
                            foreach (var plane in planes)
                            {
                                Vector3? intersection = plane.IntersectionWith(extended);
                                if (intersection.HasValue)
                                {
                                    pointList.Add(intersection.Value.ToPoint());
                                }
                            }
                        }
                    }
                }

                var p = segments.First().Direction;
                // Crossing the direction with +Z gives the in-plane perpendicular along which the
                // set is offset by Distance; GridDimensionCreator uses -Z instead.
                var vector = p.UnitCross(UnitVector3.UnitZ);
                var straightDimensionSetHandler = new StraightDimensionSetHandler();
                straightDimensionSetHandler.CreateDimensionSet(drawingView, pointList, vector.ToVector(), 
                                                               _frameDimension.Distance,
                                                               new StraightDimensionSet.StraightDimensionSetAttributes(_frameDimension.Setting));
            }
            catch (Exception ex)
            {
                this.LogError("Error in CreateDimension in FrameDimensionCreator", ex);
            }
        }
    }
}
