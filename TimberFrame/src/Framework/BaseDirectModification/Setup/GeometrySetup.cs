using Tekla.BIM.Geometry;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using TimberFrame.Framework.BaseExtensions;
using CoordinateSystem = Tekla.Structures.Geometry3d.CoordinateSystem;
using Matrix = Tekla.Structures.Geometry3d.Matrix;

namespace TimberFrame.Framework.BaseDirectModification.Setup;

/// <summary>
/// Base class for plugin types where the geometry are used
/// </summary>
public abstract class GeometrySetup : DirectModificationSetup
{
    public Matrix MatrixToGlobal { get; private set; }
    public Matrix MatrixToLocal { get; private set; }

    public UnitVector3 AxisX { get; private set; }
    public UnitVector3 AxisY { get; private set; }
    public UnitVector3 AxisZ { get; private set; }

    protected GeometrySetup(Tekla.Structures.Model.Component component, FeatureActivationEventArgs eventArgs) : base(component, eventArgs)
    {
        SetConfiguration();
    }

    /// <summary>
    /// Order is required: input must be read before the coordinate system is derived from it.
    /// </summary>
    private void SetConfiguration()
    {
        SetInput();
        var localMatrix = SetCoordinateSystem();
        AxisX = localMatrix.UnitX;
        AxisY = localMatrix.UnitY;
        AxisZ = localMatrix.UnitZ;
        // MatrixToGlobal maps local points to global and MatrixToLocal the reverse; both come from
        // the same system so they stay inverse.
        MatrixToGlobal = CoordinateSystemConversions.ToCoordinateSystem(localMatrix).GetMatrixFrom();
        MatrixToLocal = CoordinateSystemConversions.ToCoordinateSystem(localMatrix).GetMatrixTo();
    }

    /// <summary>
    /// Additional setup of the plugin before concirning geometry
    /// </summary>
    public abstract CoordinateSystem3 SetCoordinateSystem();
    /// <summary>
    /// Additional setup of the plugin concirning plugin input
    /// </summary>
    public abstract void SetInput();
}
