// Stand-in for the direct-manipulation API of the Tekla Structures host (Tekla.BIM.DirectManipulation):
// see README. Toleration: what a pick or drag snaps to, and the points and objects it found.
using Tekla.Common.Geometry;

namespace Tekla.BIM.DirectManipulation.Services.Toleration
{
    public enum TolerationDefinitionValue
    {
        None,
        Disabled,
        DoNotTolerate,
        Enabled,
        Expected,
        IntelligentSnapping,
        ON,
        ShowFeedback,
        Tolerate
    }

    public enum SnapStepType
    {
        None,
        Coarse,
        DECIMAL_1,
        DECIMAL_2,
        Foot,
        Full,
        Hide,
        Orthogonality,
        ScreenPixel,
        Step10
    }

    /// <summary>A point found by toleration.</summary>
    public class ToleratedPoint
    {
        public ToleratedPoint(Vector3 point)
        {
            Point = point;
        }

        public Vector3 Point { get; }

        public static implicit operator Vector3(ToleratedPoint point) => point.Point;
    }

    /// <summary>A model object found by toleration.</summary>
    public class ToleratedObject
    {
        public ToleratedObject(object modelObject)
        {
            Object = modelObject;
        }

        public object Object { get; }
    }
}
