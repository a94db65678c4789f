/*
 * Places electrical boxes for each configured group. Each group gets a center box snapped onto the
 * panel contour after the contour is shifted along AxisY, then rows of boxes are stacked below,
 * right, above and left of it. The constructor makes sure ElectraGroups is not null, so Create can
 * iterate it. For every single group, Create inserts the center box first and then calls the four
 * side methods. Each side method resizes its list to the requested count, copies the center box's
 * BoxQ into every box and lays the boxes edge to edge, moving away from the center.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.ElectraCreators
{
    public class ElectraCreator
    {
        private readonly PluginInput _input;

        public ElectraCreator(PluginInput input)
        {
            _input = input;

            // A null group collection is replaced with an empty one, so Create places nothing
            // instead of throwing.
            if (_input.ViewModel.General.ElectraGroups == null)
            {
                _input.ViewModel.General.ElectraGroups = new ObservableCollection<ElectraMainGroup>();
            }
        }

        public void Create()
        {
            try
            {
                foreach (var electraGroup in _input.ViewModel.General.ElectraGroups)
                {
                    foreach (var singleGroup in electraGroup.SingleGroups)
                    {
                        // The starting point is the group location raised by the single group's
                        // height along AxisZ.
                        var location = electraGroup.Location + singleGroup.Height * _input.PickerInput.AxisZ;
                        var panelObjects = _input.ViewModel.General.PolygonGeometry.PolygonContour;
                        // The contour is moved along AxisY by the frame's default profile height,
                        // then by the total thickness of all inside plates. For example, a 145
                        // profile with two 12.5 plates shifts it by 170.
                        var outsideObjects = panelObjects.Translate(_input.ViewModel.General.Frame.DefaultProfileHeight * _input.PickerInput.AxisY);
                        outsideObjects = outsideObjects.Translate(_input.ViewModel.General.Frame.InsidePlates.Sum(s => s.PlateQ.GetThickness()) * _input.PickerInput.AxisY);
                        // The raised location is replaced by the nearest point on the shifted
                        // contour.
                        location = outsideObjects.ClosestPointTo(location);

                        // The center box goes in before the side boxes, because they offset from
                        // its CenterLocation and copy its BoxQ and CutParts.
                        singleGroup.CenterBox.Insert(_input, location);

                        CreateBoxesBottom(singleGroup);
                        CreateBoxesRight(singleGroup);
                        CreateBoxesTop(singleGroup);
                        CreateBoxesLeft(singleGroup);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception here stops placement for all remaining groups. Exceptions inside
                // the side methods are logged there and do not end this loop.
                this.LogError("Error in Create in ElectraCreator", e);
            }
        }

        private void CreateBoxesBottom(ElectraSingleGroup singleGroup)
        {
            try
            {
                // Default bottom boxes are added until the count reaches NumberOfBoxesBottom. Take
                // then drops any extras, so the list length matches the requested count, and a
                // count of zero or less leaves it empty.
                while (singleGroup.BottomBoxes.Count < singleGroup.NumberOfBoxesBottom)
                {
                    singleGroup.BottomBoxes.Add(ElectraBox.GetDefaultBottom());
                }

                singleGroup.BottomBoxes = singleGroup.BottomBoxes.Take(singleGroup.NumberOfBoxesBottom).ToList();

                // The distance starts at half the center box height, so the first box begins at
                // the center box's edge.
                var distance = singleGroup.CenterBox.BoxQ.Height * 0.5;

                foreach (var bottomBox in singleGroup.BottomBoxes)
                {
                    bottomBox.BoxQ = singleGroup.CenterBox.BoxQ.CloneBox();
                }

                foreach (var bottomBox in singleGroup.BottomBoxes)
                {
                    // Half of this box's height is added before placing it and half after, so
                    // boxes sit edge to edge. With an 80 high center box and 80 high clones, the
                    // centers land 80 and 160 below the center.
                    distance += bottomBox.BoxQ.Height * 0.5;
                    var location = singleGroup.CenterBox.CenterLocation + distance * -_input.PickerInput.AxisZ;

                    bottomBox.CutParts = singleGroup.CenterBox.CutParts;
                    bottomBox.BoxQ = singleGroup.CenterBox.BoxQ.CloneBox();
                    bottomBox.Insert(_input, location);
                    distance += bottomBox.BoxQ.Height * 0.5;
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so Create still runs the right, top and
                // left placements.
                this.LogError("Error in CreateBoxesBottom in ElectraCreator", e);
            }
        }

        private void CreateBoxesRight(ElectraSingleGroup singleGroup)
        {
            try
            {
                // Right boxes are padded and truncated the same way, using GetDefault, and are
                // spaced by each box's Height along positive AxisX.
                while (singleGroup.RightBoxes.Count < singleGroup.NumberOfBoxesRight)
                {
                    singleGroup.RightBoxes.Add(ElectraBox.GetDefault());
                }

                singleGroup.RightBoxes = singleGroup.RightBoxes.Take(singleGroup.NumberOfBoxesRight).ToList();

                var distance = singleGroup.CenterBox.BoxQ.Height * 0.5;

                foreach (var rightBox in singleGroup.RightBoxes)
                {
                    rightBox.BoxQ = singleGroup.CenterBox.BoxQ.CloneBox();
                }

                foreach (var rightBox in singleGroup.RightBoxes)
                {
                    distance += rightBox.BoxQ.Height * 0.5;
                    var location = singleGroup.CenterBox.CenterLocation + distance * _input.PickerInput.AxisX;

                    rightBox.CutParts = singleGroup.CenterBox.CutParts;
                    rightBox.Insert(_input, location);
                    distance += rightBox.BoxQ.Height * 0.5;
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateBoxesRight in ElectraCreator", e);
            }
        }

        private void CreateBoxesTop(ElectraSingleGroup singleGroup)
        {
            try
            {
                // Top boxes mirror the bottom ones, padding with GetDefaultTop and stepping along
                // positive AxisZ.
                while (singleGroup.TopBoxes.Count < singleGroup.NumberOfBoxesTop)
                {
                    singleGroup.TopBoxes.Add(ElectraBox.GetDefaultTop());
                }

                singleGroup.TopBoxes = singleGroup.TopBoxes.Take(singleGroup.NumberOfBoxesTop).ToList();

                var distance = singleGroup.CenterBox.BoxQ.Height * 0.5;

                foreach (var bottomBox in singleGroup.TopBoxes)
                {
                    bottomBox.BoxQ = singleGroup.CenterBox.BoxQ.CloneBox();
                }

                foreach (var bottomBox in singleGroup.TopBoxes)
                {
                    distance += bottomBox.BoxQ.Height * 0.5;
                    // The offset is measured from the center box's CenterLocation, not from the
                    // previous box.
                    var location = singleGroup.CenterBox.CenterLocation + distance * _input.PickerInput.AxisZ;

                    bottomBox.CutParts = singleGroup.CenterBox.CutParts;
                    bottomBox.Insert(_input, location);
                    distance += bottomBox.BoxQ.Height * 0.5;
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateBoxesTop in ElectraCreator", e);
            }
        }

        private void CreateBoxesLeft(ElectraSingleGroup singleGroup)
        {
            try
            {
                // Left boxes mirror the right ones, padding with GetDefault and stepping along
                // negative AxisX.
                while (singleGroup.LeftBoxes.Count < singleGroup.NumberOfBoxesLeft)
                {
                    singleGroup.LeftBoxes.Add(ElectraBox.GetDefault());
                }

                singleGroup.LeftBoxes = singleGroup.LeftBoxes.Take(singleGroup.NumberOfBoxesLeft).ToList();

                var distance = singleGroup.CenterBox.BoxQ.Height * 0.5;

                foreach (var leftBox in singleGroup.LeftBoxes)
                {
                    leftBox.BoxQ = singleGroup.CenterBox.BoxQ.CloneBox();
                }

                foreach (var leftBox in singleGroup.LeftBoxes)
                {
                    distance += leftBox.BoxQ.Height * 0.5;
                    var location = singleGroup.CenterBox.CenterLocation + distance * -_input.PickerInput.AxisX;

                    leftBox.CutParts = singleGroup.CenterBox.CutParts;
                    leftBox.BoxQ = singleGroup.CenterBox.BoxQ.CloneBox();
                    leftBox.Insert(_input, location);
                    distance += leftBox.BoxQ.Height * 0.5;
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so Create moves on to the next single
                // group.
                this.LogError("Error in CreateBoxesLeft in ElectraCreator", e);
            }
        }
    }
}
