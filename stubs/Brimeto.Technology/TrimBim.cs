// Stand-in for the maker's model viewer (Brimeto.Technology.*): see README. Compile only.
// The model file format: a builder collects layers, geometries, materials, entities and instances;
// writing the file is not served here.
using System;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.Technology.ModelViewerCore.Data;
using Tekla.Common.Geometry;

namespace Brimeto.Technology.TrimBim
{
    /// <summary>A geometry that always faces the camera.</summary>
    public class Billboard
    {
    }

    public enum Sidedness
    {
        Single,
        Double
    }

    public enum LineStyle
    {
        Solid
    }

    public class SurfaceMaterial
    {
        public SurfaceMaterial(Color color, uint mask, Sidedness sidedness, LineStyle lineStyle, float shininess, float opacity)
        {
        }
    }
}

namespace Brimeto.Technology.TrimBim.Builder
{
    /// <summary>Items added to a builder; an item's handle is its index.</summary>
    public class ItemBuilder<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Add(T item)
        {
            _items.Add(item);
            return _items.Count - 1;
        }
    }

    public class InstanceBuilder
    {
        private readonly List<(int Entity, AffineTransform3 Transform, int Geometry, int Material, int Layer)> _items =
            new List<(int, AffineTransform3, int, int, int)>();

        public int Add(int entity, AffineTransform3 transform, int geometry, int material, int layer)
        {
            _items.Add((entity, transform, geometry, material, layer));
            return _items.Count - 1;
        }
    }

    public class GeometryBuilder
    {
        public ItemBuilder<string> LayerBuilder { get; } = new ItemBuilder<string>();

        public ItemBuilder<Billboard> GeometryDefinitionBuilder { get; } = new ItemBuilder<Billboard>();

        public ItemBuilder<SurfaceMaterial> SurfaceMaterialBuilder { get; } = new ItemBuilder<SurfaceMaterial>();

        public InstanceBuilder GeometryInstanceBuilder { get; } = new InstanceBuilder();
    }

    public class TrimBimModelBuilder
    {
        public GeometryBuilder GeometryBuilder { get; } = new GeometryBuilder();

        public ItemBuilder<EntityInformation> EntityBuilder { get; } = new ItemBuilder<EntityInformation>();
    }
}

namespace Brimeto.Technology.TrimBim.Builder.FlatBuffers
{
    public class ModelSerializer
    {
        public ModelSerializer(TrimBimModelBuilder builder)
        {
        }

        public byte[] Serialize() => throw new NotSupportedException("The viewer's file format is not served here.");
    }
}
