/*
 * Gives a polygon lying in a plane three kinds of child manipulator: one for mid points, one for
 * points and one for segments. Each child works on the same point list and is tolerated to one
 * shared plane. Each child's OnChangeCompleted is forwarded to this set's OnChangeCompleted, so a
 * caller subscribes in one place and gets the point list from whichever child finished an edit.
 */
using System;
using System.Collections.Generic;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.DirectModification.Base;

namespace TimberFrame.Framework.BaseDirectModification.ManipulatorSets.PolyLineManipulators;

public class PolyLineManipulatorSet(
    ViewModelSetup input,
    List<Vector3> polygonPoints)
    : Manipulator(null)
{
    public Action<List<Vector3>> OnChangeCompleted;
    private readonly ViewModelSetup _input = input;
    private readonly List<Vector3> _polygonPoints = polygonPoints;

    protected override void OnInitialize()
    {
        try
        {
            // The plane comes from _input.GlobalPolygonPoints, not from _polygonPoints, so the
            // children edit one list but are held to the plane of the other.
            Plane3 customerCreatedPlane = new Face3(_input.GlobalPolygonPoints).Plane;
            PolyLineMidPointManipulator manipulator = new PolyLineMidPointManipulator(_polygonPoints);
            manipulator.SetTolerationPlane(customerCreatedPlane);
            // The lambda reads OnChangeCompleted when it fires, so a handler assigned after
            // initialization is still reached.
            manipulator.OnChangeCompleted += (List<Vector3> points) => { OnChangeCompleted?.Invoke(points); };
            ManipulatorManager.Attach(manipulator);
            PolyLinePointManipulator manipulator2 = new PolyLinePointManipulator(_polygonPoints);
            manipulator2.SetTolerationPlane(customerCreatedPlane);
            manipulator2.OnChangeCompleted += (List<Vector3> points) => { OnChangeCompleted?.Invoke(points); };
            ManipulatorManager.Attach(manipulator2);
            PolyLineSegmentManipulator manipulator3 = new PolyLineSegmentManipulator(_polygonPoints);
            manipulator3.SetTolerationPlane(customerCreatedPlane);
            manipulator3.OnChangeCompleted += (List<Vector3> points) => { OnChangeCompleted?.Invoke(points); };
            ManipulatorManager.Attach(manipulator3);

        }
        catch (Exception e)
        {
            // The error is logged and not rethrown, so any child attached before the failure stays
            // attached.
            this.LogError("Error in OnInitialize in PolyLineManipulatorSet", e);
        }

    }
}
