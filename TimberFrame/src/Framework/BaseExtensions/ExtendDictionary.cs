/*
 * Copies the values of a string-keyed dictionary into a new ObservableCollection, dropping the
 * keys, in the order that the Values enumeration yields them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendDictionary
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this Dictionary<string, T> input)
        {
            ObservableCollection<T> observableCollection = new ObservableCollection<T>();
            foreach (T value in input.Values)
            {
                observableCollection.Add(value);
            }
            return observableCollection;
        }
    }
}
