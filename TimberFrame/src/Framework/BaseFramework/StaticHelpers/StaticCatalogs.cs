/*
 * Caches Tekla catalog contents in static lists for profiles, materials, rebars, components, bolts
 * and shapes. Each Load method, and GetBoltItems for bolts, fills its lists once from a new
 * CatalogHandler and leaves them alone while they are set. When the catalog connection is down,
 * the lists are set to empty rather than null; all loaders except LoadRebars test only for null,
 * so they do not retry after that. The lists are shared process-wide through public setters, and
 * nothing here locks them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Tekla.Structures.Catalogs;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.Framework.BaseFramework.StaticHelpers
{

    public static class StaticCatalogs
    {
        #region Profiles

        /// <summary>
        /// Filled by LoadProfiles; null until it has run.
        /// </summary>
        public static List<LibraryProfileItem> ProfileItemList { get; set; }
        public static List<ParametricProfileItem> ProfileParametricItemList { get; set; }


        public static void LoadProfiles()
        {
            // Only ProfileItemList is tested, so setting it from outside also keeps
            // ProfileParametricItemList from loading.
            if (ProfileItemList == null)
            {
                GetLibraryProfileList(out var profiles, out var parametricProfiles);

                ProfileItemList = profiles;
                ProfileParametricItemList = parametricProfiles;
            }
        }

        private static void GetLibraryProfileList(out List<LibraryProfileItem> libraryProfile,
            out List<ParametricProfileItem> parametricProfile)
        {
            var profileItemsList = new List<LibraryProfileItem>();
            var parametricItemsList = new List<ParametricProfileItem>();

            var catalogHandler = new CatalogHandler();

            // Without a catalog connection both out lists are returned empty, and LoadProfiles
            // caches them as such.
            if (catalogHandler.GetConnectionStatus())
            {
                // The enumerator comes from the reflection helper below and is null when no
                // matching constructor is found.
                var profileItemEnumerator = GetProfileItemsWithTreeStructure();
                while (profileItemEnumerator.MoveNext())
                {
                    // Items of other kinds are skipped; each matching item goes into exactly one
                    // of the two lists.
                    if ((profileItemEnumerator.Current is LibraryProfileItem) ||
                        (profileItemEnumerator.Current is ParametricProfileItem))
                    {
                        var singleLibraryItem = profileItemEnumerator.Current as LibraryProfileItem;

                        if (singleLibraryItem != null)
                        {
                            profileItemsList.Add(singleLibraryItem);
                        }

                        var singleParametricItem = profileItemEnumerator.Current as ParametricProfileItem;
                        if (singleParametricItem != null)
                        {
                            parametricItemsList.Add(singleParametricItem);
                        }
                    }
                }
            }

            libraryProfile = profileItemsList;
            parametricProfile = parametricItemsList;
        }

        /// <summary>
        /// Calls the non-public parameterless constructor of ProfileItemEnumerator through
        /// reflection; returns null when no such constructor is found.
        /// </summary>
        private static ProfileItemEnumerator GetProfileItemsWithTreeStructure()
        {
            ProfileItemEnumerator itemEnumerator = null;

            // Get the non-public parameterless constructor
            var constructor = typeof(ProfileItemEnumerator).GetConstructor(
                BindingFlags.NonPublic | BindingFlags.Instance,
                null,
                new System.Type[0],
                null);

            if (constructor != null)
            {
                itemEnumerator =
                    constructor.Invoke(null) as ProfileItemEnumerator;
            }

            return itemEnumerator;
        }

        #endregion

        #region Materials

        public static List<string> MaterialList { get; set; }
        public static List<MaterialItem> MaterialItemList { get; set; }

        public static void LoadMaterials()
        {
            if (MaterialList == null)
            {
                var materialItems = new List<MaterialItem>(GetMaterialsList());
                MaterialItemList = materialItems;
                // Names are projected in the same order as MaterialItemList, so an index in one
                // list matches the other.
                MaterialList = materialItems.Select(h => h.MaterialName).ToList();
            }
        }

        private static List<MaterialItem> GetMaterialsList()
        {
            var materialItems = new List<MaterialItem>();

            var catalogHandler = new CatalogHandler();

            if (catalogHandler.GetConnectionStatus())
            {
                MaterialItemEnumerator materialItemEnumerator = catalogHandler.GetMaterialItems();
                // Reset places the enumerator before the first item so the loop starts at the
                // beginning.
                materialItemEnumerator.Reset();

                while (materialItemEnumerator.MoveNext())
                {
                    MaterialItem currrentMaterialItem = materialItemEnumerator.Current;
                    materialItems.Add(currrentMaterialItem);
                }
            }

            return materialItems;
        }

        #endregion

        #region Rebars

        public static List<string> RebarGradeList { get; set; }
        public static List<RebarItem> RebarList { get; set; }

        public static void LoadRebars()
        {
            // Besides null, an empty list also triggers a reload, so a run that found no
            // connection is retried on the next call.
            if (RebarGradeList == null || RebarList == null || RebarGradeList.Count == 0 || RebarList.Count == 0)
            {
                var rebarItems = new List<RebarItem>(GetRebarList());
                // Grades are de-duplicated: items with grades A, B, A give a grade list with two
                // entries.
                RebarGradeList = rebarItems.Select(h => h.Grade).Distinct().ToList();

                RebarList = rebarItems;
            }
        }

        /// <summary>
        /// Public, so callers can get a fresh list without touching the cached RebarList.
        /// </summary>
        public static List<RebarItem> GetRebarList()
        {
            var rebarsItems = new List<RebarItem>();

            var catalogHandler = new CatalogHandler();

            if (catalogHandler.GetConnectionStatus())
            {
                RebarItemEnumerator rebarItemEnumerator = catalogHandler.GetRebarItems();
                rebarItemEnumerator.Reset();

                while (rebarItemEnumerator.MoveNext())
                {
                    RebarItem currrentRebarItem = rebarItemEnumerator.Current;
                    rebarsItems.Add(currrentRebarItem);
                }
            }

            return rebarsItems;
        }

        #endregion

        #region Components

        public static List<ComponentItem> ComponentItems { get; set; }
        public static List<string> ComponentItemNames { get; set; }

        public static void LoadComponents()
        {
            // Reloads when either list is null; empty lists count as loaded.
            if (ComponentItems == null || ComponentItemNames == null)
            {
                var componentItems = new List<ComponentItem>(GetComponentsList());
                ComponentItems = componentItems;
                // Names come from UIName, in the same order as ComponentItems.
                ComponentItemNames = componentItems.Select(h => h.UIName).ToList();
            }
        }

        public static List<ComponentItem> GetComponentsList()
        {
            var componentItems = new List<ComponentItem>();

            var catalogHandler = new CatalogHandler();

            if (catalogHandler.GetConnectionStatus())
            {
                ComponentItemEnumerator componentItemEnumerator = catalogHandler.GetComponentItems();
                componentItemEnumerator.Reset();

                while (componentItemEnumerator.MoveNext())
                {
                    ComponentItem currentComponentItem = componentItemEnumerator.Current;

                    componentItems.Add(currentComponentItem);
                }
            }

            return componentItems;
        }

        #endregion

        #region Bolts

        public static List<BoltItem> BoltItems { get; set; }

        /// <summary>
        /// Loads and caches bolts despite the Get in its name; it returns nothing, so callers read
        /// BoltItems afterwards.
        /// </summary>
        public static void GetBoltItems()
        {
            if (BoltItems == null)
            {
                var catalogHandler = new CatalogHandler();
                var bolts = new List<BoltItem>();
                if (catalogHandler.GetConnectionStatus())
                {
                    BoltItemEnumerator enumerator = catalogHandler.GetBoltItems();

                    while (enumerator.MoveNext())
                    {
                        var boltItem = enumerator.Current;

                        // Null entries are dropped, so BoltItems holds only non-null items.
                        if (boltItem != null)
                        {
                            bolts.Add(boltItem);
                        }
                    }
                }

                BoltItems = bolts;
            }
        }

        #endregion

        public static List<ShapeItem> ShapeItemsList { get; set; }

        public static void LoadShapes()
        {
            // Any exception reaching this catch is logged and swallowed; ShapeItemsList then stays
            // null, so a later call tries again.
            try
            {
                if (ShapeItemsList == null)
                {
                    ShapeItemsList = new List<ShapeItem>(GetShapesList());
                }
            }
            catch (System.Exception e)
            {
                e.LogError($"Error in {nameof(LoadShapes)} in {nameof(StaticCatalogs)}", e);
            }

        }
        private static List<ShapeItem> GetShapesList()
        {
            var shapeItems = new List<ShapeItem>();

            // An exception during enumeration is logged and the items read so far are still
            // returned, so the cached shape list can be partial.
            try
            {
                var catalogHandler = new CatalogHandler();

                if (catalogHandler.GetConnectionStatus())
                {
                    ShapeItemEnumerator shapeItemEnumerator = catalogHandler.GetShapeItems();
                    shapeItemEnumerator.Reset();

                    while (shapeItemEnumerator.MoveNext())
                    {
                        ShapeItem currentShapeItem = shapeItemEnumerator.Current;

                        shapeItems.Add(currentShapeItem);
                    }
                }
            }
            catch (System.Exception e)
            {

                e.LogError($"Error in {nameof(GetShapesList)} in {nameof(StaticCatalogs)}", e);

            }
            return shapeItems;
        }
    }
}
