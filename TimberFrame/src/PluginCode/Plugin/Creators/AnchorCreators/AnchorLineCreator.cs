/*
 * Turns each anchor line in the view model into inserted anchor parts. Create walks the lines,
 * snaps their ends to the polygon contour unless placing is free, shifts and resizes each line,
 * and hands it to the one placement method that matches its spacing type. Each placement method
 * builds a short segment per anchor along the line's placing direction. It then picks either the
 * user-edited entry in Anchors or the line's default anchor, inserts it and stamps the comment
 * property. The Anchors list is grown in place so that its indexes line up with anchor positions
 * along the line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Models;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.PluginSetup;
using Segment3 = Tekla.Common.Geometry.Segment3;
using Brep = Tekla.Structures.Model.Brep;

namespace TimberFrame.PluginCode.Plugin.Creators.AnchorCreators
{
    #region

    #endregion

    public class AnchorLineCreator
    {
        /// <summary>
        /// Holds the view model with the anchor lines and polygon, and the picker axes that every
        /// direction in this class is built from.
        /// </summary>
        readonly PluginInput _input;

        public AnchorLineCreator(PluginInput input)
        {
            _input = input;
        }

        /// <summary>
        /// Exceptions from snapping or shifting are caught here, which ends the loop for all
        /// remaining lines. Exceptions inside a placement method are caught in that method, so the
        /// next line is still processed.
        /// </summary>
        public void Create()
        {
            try
            {
                foreach (AnchorLine anchorLine in _input.ViewModel.General.AnchorLines)
                {
                    Segment3 segment = new Segment3(anchorLine.NegativeEnd, anchorLine.PositiveEnd);
                    UnitVector3 axisYDirection;

                    // For any placing mode other than Free, each end is replaced by the contour
                    // vertex nearest to it, and the line is raised by the default profile height
                    // along AxisY.
                    if (anchorLine.AnchorPlacing != AnchorPlacing.Free)
                    {
                        // Aggregate keeps the closer vertex of each pair, so on a tie the later
                        // vertex wins. An empty contour makes Aggregate throw, which the outer
                        // catch logs.
                        Vector3 negativePoint = _input.ViewModel.General.PolygonGeometry.PolygonContour.Aggregate(
                            (s1, s2) =>
                                s1.DistanceTo(anchorLine.NegativeEnd) < s2.DistanceTo(anchorLine.NegativeEnd)
                                    ? s1
                                    : s2);

                        Vector3 positivePoint = _input.ViewModel.General.PolygonGeometry.PolygonContour.Aggregate(
                            (s1, s2) =>
                                s1.DistanceTo(anchorLine.PositiveEnd) < s2.DistanceTo(anchorLine.PositiveEnd)
                                    ? s1
                                    : s2);

                        segment = new Segment3(negativePoint, positivePoint);
                        segment = segment.Translate(_input.ViewModel.General.Frame.DefaultProfileHeight *
                                                    _input.PickerInput.AxisY);

                        // Writing the snapped, raised ends back changes the stored line, so the
                        // next run starts from these ends rather than the ones first entered.
                        anchorLine.NegativeEnd = segment.NegativeEnd;
                        anchorLine.PositiveEnd = segment.PositiveEnd;
                    }

                    // The plane offset shifts the line sideways along -AxisY. When the line itself
                    // runs along -AxisY, that shift would only slide it along its own length, so
                    // AxisX is used instead.
                    axisYDirection = -_input.PickerInput.AxisY;

                    if (axisYDirection.Equivalent(segment.Direction))
                    {
                        axisYDirection = _input.PickerInput.AxisX;
                    }

                    segment = segment.Translate(axisYDirection * anchorLine.PlaneOffset);
                    // The start and end offsets are applied after the sideways shift, so every
                    // placement method below works on this final segment.
                    segment = segment.ResizeFromBothSides(anchorLine.StartOffset, anchorLine.EndOffset);

                    // Each spacing type matches at most one of these checks. A type matched by
                    // none places no anchors for the line.
                    if (anchorLine.AnchorSpacingType == AnchorSpacingType.ExactSpacing)
                    {
                        ByExactSpacings(segment, anchorLine);
                    }

                    if (anchorLine.AnchorSpacingType == AnchorSpacingType.ByNumber)
                    {
                        ByNumber(segment, anchorLine);
                    }

                    if (anchorLine.AnchorSpacingType == AnchorSpacingType.TargetSpacing)
                    {
                        ByTargetSpacing(segment, anchorLine);
                    }

                    if (anchorLine.AnchorSpacingType == AnchorSpacingType.ByNumberWithFixedStartEnd)
                    {
                        ByNumberWithFixedStartEnd(segment, anchorLine);
                    }

                    if (anchorLine.AnchorSpacingType == AnchorSpacingType.ExactSpacingAbsolute)
                    {
                        ByExactSpacingsAbsolute(segment, anchorLine);
                    }
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in Create in AnchorLineCreator", exception);
            }
        }

        /// <summary>
        /// Places Number - 1 anchors from the negative end at a rounded step of length / (Number -
        /// 1), then one default anchor exactly on the positive end. Example: length 1000 and Number
        /// 4 give a step of round(333.33) = 333, anchors at 0, 333 and 666, and the end anchor at
        /// 1000, so the rounding error collects in the last gap (334). Number 1 skips the loop and
        /// places only the end anchor.
        /// </summary>
        void ByNumberWithFixedStartEnd(Segment3 segment, AnchorLine anchorLine)
        {
            try
            {
                Segment3 resizedSegment = segment;
                double fullLength = resizedSegment.Length().Round(0);
                double targetSpacing = (fullLength / (anchorLine.Number - 1)).Round(0);
                Vector3 startPoint = resizedSegment.NegativeEnd;

                for (int i = 0; i < anchorLine.Number - 1; i++)
                {
                    // A distance that rounds above zero means the point has left the segment, so
                    // placing stops rather than putting anchors past the end.
                    double checkDistance = DistanceSegment3.DistanceTo(segment, startPoint).Round(0);

                    if (checkDistance > 0)
                    {
                        break;
                    }

                    // New positions get a default entry so that Anchors[i] below always exists.
                    // The list grows in the view model and keeps per-position edits across runs.
                    if (i >= anchorLine.Anchors.Count)
                    {
                        anchorLine.Anchors.Add(AnchorQ.GetDefault());
                    }

                    // Each anchor is a segment 100 long that starts at the point along the placing
                    // direction and is then moved back by OffsetInDirection. With an offset of 20,
                    // it starts 20 behind the point and ends 80 past it.
                    Vector3 endPoint = startPoint + 100 * anchorLine.GetPlacingDirection(_input);
                    Segment3 completedSegment = new Segment3(startPoint, endPoint);
                    completedSegment = completedSegment.Translate(anchorLine.OffsetInDirection *
                                                                 -anchorLine.GetPlacingDirection(_input));

                    AnchorQ anchorQ = anchorLine.Anchors[i];

                    // An entry is inserted itself only when it is marked as manually changed.
                    // Otherwise the line's default anchor is inserted, and the Anchors entry only
                    // holds the position.
                    if (!anchorQ.IsManuallyChanged)
                    {
                        anchorQ = anchorLine.DefaultAnchorQ;
                    }

                    // Loop anchors here go into the line's own Zone, whereas ByNumber,
                    // ByExactSpacings and ByExactSpacingsAbsolute insert into zone six.
                    Brep brep = anchorQ.Insert(completedSegment, anchorLine.Zone);
                    brep.SetUserProperty("comment", anchorLine.UdaComment);

                    startPoint = startPoint + targetSpacing * segment.Direction;
                }

                // The end anchor always uses the default anchor, whatever Anchors holds for that
                // position.
                Vector3 positivePoint = resizedSegment.PositiveEnd;
                Vector3 finalEndPoint = positivePoint + 100 * anchorLine.GetPlacingDirection(_input);
                Segment3 finalSegment = new Segment3(positivePoint, finalEndPoint);
                finalSegment = finalSegment.Translate(anchorLine.OffsetInDirection *
                                                     -anchorLine.GetPlacingDirection(_input));

                anchorLine.DefaultAnchorQ.Insert(finalSegment, anchorLine.Zone);
            }
            catch (Exception exception)
            {
                this.LogError("Error in ByNumberWithFixedStartEnd in AnchorLineCreator", exception);
            }
        }

        /// <summary>
        /// Places Number anchors at a step of length / (Number - 1), so the last one lands
        /// on, or close to, the positive end. Unlike the other modes, it always uses zone six.
        /// </summary>
        void ByNumber(Segment3 segment, AnchorLine anchorLine)
        {
            try
            {
                double fullLength = segment.Length().Round(0);
                // Only the length is rounded, not the step. A segment of 1000.6 gives length 1001
                // and, with Number 4, a step of 333.67. The last point then lies 0.4 past the end
                // and is still accepted, because that distance rounds to zero.
                double targetSpacing = fullLength / (anchorLine.Number - 1);
                Vector3 startPoint = segment.NegativeEnd;

                // Number 1 places a single anchor at the negative end, since the division by zero
                // only affects the point after it. Number 0 or less places nothing.
                for (int i = 0; i < anchorLine.Number; i++)
                {
                    double checkDistance = DistanceSegment3.DistanceTo(segment, startPoint).Round(0);

                    if (checkDistance > 0)
                    {
                        break;
                    }

                    if (i >= anchorLine.Anchors.Count)
                    {
                        anchorLine.Anchors.Add(AnchorQ.GetDefault());
                    }

                    Vector3 endPoint = startPoint + 100 * anchorLine.GetPlacingDirection(_input);
                    Segment3 completedSegment = new Segment3(startPoint, endPoint);
                    completedSegment = completedSegment.Translate(anchorLine.OffsetInDirection *
                                                                 -anchorLine.GetPlacingDirection(_input));

                    AnchorQ anchorQ = anchorLine.Anchors[i];

                    if (!anchorQ.IsManuallyChanged)
                    {
                        anchorQ = anchorLine.DefaultAnchorQ;
                    }

                    Brep brep = anchorQ.Insert(completedSegment, Zone.Six);
                    brep.SetUserProperty("comment", anchorLine.UdaComment);

                    startPoint = startPoint + targetSpacing * segment.Direction;
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in ByNumber in AnchorLineCreator", exception);
            }
        }

        /// <summary>
        /// Resizes the line by the fixed start and end positions and divides it into ceil(length /
        /// TargetSpacing) equal, rounded steps. It places one anchor per step from the negative
        /// end, plus a default end anchor on the positive end. Example: length 2000 and
        /// TargetSpacing 450 give 5 steps of 400, anchors at 0, 400, 800, 1200 and 1600, and the
        /// end anchor at 2000.
        /// </summary>
        void ByTargetSpacing(Segment3 segment, AnchorLine anchorLine)
        {
            try
            {
                Segment3 resizedSegment = segment.ResizeFromBothSides(anchorLine.FixedStartPosition,
                                                                      anchorLine.FixedEndPosition);

                double fullLength = resizedSegment.Length().Round(0);
                // A zero TargetSpacing would make the count infinite, so it is treated as 0; a zero
                // length makes the count 0 and the step NaN, so only the end anchor is placed.
                double number = Math.Ceiling(fullLength / anchorLine.TargetSpacing);
                if (double.IsInfinity(number))
                {
                    number = 0;
                }
                double targetSpacing = (fullLength / number).Round(0);
                Vector3 startPoint = resizedSegment.NegativeEnd;

                for (int i = 0; i < number; i++)
                {
                    // The check uses the resized segment, so points beyond the fixed end position
                    // stop the loop.
                    double checkDistance = DistanceSegment3.DistanceTo(resizedSegment, startPoint).Round(0);

                    if (checkDistance > 0)
                    {
                        break;
                    }

                    if (i >= anchorLine.Anchors.Count)
                    {
                        anchorLine.Anchors.Add(AnchorQ.GetDefault());
                    }

                    Vector3 endPoint = startPoint + 100 * anchorLine.GetPlacingDirection(_input);
                    Segment3 completedSegment = new Segment3(startPoint, endPoint);
                    completedSegment = completedSegment.Translate(anchorLine.OffsetInDirection *
                                                                 -anchorLine.GetPlacingDirection(_input));

                    AnchorQ anchorQ = anchorLine.Anchors[i];

                    if (!anchorQ.IsManuallyChanged)
                    {
                        anchorQ = anchorLine.DefaultAnchorQ;
                    }

                    Brep brep = anchorQ.Insert(completedSegment, Zone.Six);
                    brep.SetUserProperty("comment", anchorLine.UdaComment);

                    startPoint = startPoint + targetSpacing * segment.Direction;
                }

                Vector3 positivePoint = resizedSegment.PositiveEnd;
                Vector3 finalEndPoint = positivePoint + 100 * anchorLine.GetPlacingDirection(_input);
                Segment3 finalSegment = new Segment3(positivePoint, finalEndPoint);
                finalSegment = finalSegment.Translate(anchorLine.OffsetInDirection *
                                                     -anchorLine.GetPlacingDirection(_input));

                // The end anchor goes into the line's Zone, while the stepped anchors above go
                // into zone six.
                Brep finalBrep = anchorLine.DefaultAnchorQ.Insert(finalSegment, anchorLine.Zone);
                finalBrep.SetUserProperty("comment", anchorLine.UdaComment);
            }
            catch (Exception exception)
            {
                this.LogError("Error in ByTargetSpacing in AnchorLineCreator", exception);
            }
        }

        /// <summary>
        /// Walks along the line using ExactDistances as consecutive gaps, so positions are running
        /// totals. For example, {450, 450, 450} gives anchors at 0, 450, 900 and 1350.
        /// </summary>
        void ByExactSpacings(Segment3 segment, AnchorLine anchorLine)
        {
            try
            {
                Vector3 startPoint = segment.NegativeEnd;
                // The appended entry adds one iteration, so n distances yield n + 1 anchors. Its
                // value only moves the point after the last anchor and never sets a placement.
                List<double> distanceTree = new List<double>(anchorLine.ExactDistances) { 500 };

                for (int i = 0; i < distanceTree.Count; i++)
                {
                    double distance = distanceTree[i];
                    Vector3 startPointTree = startPoint;
                    double checkDistance = DistanceSegment3.DistanceTo(segment, startPoint).Round(0);

                    // The first point past the segment stops the loop, so the remaining gaps are
                    // ignored once the running total exceeds the length.
                    if (checkDistance > 0)
                    {
                        break;
                    }

                    if (i >= anchorLine.Anchors.Count)
                    {
                        anchorLine.Anchors.Add(AnchorQ.GetDefault());
                    }

                    Vector3 endPoint = startPointTree + 100 * anchorLine.GetPlacingDirection(_input);
                    Segment3 completedSegment = new Segment3(startPointTree, endPoint);
                    completedSegment = completedSegment.Translate(anchorLine.OffsetInDirection *
                                                                 -anchorLine.GetPlacingDirection(_input));

                    AnchorQ anchorQ = anchorLine.Anchors[i];

                    if (!anchorQ.IsManuallyChanged)
                    {
                        anchorQ = anchorLine.DefaultAnchorQ;
                    }

                    Brep brep = anchorQ.Insert(completedSegment, Zone.Six);
                    brep.SetUserProperty("comment", anchorLine.UdaComment);

                    startPoint = startPointTree + distance * segment.Direction;
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in ByExactSpacings in AnchorLineCreator", exception);
            }
        }

        /// <summary>
        /// Treats each entry of ExactDistances as a distance from the negative end, not as a gap.
        /// For example, {300, 900} gives anchors at 0, 300 and 900, and repeated values stack
        /// anchors on one point.
        /// </summary>
        void ByExactSpacingsAbsolute(Segment3 segment, AnchorLine anchorLine)
        {
            try
            {
                Vector3 startPoint = segment.NegativeEnd;
                List<double> distances = new List<double>(anchorLine.ExactDistances);
                
                // The anchor on the negative end is always the default anchor in zone six. It is
                // inserted before any distance is checked, so it exists even when the list is
                // empty.
                Vector3 finalEndPoint = segment.NegativeEnd + 100 * anchorLine.GetPlacingDirection(_input);
                Segment3 finalSegment = new Segment3(startPoint, finalEndPoint);
                Brep finalBrep = anchorLine.DefaultAnchorQ.Insert(finalSegment, Zone.Six);
                finalBrep.SetUserProperty("comment", anchorLine.UdaComment);

                for (int i = 0; i < distances.Count; i++)
                {
                    double distance = distances[i];
                    Vector3 tmpStartPoint = segment.NegativeEnd + distance * segment.Direction;
                    double checkDistance = DistanceSegment3.DistanceTo(segment, tmpStartPoint).Round(0);

                    // Distances are not sorted, so the first one off the segment, whether beyond
                    // its length or negative, stops the loop even if later ones would fit. On a
                    // line of length 2000, {300, 5000, 600} places only the anchor at 300.
                    if (checkDistance > 0)
                    {
                        break;
                    }

                    // Anchors[i] pairs with distance i, so the anchor at the negative end has no
                    // entry of its own.
                    if (i >= anchorLine.Anchors.Count)
                    {
                        anchorLine.Anchors.Add(AnchorQ.GetDefault());
                    }

                    Vector3 endPoint = tmpStartPoint + 100 * anchorLine.GetPlacingDirection(_input);
                    Segment3 completedSegment = new Segment3(tmpStartPoint, endPoint);
                    completedSegment = completedSegment.Translate(anchorLine.OffsetInDirection *
                                                                  -anchorLine.GetPlacingDirection(_input));

                    AnchorQ anchorQ = anchorLine.Anchors[i];

                    if (!anchorQ.IsManuallyChanged)
                    {
                        anchorQ = anchorLine.DefaultAnchorQ;
                    }

                    Brep brep = anchorQ.Insert(completedSegment, Zone.Six);
                    brep.SetUserProperty("comment", anchorLine.UdaComment);
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in ByExactSpacings in AnchorLineCreator", exception);
            }
        }
    }
}
