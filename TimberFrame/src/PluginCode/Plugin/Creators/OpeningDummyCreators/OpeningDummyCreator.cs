/*
 * Builds one dummy contour plate over an opening. The opening contour is first offset by the
 * chosen adjustment frame's profile widths. It is then projected back onto the plane of the
 * original contour, shifted along the picker's Y axis and reordered from the picker start point.
 * Next it is offset again by the user's own per-edge values, and finally inserted and given its
 * attributes. Nothing is created when the dummy profile's Create flag is off, and any exception is
 * logged rather than thrown.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.AdjustmentFrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.UserDefinedCreators;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.OpeningDummyCreators
{
    public class OpeningDummyCreator
    {
        private readonly PluginInput _input;
        private readonly Opening _opening;
        private readonly AdjustmentFrame _adjustmentFrame;


        /// <summary>
        /// Uses the window frame's adjustment frame unless the opening overrides it with its own;
        /// Create reads only the chosen one.
        /// </summary>
        public OpeningDummyCreator(PluginInput input, Opening opening)
        {
            _input = input;
            _opening = opening;
            _adjustmentFrame = _opening.WindowFrame.AdjustmentFrame;

            if (opening.OverwriteWindowAdjustmentFrame)
            {
                _adjustmentFrame = _opening.AdjustmentFrame;
            }
        }


        public void Create()
        {
            try
            {
                if (!_opening.OpeningDummy.OpeningDummyQ.Create)
                {
                    return;
                }

                var contour = _opening.Contour;

                // Without an adjustment frame, no frame widths are passed and the shift stays
                // zero.
                var contourOffsets = new List<double>();
                var offsetFromY = 0.0;
                if (_adjustmentFrame.Create)
                {
                    // One width per edge, listed bottom, right, top, left.
                    contourOffsets = new List<double>
                    {
                        _adjustmentFrame.BottomQ.GetWidth(),
                        _adjustmentFrame.RightQ.GetWidth(),
                        _adjustmentFrame.TopQ.GetWidth(),
                        _adjustmentFrame.LeftQ.GetWidth()
                    };


                    // Doors get a zero bottom offset, so the bottom edge stays where the contour
                    // has it while the other three edges move by the frame widths.
                    if (_opening.WindowType == WindowType.Door)
                    {
                        contourOffsets = new List<double>
                        {
                            0.0,
                            _adjustmentFrame.RightQ.GetWidth(),
                            _adjustmentFrame.TopQ.GetWidth(),
                            _adjustmentFrame.LeftQ.GetWidth()
                        };
                    }

                    // The shift is how much the frame's default profile height exceeds the
                    // adjustment frame's default height. For example, 145 minus 45 gives 100 along
                    // AxisY; a negative result shifts the other way.
                    offsetFromY = _input.ViewModel.General.Frame.DefaultProfileHeight -
                                  _adjustmentFrame.DefaultQ.Height;
                }

                contour = new OffsetCreator(contour, contourOffsets, 0.0).GetPoints();

                // The face is built from the original contour, not the offset one, so the offset
                // points are pulled back onto the opening's plane.
                var face = new Face3(_opening.Contour);
                var projectedPoints = contour.Select(s => face.Plane.ClosestPointTo(s)).ToList();
                projectedPoints = projectedPoints.Translate(offsetFromY * _input.PickerInput.AxisY);

                // Puts the points in an order set by the picker start point and X axis, so the
                // user offsets below are matched to edges in that order.
                projectedPoints =
                    projectedPoints.GetReorderedPointsInDirection(_input.PickerInput.StartPointForReordering,
                        _input.PickerInput.AxisX);
                // A null list is replaced and stored back on the model, so later reads see an
                // empty list.
                if (_opening.OpeningDummy.Offsets == null)
                {
                    _opening.OpeningDummy.Offsets = new List<double>();
                }

                projectedPoints = new OffsetCreator(projectedPoints, _opening.OpeningDummy.Offsets, 0.0)
                    .GetPoints();


                // The zone comes from the OpeningDummy, not from the profile's own Zone property.
                var contourPlate = _opening.OpeningDummy.OpeningDummyQ.Insert(
                    projectedPoints.Select(s => new PolyPointQ(s)),
                    _opening.OpeningDummy.Zone);

                contourPlate.SetUserProperty("proIfcEntityOvrd", "None");
                // Runs only once the plate exists, since it receives the inserted plate together
                // with the profile.
                new UdaRandomCreator(_opening.OpeningDummy.OpeningDummyQ, contourPlate).Create();
            }
            catch (System.Exception e)
            {
                this.LogError("Error in Create in OpeningDummyCreator", e);
            }
        }
    }
}
