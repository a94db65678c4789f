/*
 * Cuts a four-sided slot into the frame's bottom members by inserting a contour plate and using it
 * as the operative part of a boolean cut. The constructor makes sure the view model carries a
 * slot, filling in the default if none is set. Create then chooses which beams to cut: the two
 * bottom edge members when BottomEdgeQ is enabled, otherwise the main part and the second bottom
 * member. CreateCut builds the slot outline in the picker's axis frame from the slot's dimensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Creators.SlotCreators.Models;
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.PluginCode.PluginSetup;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using BaseExtensions = TimberFrame.Framework.BaseExtensions;
using Tekla.BIM.Geometry;

namespace TimberFrame.PluginCode.Plugin.Creators.SlotCreators
{
    public class SlotCreator
    {
        private readonly PluginInput _input;
        private readonly Slot _slot;

        public SlotCreator(PluginInput input)
        {
            _input = input;
            // The default is written back into the view model, so later readers see the same slot
            // instance this creator holds.
            if (input.ViewModel.General.Slot == null)
            {
                input.ViewModel.General.Slot = Slot.GetDefault();
            }

            _slot = input.ViewModel.General.Slot;
        }

        public void Create()
        {
            try
            {
                // Nothing is cut unless the slot is switched on.
                if (!_slot.Create)
                {
                    return;
                }

                if (_input.ViewModel.General.Frame.BottomEdgeQ.Create)
                {
                    var model = new Model();
                    // A Guid that does not resolve to a Beam in the model is skipped without
                    // logging.
                    if (model.SelectModelObject(new Identifier(_input.ViewModel.General.Frame.BottomEdgeQ.Guid)) is Beam bottomPart)
                    {
                        CreateCut(bottomPart, _input.ViewModel.General.Frame.BottomEdgeQ);
                    }

                    if (model.SelectModelObject(new Identifier(_input.ViewModel.General.Frame.BottomSecondEdgeQ.Guid)) is Beam bottomSecondPart)
                    {
                        CreateCut(bottomSecondPart, _input.ViewModel.General.Frame.BottomSecondEdgeQ);
                    }
                }
                else
                {
                    var model = new Model();
                    if (model.SelectModelObject(new Identifier(_input.ViewModel.General.MainPartGuid)) is Beam bottomPart)
                    {
                        // In this branch the main part is the beam being cut, but the BottomQ
                        // settings supply the width used to place the slot.
                        CreateCut(bottomPart, _input.ViewModel.General.Frame.BottomQ);
                    }

                    if (model.SelectModelObject(new Identifier(_input.ViewModel.General.Frame.SecondBottomQ.Guid)) is Beam bottomSecondPart)
                    {
                        CreateCut(bottomSecondPart, _input.ViewModel.General.Frame.SecondBottomQ);
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Create in SlotCreator", ex);
            }
        }

        private void CreateCut(Beam bottomPart, FrameBeamQ bottomQ)
        {
            var bottomCenterLine = ((Part)bottomPart).GetCenterLine(false).Cast<Point>().ToVector3List().ToSegment();
            // The centre line is moved down by half the width of the member being cut.
            var moveLine = bottomCenterLine.Translate(bottomQ.GetWidth() * 0.5 * -_input.PickerInput.AxisZ);
            // Shifts the line sideways along AxisY by PlaneOffset; the default offset of 0 leaves
            // it on the centre line.
            moveLine = moveLine.Translate(_slot.PlaneOffset * _input.PickerInput.AxisY);
            // The length of the resized line becomes the plate thickness in the profile string
            // below.
            moveLine = moveLine.ResizeFromBothSides(-1, -1);
            // The bottom edge of the slot starts at the line's negative end and is built along
            // AxisY from half the slot width, which is 15 for the default width of 30.
            var bottomWidth = new Segment3(moveLine.NegativeEnd, _input.PickerInput.AxisY, _slot.Width * 0.5);
            // The top edge is the bottom edge raised by the slot Height along AxisZ and then
            // resized from its origin to TopWidth.
            var topWidth = bottomWidth.Translate(_slot.Height * _input.PickerInput.AxisZ);
            topWidth = topWidth.ResizeFromOrigin(_slot.TopWidth);
            // The order bottom start, bottom end, top end, top start walks round the outline, so
            // the contour does not cross itself.
            var points = new List<Vector3>()
            {
                bottomWidth.NegativeEnd,
                bottomWidth.PositiveEnd,
                topWidth.PositiveEnd,
                topWidth.NegativeEnd
            };
            // The outline lies in the AxisY and AxisZ plane at one end of the line, and its
            // thickness is the rounded line length, so the cutting body runs along the member.
            var cutPlate = new ContourPlate()
            {
                Name = $"Lap joint",
                Profile = { ProfileString = $"PL{Segment3Extensions.Length(moveLine).Round(0)}" },
                Class = BooleanPart.BooleanOperativeClassName,
                Position = { Depth = Position.DepthEnum.FRONT }
            };
            foreach (var point in points)
            {
                cutPlate.AddContourPoint(new ContourPoint(point.ToPoint(), null));
            }

            // The boolean needs an inserted plate as its operative part; the plate is deleted only
            // when the boolean insert succeeds.
            if (cutPlate.Insert())
            {
                var boolean = new BooleanPart()
                {
                    Father = bottomPart,
                    OperativePart = cutPlate,
                };
                if (boolean.Insert())
                {
                    cutPlate.Delete();
                }
            }
        }
    }
}
