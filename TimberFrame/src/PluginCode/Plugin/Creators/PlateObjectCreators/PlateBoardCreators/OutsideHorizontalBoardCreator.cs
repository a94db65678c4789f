using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Statics;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateBoardCreators
{
    /// <summary>
    /// Lays horizontal boards on an outside layer, as its sibling lays the vertical ones (its
    /// outline, openings and fittings): rows stacked from the bottom edge up by the board's
    /// distances, each board fitted or cut where it meets a sloped edge, stopped at the sides of an
    /// opening both its edges pass and cut round one it only reaches, and jointed on backing battens.
    /// </summary>
    public class OutsideHorizontalBoardCreator : OutsideVerticalBoardCreator
    {
        public OutsideHorizontalBoardCreator(PluginInput input, Plate plate, List<Vector3> points, int index)
            : base(input, plate, points, index, input.PickerInput.AxisZ)
        {
            // The board body sits above its row line, so the rows are stacked up from the bottom.
            _board.BoardQ.Depth = Depth.Front;
        }

        /// <summary>
        /// Rows start StartOffset above the lowest point and follow the distances while the whole
        /// board stays EndOffset below the highest point.
        /// </summary>
        protected override void ByDistanceWithRest(UnitVector3 otherDirection, UnitVector3 moveDirection, Face3 restrictedFace)
        {
            try
            {
                var bottom = restrictedFace.Points.OrderBy(p => moveDirection.Dot(p)).First();
                var top = restrictedFace.Points.Max(p => moveDirection.Dot(p - bottom));

                var level = _board.StartOffset;
                var row = 0;
                foreach (var distance in new[] { 0.0 }.Concat(_board.Distances))
                {
                    level += distance;
                    if (level + _board.BoardQ.Height > top - _board.EndOffset)
                    {
                        break;
                    }

                    var line = new Segment3(bottom + level * moveDirection, _input.PickerInput.AxisX, 100000);
                    var topPieces = Pieces(restrictedFace, line.Translate(_board.BoardQ.Height * moveDirection));
                    foreach (var piece in Pieces(restrictedFace, line))
                    {
                        // Along a sloped edge the board's top edge ends elsewhere than its row line:
                        // the board reaches the farther end and is fitted or cut along the edge at the nearer.
                        var (x0, x1) = (X(piece.NegativeEnd), X(piece.PositiveEnd));
                        var topPiece = topPieces.FirstOrDefault(t => X(t.NegativeEnd) < x1 && X(t.PositiveEnd) > x0);
                        var (t0, t1) = topPiece.Length() > 0 ? (X(topPiece.NegativeEnd), X(topPiece.PositiveEnd)) : (x0, x1);
                        var board = new Segment3(piece.NegativeEnd + (Math.Min(t0, x0) - x0) * _input.PickerInput.AxisX,
                            piece.PositiveEnd + (Math.Max(t1, x1) - x1) * _input.PickerInput.AxisX);
                        Vector3? startFit = Math.Abs(t0 - x0) < 0.5 ? null : t0 > x0 ? topPiece.NegativeEnd : piece.NegativeEnd;
                        Vector3? endFit = Math.Abs(t1 - x1) < 0.5 ? null : t1 < x1 ? topPiece.PositiveEnd : piece.PositiveEnd;

                        CreateBoards(restrictedFace, board, startFit, endFit, row);
                    }

                    row++;
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in ByDistanceWithRest in OutsideHorizontalBoardCreator", e);
            }
        }

        /// <summary>
        /// An opening that both the board's edges pass stops it at its sides; one that only one
        /// edge meets is cut out of it (the sibling's CreateBoardInOpening). Boards longer than
        /// MaxProfileLength are jointed at a joint line.
        /// </summary>
        private void CreateBoards(Face3 restrictedFace, Segment3 board, Vector3? startFit, Vector3? endFit, int row)
        {
            var passed = restrictedFace.Cuts.Where(cut => Meets(board, cut) && Meets(TopEdge(board), cut)).ToList();
            var points = new List<Vector3> { board.NegativeEnd, board.PositiveEnd };
            points.AddRange(passed.SelectMany(cut => board.IntersectionPointsWith(cut.GetEdgeSegments())));
            var pieces = points.SortPoints(board.NegativeEnd).ToLinkedSegmentList(false)
                .Where(s => s.Length() >= 10 && !passed.Any(cut => cut.Contains(s.Origin)))
                .ToList();

            var (start, end) = WallEnds(restrictedFace);
            foreach (var piece in pieces)
            {
                var parts = new List<Segment3> { piece };
                if (piece.Length().Round() > _plate.MaxProfileLength)
                {
                    // Staggered as the sibling's columns: odd rows at the joint line from the wall's
                    // start, even rows at the one from its end (else MaxProfileLength along).
                    var jointX = row % 2 != 0 ? start + _plate.MaxProfileLength : end - _plate.MaxProfileLength;
                    var joint = jointX > X(piece.NegativeEnd) && jointX < X(piece.PositiveEnd)
                        ? piece.NegativeEnd + (jointX - X(piece.NegativeEnd)) * _input.PickerInput.AxisX
                        : piece.NegativeEnd + _plate.MaxProfileLength * piece.Direction;
                    parts = new List<Segment3> { new Segment3(piece.NegativeEnd, joint), new Segment3(joint, piece.PositiveEnd) };
                }

                // A part that starts before the start fit point (or ends past the end one) crosses the edge:
                // past a joint, both parts may.
                foreach (var part in parts)
                {
                    var beam = _board.BoardQ.Insert(part, _plate.Zone);
                    if (startFit.HasValue && X(part.NegativeEnd) < X(startFit.Value))
                    {
                        FitOrCut(restrictedFace, part.NegativeEnd, startFit.Value, _input.PickerInput.AxisX, beam);
                    }

                    if (endFit.HasValue && X(part.PositiveEnd) > X(endFit.Value))
                    {
                        FitOrCut(restrictedFace, part.PositiveEnd, endFit.Value, -_input.PickerInput.AxisX, beam);
                    }

                    foreach (var cut in restrictedFace.Cuts.Except(passed).Where(cut => Meets(part, cut) || Meets(TopEdge(part), cut)))
                    {
                        CutHelper.CutWithPoints(beam, cut.Points.ToList(), 200, Depth.Middle);
                    }
                }
            }
        }

        /// <summary>
        /// A fitting moves the part's end to where its reference line meets the edge, so only a part
        /// whose reference line ends on the edge through the fit point is fitted; any other is cut
        /// along that edge (as the sibling's second cut), which takes off the side above it.
        /// </summary>
        private void FitOrCut(Face3 restrictedFace, Vector3 end, Vector3 fit, UnitVector3 inward, Beam beam)
        {
            var edge = restrictedFace.GetEdgeSegments().OrderBy(e => DistanceSegment3.DistanceTo(e, fit)).First();
            if (DistanceSegment3.DistanceTo(edge, end) < 1)
            {
                CreateFitting(restrictedFace, new Segment3(fit + 100 * inward, fit), beam);
            }
            else
            {
                FittingHelper.CreateCutPlane(beam, fit, edge.Direction, _input.PickerInput.AxisY);
            }
        }

        /// <summary>
        /// Backs the joints as the sibling does: a batten of the layer below (its section, centred)
        /// along each joint line, unless one of that layer's battens (StartOffset, then the
        /// distances, from the wall's start) lies within a batten height of the line.
        /// </summary>
        protected override void CreateExtraBattenProfiles(List<Vector3> plateContourPoints, Face3 restrictedFace)
        {
            try
            {
                var index = _input.ViewModel.General.Frame.OutsidePlates.IndexOf(_plate);
                if (index < 1)
                {
                    return;
                }

                var plateBelow = _input.ViewModel.General.Frame.OutsidePlates[index - 1];
                var batten = plateBelow.OutsideProfile.BattenQ.Clone();
                batten.Depth = Depth.Middle;

                var positions = new List<double> { plateBelow.OutsideProfile.StartOffset };
                plateBelow.OutsideProfile.Distances.ForEach(d => positions.Add(positions.Last() + d));

                var (start, end) = WallEnds(restrictedFace);
                var bottom = restrictedFace.Points.OrderBy(p => _moveDirection.Dot(p)).First();
                var height = restrictedFace.Points.Max(p => _moveDirection.Dot(p - bottom));
                var edges = restrictedFace.GetEdgeSegments().Concat(restrictedFace.GetCutEdgeSegments()).ToList();
                foreach (var x in new[] { start + _plate.MaxProfileLength, end - _plate.MaxProfileLength }.Where(x => x > start && x < end))
                {
                    if (positions.Any(p => Math.Abs(start + p - x) < batten.GetHeight()))
                    {
                        continue;
                    }

                    var foot = bottom + (x - X(bottom)) * _input.PickerInput.AxisX;
                    var line = new Segment3(foot, foot + height * _moveDirection).ResizeFromBothSides(-500, -500);
                    var points = line.IntersectionPointsWith(edges).ToList().SortPoints(line.NegativeEnd);
                    foreach (var item in points.ToLinkedSegmentList(false).Where(s => restrictedFace.DistanceTo(s.Origin) < 1))
                    {
                        var seg = item.Translate(batten.GetWidth() * _input.PickerInput.AxisY);
                        var beam = batten.Insert(seg, _plate.Zone);
                        CreateFitting(restrictedFace, seg, beam, true);
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateExtraBattenProfiles in OutsideHorizontalBoardCreator", e);
            }
        }

        /// <summary>The wall's start and end along AxisX; the joint lines lie MaxProfileLength inside them.</summary>
        private (double start, double end) WallEnds(Face3 restrictedFace) => (restrictedFace.Points.Min(X), restrictedFace.Points.Max(X));

        /// <summary>The parts of the line on the outline (openings included), along AxisX.</summary>
        private List<Segment3> Pieces(Face3 restrictedFace, Segment3 line) =>
            line.IntersectionPointsWith(restrictedFace.GetEdgeSegments()).ToList().SortPoints(line.NegativeEnd)
                .ToLinkedSegmentList(false)
                .Where(s => new Face3(restrictedFace.Points).Contains(s.Origin))
                .ToList();

        private Segment3 TopEdge(Segment3 board) => board.Translate(_board.BoardQ.Height * _moveDirection);

        private static bool Meets(Segment3 edge, Face3 cut) => edge.IntersectionPointsWith(cut.GetEdgeSegments()).Any();

        private double X(Vector3 point) => _input.PickerInput.AxisX.Dot(point);
    }
}
