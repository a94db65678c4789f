/*
 * Draws one linear dimension manipulator between two points, measured along a given direction, and
 * passes measure changes on through OnDimensionChanged. The manipulator is built each time the
 * framework calls UpdateView. It uses the enabled flags and input direction as they are at that
 * moment, so those properties have to be set before the view updates to take effect.
 */
using System;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.Common.Geometry;

namespace TimberFrame.Framework.BaseDirectModification.SingleManipulators;

public class SingleDimensionHandle(Vector3 startPoint, Vector3 endPoint, UnitVector3 direction)
    : Manipulator(null)
{
    public DimensionInputDirection DimensionInputDirection { get; set; } = DimensionInputDirection.AUTOMATIC;
    public bool IsStartPointEnabled { get; set; } = true;
    public bool IsEndPointEnabled { get; set; } = true;

    public event Action<DimensionManipulatorBase> OnDimensionChanged = null!;

    /// <summary>
    /// The segment's NegativeEnd becomes the start point and its PositiveEnd the end point.
    /// </summary>
    public SingleDimensionHandle(Segment3 segment, UnitVector3 direction) : this(segment.NegativeEnd, segment.PositiveEnd, direction)
    {
        
    }

    protected override void UpdateView()
    {
        CreateDimensionManipulator();
    }

    private void CreateDimensionManipulator()
    {
        var dimensionManipulator = ManipulatorFactory.CreateLinearDimensionManipulator(ManipulatorManager, null, startPoint, endPoint, direction);
        dimensionManipulator.MeasureChanged += OnMeasureChanged;
        // Snaps the measure to two decimals and keeps the dimension line offset between 10 and
        // 100, with a threshold of 5.
        dimensionManipulator.Configuration.SnapStep = SnapStepType.DECIMAL_2;
        dimensionManipulator.MinOffset = 10;
        dimensionManipulator.MaxOffsetThreshold = 5;
        dimensionManipulator.MaxOffset = 100;
        dimensionManipulator.StartPoint.Enabled = IsStartPointEnabled;
        dimensionManipulator.EndPoint.Enabled = IsEndPointEnabled;
        dimensionManipulator.InputDirection = DimensionInputDirection;
    }

    /// <summary>
    /// Handlers receive the changed manipulator itself rather than a copied value.
    /// </summary>
    private void OnMeasureChanged(DimensionManipulatorBase obj)
    {
        OnDimensionChanged?.Invoke(obj);
    }
}
