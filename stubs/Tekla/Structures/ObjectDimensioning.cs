// Stand-in for the object-dimensioning API of the Tekla Structures host
// (Tekla.Structures.ObjectDimensioningModel, Tekla.Structures.ObjectDimensioningPluginInterface): see
// README. The host asks a plug-in (found through MEF) for the dimensions of an object in the planes
// of its projection rule and draws what the plug-in returns; here the model only holds them.
using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace Tekla.Structures.ObjectDimensioningModel
{
    /// <summary>How an object is projected for its drawing: the planes of its views (model coordinates).</summary>
    public class ObjectProjectionRule
    {
        public List<ObjectProjectionPlane> Planes { get; } = new List<ObjectProjectionPlane>();
    }

    /// <summary>One view plane: origin and axes, Z towards the viewer.</summary>
    public class ObjectProjectionPlane
    {
        public ObjectProjectionPlane(AffineTransform3 plane)
        {
            Plane = plane;
        }

        public AffineTransform3 Plane { get; }
    }

    /// <summary>What a plug-in returns: the planes it dimensioned.</summary>
    public class ObjectDimensioningModel
    {
        public List<DimensioningPlane> DimensionedPlanes { get; } = new List<DimensioningPlane>();
    }

    public class DimensioningPlane
    {
        public DimensioningPlane(ObjectProjectionPlane projectionPlane)
        {
        }

        public List<DimensionGroup> DimensionsInPlane { get; } = new List<DimensionGroup>();
    }

    /// <summary>Dimension sets placed on one side of the object: the direction they are moved out to.</summary>
    public class DimensionGroup
    {
        public DimensionGroup(Vector2 direction)
        {
            Direction = direction;
        }

        public Vector2 Direction { get; }

        public List<DimensionSet> DimensionSets { get; } = new List<DimensionSet>();
    }

    /// <summary>A chain of dimensions drawn with one set of presentation attributes.</summary>
    public class DimensionSet
    {
        public string PresentationAttributes { get; set; }

        public List<Dimension> Dimensions { get; } = new List<Dimension>();
    }

    public class Dimension
    {
        public Dimension(DimensionPoint start, DimensionPoint end)
        {
            Start = start;
            End = end;
        }

        public DimensionPoint Start { get; }

        public DimensionPoint End { get; }
    }

    /// <summary>A point to dimension, in the work plane of the dimensioning plug-in (the view plane).</summary>
    public class DimensionPoint
    {
        public DimensionPoint(Vector3 point)
        {
            Point = point;
        }

        public Vector3 Point { get; }
    }
}

namespace Tekla.Structures.ObjectDimensioningPluginInterface
{
    using Tekla.Structures.ObjectDimensioningModel;

    /// <summary>
    /// A dimensioning plug-in, exported through MEF with the metadata key "DimensioningType"; the host
    /// calls it for the main part (or assembly) id of the object a drawing view shows.
    /// </summary>
    public interface IObjectDimensioningPlugin
    {
        ObjectDimensioningModel CreateObjectDimensioningModel(int mainPartId, ObjectProjectionRule projectionRule, string ruleName);
    }
}
