/*
 * Reads a polygon from the component's first input and builds the local coordinate system from it.
 * The GeometrySetup constructor calls SetInput before SetCoordinateSystem, so InputPoints is
 * filled when BoundaryPointCollector computes the four boundary corners. Those corners are then
 * turned into a CoordinateSystem3.
 */
using System.Collections.Generic;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using TimberFrame.Framework.BaseDirectModification.Interfaces;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseExtensions.Collectors;
using Component = Tekla.Structures.Model.Component;

namespace TimberFrame.Framework.BaseDirectModification.Setup.Inputs;

/// <summary>
/// Base class for plugins that use polygon as their input
/// </summary>
public abstract class PolygonPluginSetup : GeometrySetup, IGeometrySetup
{
    /// <summary>
    /// Stays unset until SetInput fills it during construction.
    /// </summary>
    public List<Vector3> InputPoints { get; set; } = null!;

    protected PolygonPluginSetup(Component component, FeatureActivationEventArgs eventArgs) : base(component,
        eventArgs)
    {
    }

    public override void SetInput()
    {
        var inputItems = Component.GetInput();
        // Only the first input item is read, as a polygon; any other items are ignored.
        InputPoints = inputItems[0].GetPolygon().ToVector3List();
    }

    public override CoordinateSystem3 SetCoordinateSystem()
    {
        var collector = new BoundaryPointCollector(InputPoints);
        var boundaryPoints = collector.GetBoundaryPoints();
        return boundaryPoints.ToCoordinateSystem3();
    }
}
