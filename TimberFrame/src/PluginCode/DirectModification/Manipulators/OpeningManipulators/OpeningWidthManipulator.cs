/*
 * Shows a linear dimension across the opening's width, laid on the reference segment between the
 * first two global points. When the measure changes, the new width and a new center go back into
 * the opening and the plugin is updated. The center keeps its original height because the moved
 * point is projected onto a horizontal plane captured before the dimension is created.
 */
using System;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.OpeningManipulators
{
    /// <summary>
    /// Manipulator for opening width
    /// </summary>
    public class OpeningWidthManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;
        private readonly Opening _opening;

        public OpeningWidthManipulator(ViewModelSetup input, Opening opening)
        {
            _input = input;
            _opening = opening;
        }

        protected override void OnInitialize()
        {
            try
            {
                var globalCenterPoint = _input.MatrixToGlobal.Transform(_opening.CenterPoint);
                // This plane is built at the opening's original center height before the center is
                // moved onto the reference segment; the callback relies on it to restore that
                // height.
                var heightPlane = new Plane3(_input.AxisZ, globalCenterPoint);
                var referenceSegment = new Segment3(_input.GlobalPoints[0], _input.GlobalPoints[1]);
                // Moving the center onto the reference segment places the dimension along the wall
                // line rather than at the opening's height.
                globalCenterPoint = referenceSegment.ClosestPointTo(globalCenterPoint);
                var segment = new Segment3(globalCenterPoint, _input.AxisX, _opening.Width * 0.5);
                var manipulator = ManipulatorFactory.CreateLinearDimensionManipulator(ManipulatorManager, null,
                    segment.NegativeEnd, segment.PositiveEnd, -_input.AxisY);

                manipulator.MeasureChanged +=
                    delegate(DimensionManipulatorBase args)
                    {

                        var start = args.StartPoint;
                        var end = args.EndPoint;
                        var line = new Segment3((Vector3)start, (Vector3)end);
                        // The segment's Origin is projected to the original center height and
                        // stored in local coordinates as the new center.
                        var point = heightPlane.ClosestPointTo(line.Origin);
                        _opening.CenterPoint = _input.MatrixToLocal.Transform(point);
                        // The width is rounded to whole units; for example, a dragged length of
                        // 1199.6 is stored as 1200.
                        _opening.Width = line.Length().Round(0);

                        _input.UpdatePlugin();
                    };

            }
            catch (Exception error)
            {
                this.LogError("Error in OnInitialize in OpeningWidthManipulator", error);
            }
        }
    }
}
