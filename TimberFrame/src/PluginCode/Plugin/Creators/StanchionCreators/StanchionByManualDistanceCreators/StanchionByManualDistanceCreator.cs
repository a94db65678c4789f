/*
 * Turns user-entered stud distances into vertical segments across a framed panel and inserts a
 * stud beam for each one. The constructor offsets the picked outline points once. Create then
 * fetches the leading plate, builds the segments with GetStanchionsSegments, and either passes
 * them to the base class when openings exist or inserts, clips and fits each beam itself. Unless
 * an exception is logged first, the whole segment list, hidden studs included, is then stored on
 * the frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators;
using TimberFrame.PluginCode.Plugin.Creators.PolygonGeometyCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;
using TimberFrame.PluginCode.PluginSetup;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using static Tekla.Structures.Model.Position;
using BaseExtensions = TimberFrame.Framework.BaseExtensions;
using Tekla.BIM.Geometry;

namespace TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByManualDistanceCreators
{
    /// <summary>
    /// Places studs at distances the user enters instead of deriving them from the sheet width.
    /// </summary>
    public class StanchionByManualDistanceCreator : BaseStanchionCreator
    {
        private readonly PluginInput _input;
        /// <summary>
        /// Offset outline points; GetStanchionsSegments reads indexes 0, 1 and 3, so at least four
        /// points are expected.
        /// </summary>
        private readonly List<Vector3> _points;
        private readonly Frame _frame;
        private readonly PolygonGeometry _geometry;

        public StanchionByManualDistanceCreator(PluginInput input, List<Vector3> points)
        {
            _input = input;
            _frame = input.ViewModel.General.Frame;
            // The offset of end-member widths plus one stud width is applied to the second edge of
            // the outline before any placement.
            var offsetValues = new List<double>()
            {
                0,
                (_frame.EndQ.GetWidth() + _frame.SecondEndQ.GetWidth() + _frame.StanchionQ.GetWidth()),
                0,
                0
            };
            _points = new OffsetCreator(points, offsetValues).GetPoints();
            _geometry = input.ViewModel.General.PolygonGeometry;
        }

        public void Create()
        {
            try
            {
                var plate = GetLeadingPlate(_input);
                // Without a leading plate nothing is inserted, and StanchionByOpeningSegments
                // keeps whatever value it had before.
                if (plate == null)
                {
                    this.LogError("No plate could be found to act as an leading plate in GetLeadingPlateWidth in StanchionByPlateCreator. Create a plate so this properties could be used in the calculation.");
                    return;
                }

                // The segments are built once, so both placement branches and the stored result
                // share the same list and numbering.
                var stanchionSegments = GetStanchionsSegments(plate, _points);
                // With openings present, placement is delegated to the base class;
                // HideStanchionsByNumber is applied only on the branch below.
                if (_input.ViewModel.General.Openings.Any())
                {
                    CreateStanchionsInOpening(_input, stanchionSegments, _geometry);
                }
                else
                {
                    // Hidden numbers follow list order, not position along the panel. End studs
                    // come first, then middle studs, so with two end and two middle entries,
                    // number 3 is the first middle stud.
                    for (int i = 0; i < stanchionSegments.Count; i++)
                    {
                        if (_frame.HideStanchionsByNumber.Contains(i + 1))
                        {
                            continue;
                        }

                        var segment = stanchionSegments[i];
                        // The raw segment is clipped to the polygon outline, so the beam and both
                        // fittings use the clipped ends rather than the full place segment.
                        var intersectionSegment = StanchionHelper.FindIntersections(segment.GetSegment(), _geometry);
                        var beam = _frame.StanchionQ.Insert(intersectionSegment, _frame.Zone);
                        _input.ViewModel.General.PolygonGeometry.InsertFitting(_input, beam, intersectionSegment.PositiveEnd);
                        _input.ViewModel.General.PolygonGeometry.InsertFitting(_input, beam, intersectionSegment.NegativeEnd);
                        OutsideProfileCreator.AddSegment(beam);
                    }
                }

                // Hidden studs stay in the stored list, so later steps see the same numbering the
                // user hid by.
                _frame.StanchionByOpeningSegments = stanchionSegments;
            }
            catch (Exception ex)
            {
                this.LogError("Error in Create in StanchionByManualDistanceCreator", ex);
            }
        }

        /// <summary>
        /// Returns whatever segments were built before an exception, since errors are only logged.
        /// </summary>
        private List<StanchionSegment> GetStanchionsSegments(Plate leadingPlate, List<Vector3> platePoints)
        {
            var segments = new List<StanchionSegment>();
            try
            {
                // The stud is modelled on the panel edge from point 0 to point 3, and each stud is
                // a copy of that edge moved along the edge from point 0 to point 1.
                var placeSegment = new Segment3(platePoints[0], platePoints[3]);
                // The leading plate's bottom and top offsets are removed first, then the bottom
                // and top member widths, so the stud spans the clear height.
                placeSegment = placeSegment.ResizeFromBothSides(-leadingPlate.GetOffsetBottom(), -leadingPlate.GetOffsetTop());
                var segment1 = new Segment3(platePoints[0], platePoints[1]);
                var direction = segment1.Direction;
                // Here positive values shorten the segment, trimming the bottom member width at
                // the start and the top member width at the end.
                placeSegment = placeSegment.ResizeFromBothSides(_frame.BottomQ.GetWidth(), (_frame.TopQ.GetWidth()));
                // When any end distance is given, both lists are placed, each measured from the
                // panel edge, so end and middle studs can interleave or coincide.
                if (_frame.EndStanchionDistances.Any())
                {
                    // End distances accumulate from the start: entries 400 and 600 give studs at
                    // 400 and 1000.
                    var total = 0d;
                    for (int i = 0; i < _frame.EndStanchionDistances.Count; i++)
                    {
                        total += _frame.EndStanchionDistances[i];
                        var placePositive = placeSegment.Translate((direction * total));
                        segments.Add(new StanchionSegment(placePositive) { StanchionPosition = StanchionPosition.EndLine });
                    }

                    // Middle distances likewise accumulate from the start and do not follow the
                    // end studs.
                    total = 0d;
                    // An empty middle list here leaves only the end studs.
                    for (int j = 0; j < _frame.MiddleStanchionDistances.Count; j++)
                    {
                        total += _frame.MiddleStanchionDistances[j];
                        var placePositive = placeSegment.Translate((direction * total));
                        segments.Add(new StanchionSegment(placePositive) { StanchionPosition = StanchionPosition.Middle });
                    }
                }
                else
                {
                    // Without end distances, middle distances accumulate: entries 400 and 600 give
                    // studs at 400 and 1000.
                    var placePositive = placeSegment;
                    // Without end distances an empty middle list yields no segments, and Create
                    // then inserts no studs.
                    for (int i = 0; i < _frame.MiddleStanchionDistances.Count; i++)
                    {
                        var unitLength = _frame.MiddleStanchionDistances[i];
                        // Each step moves on from the previous stud, so these entries are spacings
                        // rather than absolute positions.
                        placePositive = placePositive.Translate((direction * unitLength));
                        segments.Add(new StanchionSegment(placePositive) { StanchionPosition = StanchionPosition.Middle });
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in GetStanchionsSegments in StanchionByManualDistanceCreator", ex);
            }

            // An empty or partial list reaches Create unchanged, which then inserts only the
            // segments that were built.
            return segments;
        }
    }
}
