/*
 * Works out the edge layout of a picked panel outline and the inset contour that the frame members
 * leave inside it. Create flattens the picked boundary and polygon points onto a plane through
 * StartPoint, shifts them by PlaneOffset, and sorts each polygon edge into a bottom, end, top or
 * start slot or one of four slanted slots. For slanted edges it uses which side of a centre plane
 * the edge lies on, plus the edge direction. It then calls GetContourWithOffset, which reads those
 * slots to build one inset width per edge and pass them to OffsetCreator, and it sorts the slanted
 * edges of the inset contour the same way. All results are written onto
 * _input.ViewModel.General.PolygonGeometry. SetDefaults must run before the sorting, and the
 * sorting before GetContourWithOffset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using Britemex.Logger.Windows.MessageWindows.Models;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseExtensions.Enums;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PolygonGeometyCreators.Models;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.PolygonGeometyCreators
{
    /// <summary>
    /// Splits the picked panel outline into bottom, top, start, end and slanted edges, and builds
    /// the inset inner contour.
    /// </summary>
    public class PolygonGeometryCreator
    {
        /// <summary>
        /// Holds both the picked geometry (PickerInput) and the view model that receives every
        /// result; each method reads it afresh. If it is null, the first access in Create throws
        /// and is caught and logged there.
        /// </summary>
        private readonly PluginInput _input;

        /// <summary>
        /// Only stores the input and reads no geometry, so the input can still change between
        /// construction and Create.
        /// </summary>
        public PolygonGeometryCreator(PluginInput input)
        {
            try
            {
                _input = input;
            }
            catch (Exception ex)
            {
                this.LogError("Error in PolygonGeometryCreator in PolygonGeometryCreator", ex);
            }
        }

        /// <summary>
        /// Errors are logged and not thrown, so a failure partway leaves PolygonGeometry partly
        /// updated.
        /// </summary>
        public void Create()
        {
            try
            {
                // A geometry object that already exists is kept, so BoundaryContour survives from
                // an earlier run; the first-run test below relies on that.
                if (_input.ViewModel.General.PolygonGeometry == null)
                {
                    _input.ViewModel.General.PolygonGeometry = new PolygonGeometry();
                }

                // The plane passes through StartPoint with AxisY as its normal, so ClosestPointTo
                // flattens every picked point into one plane.
                var basePlane = new Plane3(_input.PickerInput.AxisY, _input.PickerInput.StartPoint);

                // The first run seeds the four edges in boundary point order: bottom, end, top,
                // start. This assumes at least four boundary points.
                if (_input.ViewModel.General.PolygonGeometry.BoundaryContour == null || 
                    !_input.ViewModel.General.PolygonGeometry.BoundaryContour.Any())
                {
                    // The seed edges come from the raw boundary points, before any projection or
                    // PlaneOffset shift.
                    var lineSegments = _input.PickerInput.BoundaryPoints.ToList().ToLinkedSegmentList();
                    _input.ViewModel.General.PolygonGeometry.BottomSegment = lineSegments[0];
                    _input.ViewModel.General.PolygonGeometry.EndSegment = lineSegments[1];
                    _input.ViewModel.General.PolygonGeometry.TopSegment = lineSegments[2];
                    _input.ViewModel.General.PolygonGeometry.StartSegment = lineSegments[3];
                }
                // Contours are projected onto the base plane, then shifted by PlaneOffset along
                // AxisY.
                _input.ViewModel.General.PolygonGeometry.BoundaryContour = _input.PickerInput.BoundaryPoints
                    .Select(s => basePlane.ClosestPointTo(s))
                    .ToList();
                
                // The shift vector is PlaneOffset times AxisY. For example, with a unit AxisY and
                // a PlaneOffset of 50, every projected point moves 50 along AxisY.
                _input.ViewModel.General.PolygonGeometry.BoundaryContour = _input.ViewModel.General.PolygonGeometry.BoundaryContour
                    .Translate(_input.ViewModel.General.PlaneOffset * _input.PickerInput.AxisY);
                // The polygon contour goes through the same projection and shift as the boundary,
                // so both lie in the same shifted plane.
                _input.ViewModel.General.PolygonGeometry.PolygonContour = _input.PickerInput.PolygonPoints
                    .Select(s => basePlane.ClosestPointTo(s))
                    .ToList();
                _input.ViewModel.General.PolygonGeometry.PolygonContour = _input.ViewModel.General.PolygonGeometry.PolygonContour
                    .Translate(_input.ViewModel.General.PlaneOffset * _input.PickerInput.AxisY);
                
                // Reset on each run, so a short edge from an earlier outline does not carry over.
                _input.ViewModel.General.PolygonGeometry.FitStartSkewBecauseOfShortEnd = false;
                _input.ViewModel.General.PolygonGeometry.FitEndSkewBecauseOfShortStart = false;
                
                // The edges come from the projected, shifted polygon contour. They are built
                // before SetDefaults, which only resets the slots and leaves this list alone.
                var tempSegments = _input.ViewModel.General.PolygonGeometry.PolygonContour.ToLinkedSegmentList();
                // Clears the edges after the seed above, so only edges classified below stay set.
                // Unmatched straight edges end up as empty segments, not null.
                SetDefaults();
                // The centre plane has AxisZ as its normal and passes through the centroid of the
                // boundary points. A signed distance to it tells whether a point lies below
                // (negative) or above (positive) the middle of the outline.
                var middlePlane = new Plane3(_input.PickerInput.AxisZ, _input.PickerInput.BoundaryPoints.GetCentroid());
                
                foreach (var segment in tempSegments)
                {
                    // GetLocation compares the edge with the raw boundary points. The switch has
                    // no default, so a location outside its five cases leaves the edge unassigned.
                    var location = segment.GetLocation(_input.PickerInput.BoundaryPoints);

                    // The length is rounded before the test. For example, 99.4 rounds to 99 and
                    // counts as short, while 99.6 rounds to 100 and does not.
                    var length = segment.Length().Round(0);
                    // An end or start edge under 100, rounded, flags the opposite slanted edge for
                    // fitting.
                    if (length < 100)
                    {
                        if (location == SegmentLocation.End)
                        {
                            // Once set, a flag stays true for the rest of the loop, so one short
                            // end edge is enough.
                            _input.ViewModel.General.PolygonGeometry.FitStartSkewBecauseOfShortEnd = true;
                        }

                        if (location == SegmentLocation.Start)
                        {
                            _input.ViewModel.General.PolygonGeometry.FitEndSkewBecauseOfShortStart = true;
                        }
                    }
                    
                    // Each straight slot takes the last edge that matches its location.
                    switch (location)
                    {
                        case SegmentLocation.Bottom:
                            _input.ViewModel.General.PolygonGeometry.BottomSegment = segment;
                            break;
                        case SegmentLocation.End:
                            _input.ViewModel.General.PolygonGeometry.EndSegment = segment;
                            break;
                        case SegmentLocation.Top:
                            _input.ViewModel.General.PolygonGeometry.TopSegment = segment;
                            break;
                        case SegmentLocation.Start:
                            _input.ViewModel.General.PolygonGeometry.StartSegment = segment;
                            break;
                        case SegmentLocation.Skew:
                            // Midpoints of each half of the slanted edge, used to see which side
                            // of the centre plane each half lies on.
                            var cMaxPoint = new Segment3(segment.NegativeEnd, segment.Origin).Origin;
                            var cMinPoint = new Segment3(segment.Origin, segment.PositiveEnd).Origin;
                            // For example, an edge whose ends lie 400 below and 400 above the
                            // centre plane has its quarter points at -200 and +200. That gives
                            // maxResult < 0 and minResult > 0, so it takes the first branch.
                            var maxResult = DistancePlane3.SignedDistanceTo(middlePlane, cMaxPoint);
                            var minResult = DistancePlane3.SignedDistanceTo(middlePlane, cMinPoint);
                            // Halves on opposite sides or on the same side pick the slot together
                            // with the Z and X direction. With a zero Z component, or a zero X in
                            // some branches, no slot is set. A later segment overwrites an earlier
                            // one in the same slot.
                            if (maxResult < 0 && minResult > 0)
                            {
                                // Rising edges that cross the plane go by X: a positive X means
                                // the end-bottom slot, a negative X the end slot.
                                if (segment.Direction.Z > 0)
                                {
                                    if (segment.Direction.X > 0)
                                    {
                                        _input.ViewModel.General.PolygonGeometry.EndSkewBottom = segment;
                                    }

                                    if (segment.Direction.X < 0)
                                    {
                                        _input.ViewModel.General.PolygonGeometry.EndSkew = segment;
                                    }
                                }
                                else if (segment.Direction.Z < 0)
                                {
                                    _input.ViewModel.General.PolygonGeometry.StartSkewBottom = segment;
                                }
                            }
                            else if (maxResult > 0 && minResult < 0)
                            {
                                if (segment.Direction.Z > 0)
                                {
                                    _input.ViewModel.General.PolygonGeometry.EndSkewBottom = segment;
                                }
                                else if (segment.Direction.Z < 0)
                                {
                                    if (segment.Direction.X < 0)
                                    {
                                        _input.ViewModel.General.PolygonGeometry.StartSkew = segment;
                                    }

                                    if (segment.Direction.X > 0)
                                    {
                                        _input.ViewModel.General.PolygonGeometry.StartSkewBottom = segment;
                                    }
                                }
                            }
                            else if (maxResult < 0 && minResult < 0)
                            {
                                if (segment.Direction.Z > 0)
                                {
                                    _input.ViewModel.General.PolygonGeometry.EndSkewBottom = segment;
                                }
                                else if (segment.Direction.Z < 0)
                                {
                                    _input.ViewModel.General.PolygonGeometry.StartSkewBottom = segment;
                                }
                            }
                            else if (maxResult >= 0 && minResult >= 0)
                            {
                                if (segment.Direction.Z > 0)
                                {
                                    _input.ViewModel.General.PolygonGeometry.EndSkew = segment;
                                }
                                else if (segment.Direction.Z < 0)
                                {
                                    _input.ViewModel.General.PolygonGeometry.StartSkew = segment;
                                }
                            }
                            break;
                    }
                }

                var frame = _input.ViewModel.General.Frame;
                if (_input.ViewModel.General.PolygonGeometry.ContainsSkewSegment())
                {
                    // A double top or bottom member is turned off when slanted edges exist, and
                    // the user is told.
                    if (frame.SecondBottomQ.Create || frame.SecondTopQ.Create)
                    {
                        this.LogMessageWindow(new MessageWindowInput
                        {
                            Title = "Combinatie wordt niet ondersteund",
                            Message = "Een afwijkende vorm in combinatie met een dubbele boven/onder ligger wordt niet ondersteund."
                        });
                        // Both second members are turned off even when only one of them was asked
                        // for.
                        frame.SecondBottomQ.Create = false;
                        frame.SecondTopQ.Create = false;
                    }
                }
                
                // The inset is computed from raw picked points, so PlaneOffset is applied after
                // it, as for the other contours.
                _input.ViewModel.General.PolygonGeometry.PolygonWithOffsetContour = GetContourWithOffset(basePlane);
                _input.ViewModel.General.PolygonGeometry.PolygonWithOffsetContour =
                    _input.ViewModel.General.PolygonGeometry.PolygonWithOffsetContour.Translate(
                        _input.ViewModel.General.PlaneOffset * _input.PickerInput.AxisY);

                // The inset edges are sorted against the same raw boundary points. Only their
                // slanted edges are stored; straight inset edges are not kept in any slot.
                var tempOffsetSegments = _input.ViewModel.General.PolygonGeometry.PolygonWithOffsetContour.ToLinkedSegmentList();
                foreach (var t in tempOffsetSegments)
                {
                    var location = t.GetLocation(_input.PickerInput.BoundaryPoints);
                    switch (location)
                    {
                        case SegmentLocation.Skew:
                            // Rounded distance: a point on the centre plane counts as the upper
                            // side.
                            double distance = DistancePlane3.SignedDistanceTo(middlePlane, t.Origin).Round(0);
                            // This test and the one below are complementary on the rounded
                            // distance, so exactly one of them runs for each slanted inset edge.
                            if (distance < 0)
                            {
                                if (t.Direction.Z > 0)
                                {
                                    _input.ViewModel.General.PolygonGeometry.InsideEndSkewBottom = t;
                                }
                                else if (t.Direction.Z < 0)
                                {
                                    _input.ViewModel.General.PolygonGeometry.InsideStartSkewBottom = t;
                                }
                            }

                            if (distance >= 0)
                            {
                                if (t.Direction.Z > 0)
                                {
                                    _input.ViewModel.General.PolygonGeometry.InsideEndSkew = t;
                                }
                                else if (t.Direction.Z < 0)
                                {
                                    _input.ViewModel.General.PolygonGeometry.InsideStartSkew = t;
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Create in PolygonGeometryCreator", ex);
            }
        }

        /// <summary>
        /// Straight slots get empty segments rather than null, so GetContourWithOffset can call
        /// Length on them without a null check. Slant slots get null, so a null check there means
        /// no slanted edge of that kind.
        /// </summary>
        private void SetDefaults()
        {
            try
            {
                _input.ViewModel.General.PolygonGeometry.BottomSegment = new Segment3();
                _input.ViewModel.General.PolygonGeometry.EndSegment = new Segment3();
                _input.ViewModel.General.PolygonGeometry.TopSegment = new Segment3();
                _input.ViewModel.General.PolygonGeometry.StartSegment = new Segment3();
                // The inside slots are cleared here too, so inset slants from an earlier outline
                // do not survive if the new inset contour has none.
                _input.ViewModel.General.PolygonGeometry.EndSkew = null;
                _input.ViewModel.General.PolygonGeometry.StartSkew = null;
                _input.ViewModel.General.PolygonGeometry.EndSkewBottom = null;
                _input.ViewModel.General.PolygonGeometry.StartSkewBottom = null;
                _input.ViewModel.General.PolygonGeometry.InsideEndSkew = null;
                _input.ViewModel.General.PolygonGeometry.InsideStartSkew = null;
                _input.ViewModel.General.PolygonGeometry.InsideEndSkewBottom = null;
                _input.ViewModel.General.PolygonGeometry.InsideStartSkewBottom = null;
            }
            catch (Exception ex)
            {
                this.LogError("Error in SetDefaults in PolygonGeometryCreator", ex);
            }
        }
        
        /// <summary>
        /// Widths are added in the order of the contour edges: start-bottom slant, bottom,
        /// end-bottom slant, end, start slant, top, end slant, start. This must match the edge
        /// order OffsetCreator expects. Edges of 10 or less, and null slants, add no width.
        /// </summary>
        private List<Vector3> GetContourWithOffset(Plane3 basePlane)
        {
            try
            {
                // Reads the slots that Create filled, so it is only meaningful after the sorting
                // loop. For example, with no slants, all four straight edges present, BottomQ at
                // 45 and SecondBottomQ at 0, widths holds four entries, the first being 45.
                var widths = new List<double>();
                if (_input.ViewModel.General.PolygonGeometry.StartSkewBottom != null)
                {
                    widths.Add(_input.ViewModel.General.Frame.StartSkewBottomQ.GetWidth());
                }
                
                // An edge that SetDefaults left empty has length zero and fails this test, so that
                // edge adds no width.
                if (_input.ViewModel.General.PolygonGeometry.BottomSegment.Length() > 10)
                {
                    // Bottom and second bottom widths add up; for example, 45 and 45 inset the
                    // bottom by 90.
                    double width = _input.ViewModel.General.Frame.BottomQ.GetWidth();
                    width += _input.ViewModel.General.Frame.SecondBottomQ.GetWidth();
                    widths.Add(width);
                }

                if (_input.ViewModel.General.PolygonGeometry.EndSkewBottom != null)
                {
                    widths.Add(_input.ViewModel.General.Frame.EndSkewBottomQ.GetWidth());
                }
                
                if (_input.ViewModel.General.PolygonGeometry.EndSegment.Length() > 10)
                {
                    widths.Add(_input.ViewModel.General.Frame.EndQ.GetWidth());
                }
                
                if (_input.ViewModel.General.PolygonGeometry.StartSkew != null)
                {
                    widths.Add(_input.ViewModel.General.Frame.StartSkewQ.GetWidth());
                }
                
                if (_input.ViewModel.General.PolygonGeometry.TopSegment.Length() > 10)
                {
                    double width = _input.ViewModel.General.Frame.TopQ.GetWidth();
                    width += _input.ViewModel.General.Frame.SecondTopQ.GetWidth();
                    widths.Add(width);
                }
                
                if (_input.ViewModel.General.PolygonGeometry.EndSkew != null)
                {
                    widths.Add(_input.ViewModel.General.Frame.EndSkewQ.GetWidth());
                }
                
                if (_input.ViewModel.General.PolygonGeometry.StartSegment.Length() > 10)
                {
                    widths.Add(_input.ViewModel.General.Frame.StartQ.GetWidth());
                }
                
                // These are the picked polygon points projected as for PolygonContour but not yet
                // shifted; Create applies the shift to the result.
                var projectedContour = _input.PickerInput.PolygonPoints
                    .Select(s => basePlane.ClosestPointTo(s))
                    .ToList();
                
                var offsetCreator =
                    new OffsetCreator(projectedContour, widths, 0);
                return offsetCreator.GetPoints();
            }
            catch (Exception ex)
            {
                this.LogError("Error in GetContourWithOffset in PolygonGeometryCreator", ex);
            }

            // On failure the contour is returned uninset, without PlaneOffset; the caller then
            // shifts it.
            return _input.PickerInput.PolygonPoints
                .Select(s => basePlane.ClosestPointTo(s))
                .ToList();
        }
    }
}
