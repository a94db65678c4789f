// Stand-in for the maker's model viewer (Brimeto.Technology.*): see README. Compile only.
// The model file format: a builder takes layers, geometries, materials, entities and instances;
// writing the file is not served here.
using System;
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
    }

    public enum LineStyle
    {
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
        private int _count;

        public int Add(T item) => _count++;
    }

    public class InstanceBuilder
    {
        private int _count;

        public int Add(int entity, AffineTransform3 transform, int geometry, int material, int layer) => _count++;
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
