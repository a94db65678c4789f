using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateBoardCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateBoardCreators
{
    /// <summary>
    /// Lays horizontal boards on an outside layer: rows stacked from the bottom edge up by the
    /// board's distances, each row cut at the plate's edges and around the openings, and split into
    /// pieces of at most MaxProfileLength.
    /// </summary>
    public class OutsideHorizontalBoardCreator : OutsideProfileCreator
    {
        private readonly PluginInput _input;
        private readonly Plate _plate;
        private readonly List<Vector3> _points;
        private readonly int _index;
        private readonly OutsideBoard _board;

        public OutsideHorizontalBoardCreator(PluginInput input, Plate plate, List<Vector3> points, int index)
        {
            _input = input;
            _plate = plate;
            _points = points;
            _index = index;

            if (_plate.OutsideBoard == null)
            {
                _plate.OutsideBoard = OutsideBoard.GetDefault();
            }

            _board = _plate.OutsideBoard;
            // The board body sits above its row line, so the rows are stacked up from the bottom.
            _board.BoardQ.Depth = Depth.Front;

            if (plate.MaxProfileLength < 1)
            {
                plate.MaxProfileLength = 2700;
            }
        }

        public void Create()
        {
            try
            {
                var plateContourPoints = new OffsetCreator(_points, _plate.GetOffsets(_input)).GetPoints();
                plateContourPoints = new OffsetCreator(plateContourPoints, _plate.OutsideOffsets).GetPoints();

                // Layers before this one lie underneath it: it moves outward (-AxisY) by their
                // plate thickness or batten width.
                var offsetMove = _input.ViewModel.General.Frame.OutsidePlates.Take(_index).Sum(s => s.ObjectPlateType == ObjectPlateType.Plate
                    ? s.PlateQ.Thickness
                    : s.OutsideProfile.BattenQ.GetWidth());
                plateContourPoints = plateContourPoints.Translate(offsetMove * -_input.PickerInput.AxisY)
                    .GetReorderedPointsInDirection(_input.PickerInput.StartPointForReordering, _input.PickerInput.AxisX);

                var plateFace = new Face3(plateContourPoints);
                var openings = _input.ViewModel.General.Openings
                    .Select(opening => new Face3(new OffsetCreator(opening.Contour.Select(plateFace.Plane.ClosestPointTo).ToList(),
                        opening.GetPlateOffsets(_plate).Select(s => -s).ToList()).GetPoints()))
                    .ToList();
                var restrictedFace = new Face3(plateContourPoints, openings);

                if (_board.DistanceOption == DistanceBoardOption.ByDistanceWithRest)
                {
                    ByDistanceWithRest(restrictedFace);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in Create in OutsideHorizontalBoardCreator", e);
            }
        }

        /// <summary>
        /// Rows start StartOffset above the lowest point and follow the distances while they stay
        /// EndOffset below the highest point.
        /// </summary>
        private void ByDistanceWithRest(Face3 restrictedFace)
        {
            try
            {
                var axisZ = _input.PickerInput.AxisZ;
                var bottom = restrictedFace.Points.OrderBy(p => axisZ.Dot(p)).First();
                var top = restrictedFace.Points.Max(p => axisZ.Dot(p - bottom));
                var edges = restrictedFace.GetEdgeSegments().Concat(restrictedFace.GetCutEdgeSegments()).ToList();

                var level = _board.StartOffset;
                foreach (var distance in new[] { 0.0 }.Concat(_board.Distances))
                {
                    level += distance;
                    if (level > top - _board.EndOffset)
                    {
                        break;
                    }

                    var row = new Segment3(bottom + level * axisZ, _input.PickerInput.AxisX, 100000);
                    var points = row.IntersectionPointsWith(edges)
                        .OrderBy(p => _input.PickerInput.AxisX.Dot(p))
                        .ToList();
                    foreach (var piece in points.ToLinkedSegmentList(false))
                    {
                        // Only pieces on the plate and outside every opening become boards.
                        if (restrictedFace.Contains(piece.Origin) && !OpeningContains(restrictedFace, piece.Origin))
                        {
                            CreateBoards(piece);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in ByDistanceWithRest in OutsideHorizontalBoardCreator", e);
            }

            bool OpeningContains(Face3 face, Vector3 point) => face.Cuts.Any(cut => cut.Contains(point));
        }

        /// <summary>Inserts the piece as boards of at most MaxProfileLength.</summary>
        private void CreateBoards(Segment3 piece)
        {
            if (piece.Length() < 10)
            {
                return;
            }

            var count = (int)Math.Ceiling(piece.Length().Round() / _plate.MaxProfileLength);
            var length = piece.Length() / count;
            for (var i = 0; i < count; i++)
            {
                var start = piece.NegativeEnd + i * length * piece.Direction;
                _board.BoardQ.Insert(new Segment3(start, start + length * piece.Direction), _plate.Zone);
            }
        }
    }
}
