/*
 * Groups three polygon editing manipulators and funnels their completion events into one callback.
 * On initialization it builds a mid-point, a corner-point and a segment manipulator, all from the
 * same polygonPoints list. Each is attached to this manipulator's manager, and the point list any
 * of them reports is forwarded to OnChangeCompleted. Setup failures are logged and not rethrown,
 * so a throw while building or attaching one child leaves the children attached before it in
 * place.
 */
using System;
using System.Collections.Generic;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Structures.Model;
using Point = Tekla.Structures.Geometry3d.Point;
using Vector3 = Tekla.Common.Geometry.Vector3;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.DirectModification.Base;

namespace TimberFrame.Framework.BaseDirectModification.ManipulatorSets.PolygonManipulators
{
    public class PolygonManipulatorSet(ViewModelSetup input, List<Vector3> polygonPoints) : Manipulator((object)null)
    {
        /// <summary>
        /// Receives the point list from whichever child manipulator finished a change. The
        /// null-conditional invocation means no subscriber is required.
        /// </summary>
        public Action<List<Vector3>> OnChangeCompleted;

        protected override void OnInitialize()
        {
            try
            {
                PolygonMidPointManipulator midPointManipulator = new(polygonPoints, true);
                midPointManipulator.OnChangeCompleted += points =>
                {
                    OnChangeCompleted?.Invoke(points);
                };
                ManipulatorManager.Attach(midPointManipulator);

                PolygonPointManipulator pointManipulator = new(polygonPoints);
                pointManipulator.OnChangeCompleted += points =>
                {
                    OnChangeCompleted?.Invoke(points);
                };
                ManipulatorManager.Attach(pointManipulator);

                PolygonSegmentManipulator segmentManipulator = new(polygonPoints, true);
                segmentManipulator.OnChangeCompleted += points =>
                {
                    OnChangeCompleted?.Invoke(points);
                };
                ManipulatorManager.Attach(segmentManipulator);
            }
            catch (Exception e)
            {
                this.LogError("Error in OnInitialize in PolygonManipulatorSet", e);
            }
        }
    }
}
