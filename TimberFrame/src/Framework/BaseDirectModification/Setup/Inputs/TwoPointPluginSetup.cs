/*
 * Reads a start and end point from the component's first input. It builds the local coordinate
 * system from a temporary model beam placed between those two points. SetInput must run first, as
 * the GeometrySetup constructor ensures, because the beam is placed at StartPoint and EndPoint.
 */
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseDirectModification.Interfaces;
using TimberFrame.Framework.BaseExtensions;
using Component = Tekla.Structures.Model.Component;
using Position = Tekla.Structures.Model.Position;
using Profile = Tekla.Structures.Model.Profile;

namespace TimberFrame.Framework.BaseDirectModification.Setup.Inputs;

/// <summary>
/// Base class for plugins that use two point or centerline as their imput
/// </summary>
public abstract class TwoPointPluginSetup : GeometrySetup, IGeometrySetup
{
    public Vector3 StartPoint { get; private set; }
    public Vector3 EndPoint { get; private set; }

    protected TwoPointPluginSetup(Component component, FeatureActivationEventArgs eventArgs) : base(component,
        eventArgs)
    {
    }

    public override void SetInput()
    {
        var inputItems = Component.GetInput();
        var inputVectors = inputItems[0].GetTwoPoints().ToVector3List();
        // The first point becomes the start and the second the end, so the input order sets the
        // beam's direction.
        StartPoint = inputVectors[0];
        EndPoint = inputVectors[1];
    }

    public override CoordinateSystem3 SetCoordinateSystem()
    {
        // The beam gets a zero-size profile and front rotation, so its coordinate system follows
        // only the two points and a fixed orientation.
        var beam = new Beam(StartPoint.ToPoint(), EndPoint.ToPoint())
        {
            Profile = new Profile{ProfileString = "0*0"},
            Position = new Position{Rotation = Position.RotationEnum.FRONT}
        };
        beam.Insert();
        // The coordinate system is read while the beam exists in the model. The beam is then
        // deleted so it does not stay among the model objects.
        var localMatrix = beam.GetCoordinateSystem();
        beam.Delete();
        return localMatrix.ToCoordinateSystem3();
    }
}
