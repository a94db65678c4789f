using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendObservableCollection
    {
        /// <summary>Adds the items at the end, in their order; each add is announced as usual.</summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
