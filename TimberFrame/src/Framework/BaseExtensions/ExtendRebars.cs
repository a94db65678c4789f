using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Point = Tekla.Structures.Geometry3d.Point;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendRebars
    {
        /// <summary>
        /// Throws when no stirrup catalog item has this nominal diameter.
        /// </summary>
        public static double GetActualDiameter(this string diameter)
        {
            var rebarItem = GetStirrupRebarItemFromDiameter(diameter);

            if (rebarItem == null)
            {
                throw new Exception("No rebar found to get actual diameter from");
            }

            return rebarItem.ActualDiameter;
        }
        public static double GetBendRadius(this string diameter)
        {
            var rebarItem = GetStirrupRebarItemFromDiameter(diameter);

            if (rebarItem == null)
            {
                throw new Exception("No rebar found to get actual diameter from");
            }

            return rebarItem.BendRadius;
        }
        public static RebarItem? GetStirrupRebarItemFromDiameter(this string diameter)
        {
            var items = GetRebarItems();

            var dia = Convert.ToDouble(diameter);

            // The usage match is case-sensitive.
            var filteredItems = items.Where(r => r.Usage.Contains("stirrup")).ToList();

            // With this tolerance a nominal 12.0 matches "12" but 12.5 does not; when several
            // items share a diameter, the first in catalog order wins.
            var item = filteredItems.FirstOrDefault(s => Math.Abs(s.NominalDiameter - dia) < .001);

            return item;
        }

        /// <summary>
        /// Reads the whole catalog on every call and skips null entries.
        /// </summary>
        private static IEnumerable<RebarItem> GetRebarItems()
		{
            CatalogHandler handler = new CatalogHandler();
            List<RebarItem> rebarItems = new List<RebarItem>();

            RebarItemEnumerator enumerator = handler.GetRebarItems();

            while(enumerator.MoveNext())
            {
                var rebar = enumerator.Current;
                if(rebar != null)
                {
                    rebarItems.Add(rebar);
                }
            }
            return rebarItems;
        }
        /// <summary>
        /// Skips items with the "stirrup" usage, so only main bar items are matched.
        /// </summary>
        public static RebarItem? GetMainRebarItemFromDiameter(string diameter)
        {
            var items = GetRebarItems();

            var dia = Convert.ToDouble(diameter);

            // Because Contains is case-sensitive, an item whose usage holds "Stirrup" with a
            // capital S is kept as a main bar.
            var filteredItems = items.Where(r => !r.Usage.Contains("stirrup")).ToList();

            var item = filteredItems.FirstOrDefault(s => Math.Abs(s.NominalDiameter - dia) < .001);

            return item;
        }
    }
}
