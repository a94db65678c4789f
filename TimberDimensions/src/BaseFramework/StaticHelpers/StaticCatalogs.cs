using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Tekla.Structures.Catalogs;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberDimensions.Framework.BaseFramework.StaticHelpers;

/// <summary>
/// Static catalog caches shared across the plugin, each filled from the Tekla catalog on first
/// load.
/// </summary>
public static class StaticCatalogs
{
    public static List<LibraryProfileItem> ProfileItemList { get; set; }
    public static List<ParametricProfileItem> ProfileParametricItemList { get; set; }
    public static List<string> MaterialList { get; set; }
    public static List<MaterialItem> MaterialItemList { get; set; }
    public static List<string> RebarGradeList { get; set; }
    public static List<RebarItem> RebarList { get; set; }
    public static List<ComponentItem> ComponentItems { get; set; }
    public static List<string> ComponentItemNames { get; set; }
    public static List<BoltItem> BoltItems { get; set; }
    public static List<ShapeItem> ShapeItemsList { get; set; }

    /// <summary>
    /// Use this method to load the profiles from the catalog into memory as a static list.
    /// </summary>
    public static void LoadProfiles()
    {
        // Loads only once; an empty list from a missing catalog connection is cached as well and
        // is not retried.
        if (ProfileItemList == null)
        {
            GetLibraryProfileList(out var profileItemList, out var profileParametricList);
            ProfileItemList = profileItemList;
            ProfileParametricItemList = profileParametricList;
        }
    }

    /// <summary>
    /// Gets the profiles list from the catalog.
    /// </summary>
    private static void GetLibraryProfileList(out List<LibraryProfileItem> libraryProfile, out List<ParametricProfileItem> parametricProfile)
    {
        List<LibraryProfileItem> _libraryProfile = new();
        List<ParametricProfileItem> _parametricProfile = new();

        CatalogHandler catHandler = new();
        if (catHandler.GetConnectionStatus())
        {
            // The enumerator comes from a non-public parameterless constructor reached through
            // reflection; if none is found this returns null and MoveNext throws.
            ProfileItemEnumerator profileItemsEnumerator = GetProfileItemsWithTreeStructure();
            while (profileItemsEnumerator.MoveNext())
            {
                // Items that are neither library nor parametric profiles are skipped.
                if (profileItemsEnumerator.Current is LibraryProfileItem || profileItemsEnumerator.Current != null)
                {
                    if (profileItemsEnumerator.Current is LibraryProfileItem libraryProfileItem)
                    {
                        _libraryProfile.Add(libraryProfileItem);
                    }
                    if (profileItemsEnumerator.Current is ParametricProfileItem parametricProfileItem)
                    {
                        _parametricProfile.Add(parametricProfileItem);
                    }
                }
            }
        }
        libraryProfile = _libraryProfile;
        parametricProfile = _parametricProfile;
    }
    /// <summary>
    /// Returns a ProfileItemEnumerator with a tree structure.
    /// </summary>
    private static ProfileItemEnumerator GetProfileItemsWithTreeStructure()
    {
        ProfileItemEnumerator? profileItemsEnumEx = null;
        var constInfoWithTreeStructure = typeof(ProfileItemEnumerator).GetConstructor(
            BindingFlags.Instance | BindingFlags.NonPublic, null,
            new Type[] { }, null);
        if (constInfoWithTreeStructure != null)
        {
            profileItemsEnumEx = constInfoWithTreeStructure.Invoke(null) as ProfileItemEnumerator;
        }

        return profileItemsEnumEx;
    }

    /// <summary>
    /// Use this method to load the materials from the catalog into memory as a static list.
    /// </summary>
    public static void LoadMaterials()
    {
        // Loads only once; an empty result is kept for later calls.
        if (MaterialList == null)
        {
            List<MaterialItem> materialItems = new(GetMaterialsList());
            MaterialItemList = materialItems;
            // MaterialList holds the names in the same order as MaterialItemList.
            MaterialList = materialItems.Select(h => h.MaterialName).ToList();
        }
    }
    /// <summary>
    /// Use this method to get the materials from the catalog.
    /// </summary>
    private static List<MaterialItem> GetMaterialsList()
    {
        List<MaterialItem> materials = new();
        CatalogHandler catHandler = new();
        if (catHandler.GetConnectionStatus())
        {
            MaterialItemEnumerator iterating = catHandler.GetMaterialItems();
            iterating.Reset();
            while (iterating.MoveNext())
            {
                MaterialItem item = iterating.Current;
                materials.Add(item);
            }
        }
        return materials;
    }

    /// <summary>
    /// This method is used to load the rebars from the catalog into memory as a static list.
    /// </summary>
    public static void LoadRebars()
    {
        // Unlike the other loaders, rebars are reloaded whenever either list is null or empty, so
        // a failed connection is retried on the next call.
        if(RebarGradeList == null || RebarList == null || RebarGradeList.Count == 0 || RebarList.Count == 0)
        {
            List<RebarItem> rebars = new(GetRebarList());
            // Grades are deduplicated, with the first occurrence keeping its order.
            RebarGradeList = rebars.Select(h => h.Grade).Distinct().ToList();
            RebarList = rebars;
        }
    }
    /// <summary>
    /// Use this method to get the rebar list from the catalog.
    /// </summary>
    public static List<RebarItem> GetRebarList()
    {
        List<RebarItem> rebars = new();
        CatalogHandler catHandler = new();
        if (catHandler.GetConnectionStatus())
        {
            RebarItemEnumerator iterating = catHandler.GetRebarItems();
            iterating.Reset();
            while (iterating.MoveNext())
            {
                RebarItem item = (RebarItem)iterating.Current;
                rebars.Add(item);
            }
        }
        return rebars;
    }
    /// <summary>
    /// This method is used to load the components from the catalog into memory as a static list.
    /// </summary>
    public static void LoadComponents()
    {
        // Reloads when either list is null; an empty list counts as loaded.
        if(ComponentItems == null || ComponentItemNames == null)
        {
            List<ComponentItem> components = new(GetComponentsList());
            ComponentItems = components;
            // ComponentItemNames holds the UI names, matching ComponentItems in order.
            ComponentItemNames = components.Select(h => h.UIName).ToList();
        }
    }
    /// <summary>
    /// Use this method to get the components list from the catalog.
    /// </summary>
    public static List<ComponentItem> GetComponentsList()
    {
        List<ComponentItem> components = new();
        CatalogHandler catHandler = new();
        if (catHandler.GetConnectionStatus())
        {
            ComponentItemEnumerator iterating = catHandler.GetComponentItems();
            iterating.Reset();
            while (iterating.MoveNext())
            {
                ComponentItem item = (ComponentItem)iterating.Current;
                components.Add(item);
            }
        }
        return components;
    }
    
    /// <summary>
    /// Loads bolts once, despite the Get name, and stores the result in BoltItems instead of
    /// returning it. Null items are skipped.
    /// </summary>
    public static void GetBoltItems()
    {
        if (BoltItems == null)
        {
            CatalogHandler catHandler = new();
            List<BoltItem> boltItems = new();
            if (catHandler.GetConnectionStatus())
            {
                BoltItemEnumerator boltItemsEnumerator = catHandler.GetBoltItems();
                while (boltItemsEnumerator.MoveNext())
                {
                    BoltItem boltItem = boltItemsEnumerator.Current;
                    if (boltItem != null)
                        boltItems.Add(boltItem);
                }
            }
            BoltItems = boltItems;
        }
    }

    /// <summary>
    /// This method is used to load the shapes from the catalog into memory as a static list.
    /// </summary>
    public static void LoadShapes()
    {
        // Exceptions are logged and swallowed, so ShapeItemsList can stay null after a failure.
        try
        {
            if(ShapeItemsList == null)
            {
                ShapeItemsList = new(GetShapesList());
            }
        }
        catch(Exception e)
        {
            e.LogError(e, "Error in LoadShapes in StaticCatalogs", e);
        }
    }
    /// <summary>
    /// Use this method to get the shape list from the catalog.
    /// </summary>
    private static List<ShapeItem> GetShapesList()
    {
        List<ShapeItem> shapes = new();
        try
        {
            CatalogHandler catHandler = new();
            if (catHandler.GetConnectionStatus())
            {
                ShapeItemEnumerator iterating = catHandler.GetShapeItems();
                iterating.Reset();
                while (iterating.MoveNext())
                {
                    ShapeItem item = iterating.Current;
                    shapes.Add(item);
                }
            }
        }
        catch(Exception e)
        {
            e.LogError(e, "Error in GetShapesList in StaticCatalogs", e);
        }
        return shapes;
    }

}
