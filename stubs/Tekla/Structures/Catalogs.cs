// Stand-in for Tekla.Structures.Catalogs (the catalogs of the Tekla Structures host): see README.
// Plain in-memory catalogs with a small default content.
using System.Collections.Generic;

namespace Tekla.Structures.Catalogs
{
    public class MaterialItem
    {
        public string MaterialName { get; set; }
    }

    public class RebarItem
    {
        public string Grade { get; set; }

        public string Size { get; set; }

        public string Usage { get; set; }

        public double NominalDiameter { get; set; }

        public double ActualDiameter { get; set; }

        public double BendRadius { get; set; }

        /// <summary>Loads the catalog's item of that grade and size into this one; false when there is none.</summary>
        public bool Select(string grade, string size)
        {
            var item = CatalogHandler.Rebars.Find(r => r.Grade == grade && r.Size == size);
            if (item == null)
            {
                return false;
            }

            Model.ModelStore.CopyFields(item, this);
            return true;
        }
    }

    public class ComponentItem
    {
        public string Name { get; set; }

        public string UIName { get; set; }

        public int Number { get; set; }

        public string AttributeFileExtension { get; set; }
    }

    public class BoltItem
    {
        public string Standard { get; set; }

        public double Size { get; set; }

        public List<double> Lengths { get; set; } = new List<double>();
    }

    public class ShapeItem
    {
        public string Name { get; set; }
    }

    public abstract class ProfileItem
    {
    }

    public class LibraryProfileItem : ProfileItem
    {
    }

    public class ParametricProfileItem : ProfileItem
    {
    }

    public class MaterialItemEnumerator : Enumerator<MaterialItem>
    {
        internal MaterialItemEnumerator() : base(CatalogHandler.Materials)
        {
        }
    }

    public class RebarItemEnumerator : Enumerator<RebarItem>
    {
        internal RebarItemEnumerator() : base(CatalogHandler.Rebars)
        {
        }
    }

    public class ComponentItemEnumerator : Enumerator<ComponentItem>
    {
        internal ComponentItemEnumerator() : base(CatalogHandler.Components)
        {
        }
    }

    public class BoltItemEnumerator : Enumerator<BoltItem>
    {
        internal BoltItemEnumerator() : base(CatalogHandler.Bolts)
        {
        }
    }

    public class ShapeItemEnumerator : Enumerator<ShapeItem>
    {
        internal ShapeItemEnumerator() : base(CatalogHandler.Shapes)
        {
        }
    }

    public class ProfileItemEnumerator : Enumerator<ProfileItem>
    {
        internal ProfileItemEnumerator() : base(CatalogHandler.Profiles)
        {
        }
    }

    public class CatalogHandler
    {
        /// <summary>
        /// The stub's catalogs are these fixed in-memory lists rather than the catalogs of the
        /// running host, and the component and shape lists start empty, so every enumerator and
        /// RebarItem.Select see only these items.
        /// </summary>
        internal static readonly List<MaterialItem> Materials = new List<MaterialItem>
        {
            new MaterialItem { MaterialName = "C24" }, new MaterialItem { MaterialName = "GL24h" }, new MaterialItem { MaterialName = "S235JR" }
        };

        internal static readonly List<RebarItem> Rebars = new List<RebarItem>
        {
            new RebarItem { Grade = "B500B", Size = "8", Usage = "stirrup", NominalDiameter = 8, ActualDiameter = 8, BendRadius = 16 },
            new RebarItem { Grade = "B500B", Size = "10", Usage = "stirrup", NominalDiameter = 10, ActualDiameter = 10, BendRadius = 20 },
            new RebarItem { Grade = "B500B", Size = "12", Usage = "main", NominalDiameter = 12, ActualDiameter = 12, BendRadius = 42 }
        };

        internal static readonly List<ComponentItem> Components = new List<ComponentItem>();

        internal static readonly List<BoltItem> Bolts = new List<BoltItem> { new BoltItem { Standard = "8.8XOX", Size = 12, Lengths = new List<double> { 40, 50, 60 } } };

        internal static readonly List<ShapeItem> Shapes = new List<ShapeItem>();

        internal static readonly List<ProfileItem> Profiles = new List<ProfileItem> { new LibraryProfileItem(), new ParametricProfileItem() };

        /// <summary>
        /// This stub always reports a live connection, whereas Tekla Structures returns false when
        /// no running host can be reached.
        /// </summary>
        public bool GetConnectionStatus() => true;

        public MaterialItemEnumerator GetMaterialItems() => new MaterialItemEnumerator();

        public RebarItemEnumerator GetRebarItems() => new RebarItemEnumerator();

        public ComponentItemEnumerator GetComponentItems() => new ComponentItemEnumerator();

        public BoltItemEnumerator GetBoltItems() => new BoltItemEnumerator();

        public ShapeItemEnumerator GetShapeItems() => new ShapeItemEnumerator();
    }
}
