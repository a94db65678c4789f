/*
 * Builds the battens of one outside plate layer of a timber frame in the Tekla model. Create
 * offsets the picked contour by the plate's offsets and shifts it along -AxisY past the layers
 * listed before it. If the contour has skew edges (parallel to neither AxisX nor AxisZ), it
 * battens them and then pulls nearby edges in. It also cuts openings out as holes of a restricted
 * face. One of four spacing modes then produces long lines stepped along the picker's AxisZ.
 * CreateProfiles clips those lines against the face and inserts battens that CreateFitting trims
 * at skew edges; insulation follows. Each method logs its own exceptions, so parts inserted before
 * a failure stay in the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.InsulationCreators;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators.Models;
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.PluginCode.PluginSetup;
using Plane = TimberFrame.Framework.BaseObjects.Parts.Plane;
using Tekla.BIM.Geometry;
using Depth = TimberFrame.Framework.BaseObjects.Parts.Depth;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.PluginCode.Plugin.Statics;
using Britemex.Logger.BaseLogger.Extensions;
namespace TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators
{
    public class OutsideHorizontalProfileCreator : OutsideProfileCreator
    {
        private readonly PluginInput _input;
        private readonly Creators.PlateCreators.Models.Plate _plate;
        private readonly List<Vector3> _points;
        /// <summary>
        /// Position of this plate in the frame's OutsidePlates list; the entries before it are the
        /// layers whose depth the contour is shifted past.
        /// </summary>
        private readonly int _index;
        /// <summary>
        /// Picker AxisZ, the direction in which successive batten lines are stepped.
        /// </summary>
        private readonly UnitVector3 _moveDirection;
        /// <summary>
        /// Used only to look up the frame's top beam by GUID in CreateLastSkewBatten.
        /// </summary>
        private readonly Model _model;
        #region Constructors
        /// <summary>
        /// Mutates the plate passed in: a null OutsideProfile is replaced by the default, and a
        /// MaxProfileLength below 1 (including 0 or negative) becomes 5100.
        /// </summary>
        public OutsideHorizontalProfileCreator(PluginInput input, Creators.PlateCreators.Models.Plate plate, List<Vector3> points, int index)
        {
            _input = input;
            _plate = plate;
            _points = points;
            _index = index;

            if (_plate.OutsideProfile == null)
            {
                _plate.OutsideProfile = OutsideProfile.GetDefault();
            }

            if (_plate.MaxProfileLength < 1)
            {
                _plate.MaxProfileLength = 5100;
            }

            _moveDirection = _input.PickerInput.AxisZ;
            _model = new Model();
        }
        #endregion

        #region Public Methods
        public void Create()
        {
            try
            {
                // Plate offsets are applied first and the outside offsets on top of that result,
                // so both shrink or grow the same contour in turn.
                var offsetVector3List = new OffsetCreator(_points, _plate.GetOffsets(_input)).GetPoints();
                offsetVector3List = new OffsetCreator(offsetVector3List, _plate.OutsideOffsets).GetPoints();

                // Example: with two earlier layers, a plate of thickness 22 and a
                // horizontal-profile plate whose batten width is 48, the contour moves 70 along
                // -AxisY. Layers of any other ObjectPlateType add nothing.
                if (_index > 0)
                {
                    var lowerPlates = _input.ViewModel.General.Frame.OutsidePlates.Take(_index).ToList();
                    double offset = 0;

                    var inPlates = lowerPlates.Where(s => s.ObjectPlateType == ObjectPlateType.Plate).ToList();
                    var horizontalProfilePlates = lowerPlates.Where(s => s.ObjectPlateType == ObjectPlateType.ProfileHorizontal).ToList();
                    var verticalProfilePlates = lowerPlates.Where(s => s.ObjectPlateType == ObjectPlateType.ProfileVertical).ToList();
                    if (inPlates.Any())
                    {
                        offset += inPlates.Sum(x => x.PlateQ.Thickness);
                    }
                    if (horizontalProfilePlates.Any() || verticalProfilePlates.Any())
                    {
                        offset += verticalProfilePlates.Sum(x => x.OutsideProfile.BattenQ.GetWidth());
                        offset += horizontalProfilePlates.Sum(x => x.OutsideProfile.BattenQ.GetWidth());
                    }
                    offsetVector3List = offsetVector3List.Translate(offset * -_input.PickerInput.AxisY);
                }

                var profileSegments = offsetVector3List.ToLinkedSegmentList().ToList();
                // Keeps only skew edges, dropping those parallel to AxisZ and then those parallel
                // to AxisX.
                var profileSegments2 = profileSegments.Where(s => !s.Direction.ParallelTo(_input.PickerInput.AxisZ, GeometryTolerance.Graphics)).ToList();
                profileSegments2 = profileSegments2.Where(s => !s.Direction.ParallelTo(_input.PickerInput.AxisX, GeometryTolerance.Graphics)).ToList();

                if (profileSegments2.Any())
                {
                    // Skew battens are placed on the contour before the pull-in below, so they sit
                    // on the unshifted skew edges.
                    CreateLastSkewBatten(offsetVector3List);

                    var correctOffsets = new List<double>();

                    // One offset per edge in contour order: an edge whose origin lies within 50 of
                    // any skew edge, including the skew edge itself at distance 0, is pulled in by
                    // the batten height; an edge starting 2000 away gets 0.
                    foreach (var profileSegment in profileSegments)
                    {
                        var closesSegment = profileSegments2.Aggregate((s1, s2) => s1.DistanceTo(profileSegment.Origin) <
                                                                                      s2.DistanceTo(
                                                                                          profileSegment.Origin)
                            ? s1
                            : s2);
                        var distanceTo = closesSegment.DistanceTo(profileSegment.Origin);
                        if (distanceTo < 50)
                        {
                            correctOffsets.Add(_plate.OutsideProfile.BattenQ.GetHeight());
                        }
                        else
                        {
                            correctOffsets.Add(0);
                        }
                    }

                    offsetVector3List = new OffsetCreator(offsetVector3List, correctOffsets).GetPoints();
                }

                // Reordering makes index 0 the start corner along AxisX, which cornerPoint below
                // relies on.
                offsetVector3List = offsetVector3List.GetReorderedPointsInDirection(_input.PickerInput.StartPointForReordering, _input.PickerInput.AxisX);
                var plateFace = new Face3(offsetVector3List);

                var restrictedFaces = new List<Face3>();
                var openings = _input.ViewModel.General.Openings;

                foreach (var opening in openings)
                {
                    // Opening contours are flattened onto the plate plane and offset with the
                    // plate's opening offsets negated, so each hole matches this layer.
                    var openingPoints = opening.Contour.Select(s => plateFace.Plane.ClosestPointTo(s)).ToList();
                    var offsets = opening.GetPlateOffsets(_plate).Select(s => -s).ToList();
                    openingPoints = new OffsetCreator(openingPoints, offsets).GetPoints();

                    if (_plate.CreateProfilesAroundOpening)
                    {
                        // Opening battens are inserted only when the plate asks for them, but the
                        // hole is cut from the face either way.
                        InsertOpeningBatten(openingPoints);
                    }
                    restrictedFaces.Add(new Face3(openingPoints));
                }

                var restrictedFace = new Face3(offsetVector3List, restrictedFaces);

                var cornerPoint = offsetVector3List[0];
                // Each batten line runs along this direction, perpendicular to both the step
                // direction and AxisY.
                var otherDirection = _moveDirection.UnitCross(_input.PickerInput.AxisY);

                cornerPoint += _plate.OutsideProfile.StartOffset * _moveDirection;

                // An unlisted option creates no battens, yet insulation is still created below.
                switch (_plate.OutsideProfile.DistanceOption)
                {
                    case DistanceOption.ByStanchions:
                        ByStanchions(cornerPoint, restrictedFace, plateFace);
                        break;
                    case DistanceOption.ByDistances:
                        StanchionsByDistance(cornerPoint, otherDirection, _moveDirection, restrictedFace);
                        break;
                    case DistanceOption.ByDistanceWithRest:
                        ByDistanceWithRest(otherDirection, _moveDirection, restrictedFace);
                        break;
                    case DistanceOption.ByTargetDistance:
                        ByDistanceWithTarget(otherDirection, _moveDirection, restrictedFace);
                        break;
                    default:
                        break;
                }

                new InsulationZoneCreator(_input, _plate).Create();
            }
            catch (Exception e)
            {
                this.LogError("Error in Create in OutsideHorizontalProfileCreator", e);
            }
        }

        /// <summary>
        /// Inserts a batten along the opening edge running with +AxisX (depth Behind) and one along
        /// the edge running with -AxisX (plane Left). Each is inserted only if that edge's origin
        /// has a global Z above 10.
        /// </summary>
        private void InsertOpeningBatten(List<Vector3> projectedPoints)
        {
            try
            {
                var protectedSegmentsLeft = projectedPoints.ToLinkedSegmentList().ToList();
                var protectedSegmentLeft = protectedSegmentsLeft.FirstOrDefault(s => s.Direction.Equivalent(_input.PickerInput.AxisX, false, GeometryTolerance.Graphics));
                if (protectedSegmentLeft.Origin.Z > 10)
                {
                    var profile = _plate.OutsideProfile.BattenQ.Clone();
                    profile.Depth = Depth.Behind;

                    profile.Insert(protectedSegmentLeft, _plate.Zone);

                }

                var protectedSegmentRight = protectedSegmentsLeft.FirstOrDefault(s => s.Direction.Equivalent(-_input.PickerInput.AxisX, false, GeometryTolerance.Graphics));
                if (protectedSegmentRight.Origin.Z > 10)
                {
                    var profile = _plate.OutsideProfile.BattenQ.Clone();
                    profile.Plane = Plane.Left;

                    profile.Insert(protectedSegmentRight, _plate.Zone);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in InsertOpeningBatten in OutsideHorizontalProfileCreator", e);
            }
        }

        /// <summary>
        /// Spreads battens evenly so no gap exceeds TargetDistance. Example: a span of 2000 with a
        /// target of 600 gives ceil(3.33) = 4 gaps of 500, so lines go at 0, 500, 1000 and 1500,
        /// plus the end line at 2000.
        /// </summary>
        private void ByDistanceWithTarget(UnitVector3 otherDirection, UnitVector3 moveDirection, Face3 restrictedFace)
        {
            try
            {
                var points = restrictedFace.Points.ToList();
                var boundingPoints = points.GetBoundaryPoints();
                // Boundary points 0 and 3 give the start and end corners, each pulled in by the
                // profile's start and end offsets along the step direction.
                var cornerPoint = boundingPoints[0];
                cornerPoint += _plate.OutsideProfile.StartOffset * moveDirection;
                // Lines are 50000 long so they reach across any wall. CreateProfiles keeps only
                // the parts between their crossings with the face edges.
                var beginSegment = new Segment3(cornerPoint, otherDirection, 50000);
                var endCornerPoint = boundingPoints[3];
                endCornerPoint -= _plate.OutsideProfile.EndOffset * moveDirection;
                var endSegment = new Segment3(endCornerPoint, otherDirection, 50000);

                var realDistance = beginSegment.DistanceTo(endSegment.Origin);

                var stancionSegments = new List<Segment3> { beginSegment };
                double distance = 0;

                // A TargetDistance of 0 makes the quotient infinite, and Convert.ToInt32 then
                // throws, which is caught and logged with no battens made.
                var numberOfSegmentGaps = Convert.ToInt32(Math.Ceiling(realDistance / _plate.OutsideProfile.TargetDistance));

                var gapDistance = ExtendDouble.Round(realDistance / numberOfSegmentGaps, 0);

                // This stops before a batten would reach or pass the end line, so there is no
                // duplicate at the end. The counter starts at 0 because realDistance is measured
                // from beginSegment, which is already shifted by StartOffset.
                while (distance + gapDistance < realDistance)
                {
                    beginSegment = beginSegment.Translate(gapDistance * moveDirection);
                    stancionSegments.Add(beginSegment);
                    distance += gapDistance;
                }

                // The end line is always added, whatever the loop produced.
                stancionSegments.Add(endSegment);

                // The outer edges and the hole edges together are the cut set that clips each
                // batten line.
                var profileSegments = restrictedFace.GetEdgeSegments().ToList();
                profileSegments.AddRange(restrictedFace.GetCutEdgeSegments());

                CreateProfiles(restrictedFace, stancionSegments, profileSegments);


            }
            catch (Exception e)
            {
                this.LogError("Error in ByDistanceWithTarget in OutsideHorizontalProfileCreator", e);
            }
        }

        /// <summary>
        /// Steps lines by the Distances list in order, from the first corner up to the contour's
        /// highest point.
        /// </summary>
        private void ByDistanceWithRest(UnitVector3 otherDirection, UnitVector3 moveDirection, Face3 restrictedFace)
        {
            try
            {
                var points = restrictedFace.Points.ToList();
                var cornerPoint = points[0];
                cornerPoint += _plate.OutsideProfile.StartOffset * moveDirection;
                var beginSegment = new Segment3(cornerPoint, otherDirection, 50000);
                // The end is taken at the point with the greatest global Z, not from the boundary
                // points.
                var endPoint = points.OrderBy(s => s.Z).Last();
                var endCornerPoint = endPoint;
                endCornerPoint -= _plate.OutsideProfile.EndOffset * moveDirection;
                var endSegment = new Segment3(endCornerPoint, otherDirection, 50000);

                var realDistance = beginSegment.DistanceTo(endSegment.Origin);

                var stancionSegments = new List<Segment3> { beginSegment };
                // The running total starts one gap ahead, so each check tests where the line being
                // added would land. With Distances [600, 600, 600] and a span of 1000, a line goes
                // at 600, the total becomes 1200, and the loop stops. An empty Distances list
                // throws here and is logged.
                var distance = _plate.OutsideProfile.Distances.First();

                foreach (var gapDistance in _plate.OutsideProfile.Distances)
                {
                    if (distance > realDistance)
                    {
                        break;
                    }
                    beginSegment = beginSegment.Translate(gapDistance * moveDirection);
                    stancionSegments.Add(beginSegment);
                    distance += gapDistance;
                }

                stancionSegments.Add(endSegment);

                // Horizontal opening lines from the base class are clipped like the others, adding
                // battens at openings.
                if (HorizontalOpeningSegments != null && HorizontalOpeningSegments.Any())
                {
                    stancionSegments.AddRange(HorizontalOpeningSegments);
                }

                var profileSegments = restrictedFace.GetEdgeSegments().ToList();
                profileSegments.AddRange(restrictedFace.GetCutEdgeSegments());

                CreateProfiles(restrictedFace, stancionSegments, profileSegments);
            }
            catch (Exception e)
            {
                this.LogError("Error in ByDistanceWithRest in OutsideHorizontalProfileCreator", e);
            }
        }

        /// <summary>
        /// Uses the base class's stanchion lines sorted from the corner, plus its vertical opening
        /// lines, instead of computing a spacing.
        /// </summary>
        private void ByStanchions(Vector3 cornerPoint, Face3 restrictedFace, Face3 plateFace)
        {
            try
            {
                var stancionSegments = OutsideProfileCreator.StanchionSegments.SortSegments(cornerPoint);

                if (OutsideProfileCreator.VerticalOpeningSegments != null && OutsideProfileCreator.VerticalOpeningSegments.Any())
                {
                    stancionSegments.AddRange(OutsideProfileCreator.VerticalOpeningSegments);
                }

                var profileSegments = restrictedFace.GetEdgeSegments().ToList();
                profileSegments.AddRange(restrictedFace.GetCutEdgeSegments());

                CreateProfiles(restrictedFace, stancionSegments, profileSegments);
            }
            catch (Exception e)
            {
                this.LogError("Error in ByStanchions in OutsideHorizontalProfileCreator", e);
            }
        }

        /// <summary>
        /// Each Distances entry moves the line further from the previous one, so the entries are
        /// gaps, not absolute positions. There is no check against the far edge, so every entry
        /// adds a line.
        /// </summary>
        private void StanchionsByDistance(Vector3 cornerPoint, UnitVector3 otherDirection, UnitVector3 moveDirection, Face3 restrictedFace)
        {
            try
            {
                var beginSegment = new Segment3(cornerPoint, otherDirection, 50000);
                List<Segment3> stancionSegments = new List<Segment3> { beginSegment };
                foreach (var gapDistance in _plate.OutsideProfile.Distances)
                {
                    beginSegment = beginSegment.Translate(gapDistance * moveDirection);
                    stancionSegments.Add(beginSegment);
                }

                if (OutsideProfileCreator.HorizontalOpeningSegments != null && OutsideProfileCreator.HorizontalOpeningSegments.Any())
                {
                    stancionSegments.AddRange(OutsideProfileCreator.HorizontalOpeningSegments);
                }

                var profileSegments = restrictedFace.GetEdgeSegments().ToList();
                profileSegments.AddRange(restrictedFace.GetCutEdgeSegments());

                CreateProfiles(restrictedFace, stancionSegments, profileSegments);
            }
            catch (Exception e)
            {
                this.LogError("Error in StanchionsByDistance in OutsideHorizontalProfileCreator", e);
            }
        }

        /// <summary>
        /// The second argument holds the lines that become battens, and the third the edges that
        /// clip them. Each line is projected onto the face and cut at its crossings, and each piece
        /// lying on the face becomes a batten.
        /// </summary>
        private void CreateProfiles(Face3 restrictedFace, List<Segment3> profileSegments, List<Segment3> allSegments)
        {
            try
            {
                // Resets the plate's shared batten definition, so every later Insert from BattenQ
                // in this run uses zero depth and end offsets.
                _plate.OutsideProfile.BattenQ.DepthOffset = 0;
                _plate.OutsideProfile.BattenQ.StartOffset.X = 0;
                _plate.OutsideProfile.BattenQ.EndOffset.X = 0;
                var projectedSegments = profileSegments.Select(s => s.GetProjectedSegment(restrictedFace));

                foreach (var segment3 in projectedSegments)
                {
                    var points = segment3.IntersectionPointsWith(allSegments, false, GeometryTolerance.Graphics).ToList();

                    if (points.Any())
                    {
                        // Sorting from the picker start point puts the crossings in order along
                        // the line, so consecutive points bound one piece.
                        points = points.SortPoints(_input.PickerInput.StartPoint);
                        var segments = points.ToLinkedSegmentList(false);
                        foreach (var britemexSegment in segments)
                        {
                            var distance = restrictedFace.DistanceTo(britemexSegment.Origin);
                            // Only pieces whose origin is within 0.01 of the restricted face get a
                            // batten.
                            if (distance < 0.01)
                            {
                                var intlength = ExtendDouble.Round(britemexSegment.Length(), 0);
                                // A piece longer than MaxProfileLength is cut once, at that length
                                // from its negative end. With a limit of 5100, an 8000 piece gives
                                // 5100 and 2900, each fitted separately.
                                if (intlength > _plate.MaxProfileLength)
                                {
                                    var segmentDeveloper =
                                        new Segment3(britemexSegment.NegativeEnd,
                                            britemexSegment.NegativeEnd +
                                            _plate.MaxProfileLength * britemexSegment.Direction);

                                    var leftSegment = new Segment3(segmentDeveloper.PositiveEnd,
                                        britemexSegment.PositiveEnd);

                                    var leftBeam = _plate.OutsideProfile.BattenQ.Insert(segmentDeveloper, _plate.Zone);
                                    CreateFitting(restrictedFace, segmentDeveloper, leftBeam);
                                    var rightBeam = _plate.OutsideProfile.BattenQ.Insert(leftSegment, _plate.Zone);
                                    CreateFitting(restrictedFace, leftSegment, rightBeam);
                                }
                                else
                                {
                                    var leftBeam = _plate.OutsideProfile.BattenQ.Insert(britemexSegment, _plate.Zone);
                                    CreateFitting(restrictedFace, britemexSegment, leftBeam);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateProfiles in OutsideHorizontalProfileCreator", e);
            }
        }

        /// <summary>
        /// Places a batten (depth Behind) along each skew edge of the shifted contour, split once
        /// at MaxProfileLength. Each is fitted against the two sides of the contour's bounding box
        /// and joined to its neighbouring skew batten or the top beam.
        /// </summary>
        private void CreateLastSkewBatten(List<Vector3> restrictedFace)
        {
            try
            {
                var segmentList = restrictedFace.ToLinkedSegmentList();
                var skewSegments = segmentList.Where(s => !s.Direction.ParallelTo(_input.PickerInput.AxisZ, GeometryTolerance.Graphics)).ToList();
                skewSegments = skewSegments.Where(s => !s.Direction.ParallelTo(_input.PickerInput.AxisX, GeometryTolerance.Graphics)).ToList();

                var points = restrictedFace.ToList().GetBoundaryPoints();

                points.GetReorderedPointsInDirection(restrictedFace[0], _input.PickerInput.AxisX);
                // line1 and line2 join boundary points 0–3 and 1–2, the two sides that skew
                // battens are trimmed against.
                var line1 = new Segment3(points[0], points[3]);
                var line2 = new Segment3(points[1], points[2]);

                if (skewSegments.Any())
                {
                    for (int i = 0; i < skewSegments.Count; i++)
                    {
                        var skewSegment = skewSegments[i];
                        var newProfile = _plate.OutsideProfile.BattenQ.Clone();
                        newProfile.Depth = Depth.Behind;
                        newProfile.StartOffset.X = 0;
                        newProfile.EndOffset.X = 0;
                        if (skewSegment.Length() > _plate.MaxProfileLength)
                        {
                            var seg1Skew = new Segment3(skewSegment.NegativeEnd,
                                skewSegment.NegativeEnd +
                                _plate.MaxProfileLength * skewSegment.Direction);

                            var segment2Skew = new Segment3(seg1Skew.PositiveEnd,
                                skewSegment.PositiveEnd);

                            // Segments are flipped before insertion, so each beam runs from the
                            // edge's positive end to its negative end.
                            var beam1 = newProfile.Insert(seg1Skew.Flip(), _plate.Zone);
                            var beam2 = newProfile.Insert(segment2Skew.Flip(), _plate.Zone);

                            InsertSkewFitting(seg1Skew, line1, beam1, line2);
                            InsertSkewFitting(segment2Skew, line1, beam2, line2);
                        }
                        else
                        {
                            var beam1 = newProfile.Insert(skewSegment.Flip(), _plate.Zone);
                            InsertSkewFitting(skewSegment, line1, beam1, line2);
                            // The last skew batten of two or more is fitted against the previous
                            // one. If the previous edge lies within 10 of this edge's origin, the
                            // fitting plane sits on the previous edge shifted one batten height
                            // sideways.
                            if (i > 0 && i == skewSegments.Count - 1)
                            {
                                if (skewSegments.Count > 0)
                                {
                                    var skewSegment2 = skewSegments[i - 1];
                                    var dir = skewSegment2.Direction.UnitCross(_input.PickerInput.AxisY);
                                    var middleSegment = skewSegment2.Translate(newProfile.GetHeight() * dir);
                                    var distance = skewSegment2.DistanceTo(skewSegment.Origin);
                                    if (distance < 10)
                                    {
                                        FittingHelper.CreateFitting(beam1, middleSegment.PositiveEnd, middleSegment.Direction, -_input.PickerInput.AxisY);
                                    }
                                    else
                                    {
                                        // Otherwise the batten is fitted at the positive end of
                                        // the frame's top beam, which is looked up by the TopQ
                                        // GUID; nothing is fitted if no beam is found.
                                        var topBeam = _model.SelectModelObject(new Tekla.Structures.Identifier(_input.ViewModel.General.Frame.TopQ.Guid)) as Beam;
                                        if (topBeam != null)
                                        {
                                            var topBeamSegment = new Segment3(
                                                Tekla.Structures.Geometry3d.VectorConversions.ToVector3(topBeam.StartPoint),
                                                Tekla.Structures.Geometry3d.VectorConversions.ToVector3(topBeam.EndPoint)
                                            );
                                            FittingHelper.CreateFitting(beam1, topBeamSegment.PositiveEnd, topBeamSegment.Direction, -_input.PickerInput.AxisY);
                                        }
                                    }

                                }
                            }
                            // Every batten but the last is fitted at the next skew edge's start
                            // when that edge lies within 10 of this edge's origin, and otherwise
                            // at the top beam.
                            if (i + 1 < skewSegments.Count)
                            {
                                var skewSegment2 = skewSegments[i + 1];
                                var distance = skewSegment2.DistanceTo(skewSegment.Origin);
                                if (distance < 10)
                                {
                                    FittingHelper.CreateFitting(beam1, skewSegment2.NegativeEnd, skewSegment2.Direction, -_input.PickerInput.AxisY);
                                }
                                else
                                {
                                    var topBeam = _model.SelectModelObject(new Tekla.Structures.Identifier(_input.ViewModel.General.Frame.TopQ.Guid)) as Beam;
                                    if (topBeam != null)
                                    {
                                        var topBeamSegment = new Segment3(
                                            Tekla.Structures.Geometry3d.VectorConversions.ToVector3(topBeam.StartPoint),
                                            Tekla.Structures.Geometry3d.VectorConversions.ToVector3(topBeam.EndPoint)
                                        );
                                        FittingHelper.CreateFitting(beam1, topBeamSegment.PositiveEnd, topBeamSegment.Direction, -_input.PickerInput.AxisY);
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateLastSkewBatten in OutsideHorizontalProfileCreator", e);
            }
        }

        /// <summary>
        /// Fits the batten where its resized skew line crosses the start side (normal -AxisY) and
        /// the end side (+AxisY). A side it does not cross gets no fitting.
        /// </summary>
        private void InsertSkewFitting(Segment3 skewSegment, Segment3 startLine, Tekla.Structures.Model.Beam firstBatten,
            Segment3 endLine)
        {
            var newSegment = skewSegment.ResizeFromBothSides(-500, -500);
            var intersection = startLine.IntersectionWith(newSegment, false, GeometryTolerance.Graphics);
            if (intersection != null)
                FittingHelper.CreateFitting(firstBatten, intersection.Value, startLine.Direction,
                    -_input.PickerInput.AxisY);
            var intersection2 = endLine.IntersectionWith(newSegment, false, GeometryTolerance.Graphics);
            if (intersection2 != null)
                FittingHelper.CreateFitting(firstBatten, intersection2.Value, endLine.Direction,
                    _input.PickerInput.AxisY);
        }

        /// <summary>
        /// Trims a board at each end that lies within 50 of a contour edge that is neither parallel
        /// to the board nor to AxisZ, using a cut plane along that edge.
        /// </summary>
        private void CreateFitting(Face3 contourFace, Segment3 segment3, Beam teklaBoard)
        {
            try
            {
                var originalLines = contourFace.GetEdgeSegments().ToList();
                var lines2 = originalLines.Where(s => !s.Direction.ParallelTo(segment3.Direction, GeometryTolerance.Graphics)).ToList();
                lines2 = lines2.Where(s => !s.Direction.ParallelTo(_input.PickerInput.AxisZ, GeometryTolerance.Graphics)).ToList();

                var skewIntersectionSegmentPositive = GetSkewIntersectionSegment(lines2, segment3.PositiveEnd);

                if (skewIntersectionSegmentPositive != null)
                {
                    var skewPoint = skewIntersectionSegmentPositive.Value.ClosestPointTo(segment3.PositiveEnd);

                    FittingHelper.CreateCutPlane(teklaBoard, skewPoint, skewIntersectionSegmentPositive.Value.Direction, _input.PickerInput.AxisY);
                    // Boards over 50 long also have their end point shifted 50 along the beam
                    // axis, and their start point -50, before Modify saves the change. Shorter
                    // boards keep their points and only get the cut.
                    if (segment3.Length() > 50)
                    {
                        teklaBoard.EndPointOffset.Dx = 50;
                        teklaBoard.Modify();
                    }
                }

                var skewIntersectionSegmentNegative = GetSkewIntersectionSegment(lines2, segment3.NegativeEnd);

                if (skewIntersectionSegmentNegative != null)
                {
                    var skewPoint2 = skewIntersectionSegmentNegative.Value.ClosestPointTo(segment3.PositiveEnd);

                    FittingHelper.CreateCutPlane(teklaBoard, skewPoint2, skewIntersectionSegmentNegative.Value.Direction, _input.PickerInput.AxisY);
                    if (segment3.Length() > 50)
                    {
                        teklaBoard.StartPointOffset.Dx = -50;
                        teklaBoard.Modify();
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateFitting in OutsideVerticalBoardCreator", e);
            }
        }

        /// <summary>
        /// Returns the candidate edge nearest to the point if it is within 50, and otherwise null;
        /// an empty list or a caught exception also gives null.
        /// </summary>
        private Segment3? GetSkewIntersectionSegment(List<Segment3> skewSegments, Vector3 point)
        {
            try
            {
                if (skewSegments.Any())
                {
                    var bestSegment = skewSegments.Aggregate((s1, s2) => s1.DistanceTo(point) < s2.DistanceTo(point)
                        ? s1
                        : s2);

                    var distance = bestSegment.DistanceTo(point);
                    if (distance < 50)
                    {
                        return bestSegment;
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in GetSkewIntersectionSegment in OutsideVerticalBoardCreator", e);
            }
            return null;
        }
        #endregion
    }
}
